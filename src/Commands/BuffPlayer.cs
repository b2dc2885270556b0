/*
 * Console command mm-bp makes each listed player's client run a "buff" console command, optionally
 * after a delay. Execute reads a comma-separated list of ids or names, a buff name and an optional
 * delay in seconds, then passes them to SendBuff. SendBuff waits without blocking the console,
 * sends one package per player it can resolve, and reports all unresolved entries together in one
 * line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace MischiefMaker.Commands
{
    public class BuffPlayer : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Buff one or more players.";
        }

        public override string GetHelp()
        {
            return "Buff one or more players.\n" +
                "Usage:\n" + 
                "  mm-bp <PlayerIds> <Buff> <Delay>";
        }

        protected override string[] getCommands()
        {
            return new string[] {
                "mm-bp",
                string.Empty
            };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            // Only the player list and the buff name are required; the delay is optional and
            // starts at 0.
            if (_params.Count < 2)
            {
                SdtdConsole.Instance.Output("MMLog: Buff player failed. Invalid number of arguments.");
                return;
            }

            string[] playerIds = _params[0].Split(',');
            string buff = _params[1];
            int delay = 0;
            if (_params.Count > 2)
            {
                try
                {
                    // The delay is given in seconds and converted to milliseconds, e.g. "1.5"
                    // becomes 1500. Invariant culture makes '.' the decimal separator whatever the
                    // server locale. Text that does not parse leaves the delay at 0.
                    delay = (int)((float.Parse(_params[2], CultureInfo.InvariantCulture) * 1000));
                }
                catch(FormatException)
                {
                }
            }

            // SendBuff is async void and is not awaited, so Execute returns at once and any
            // not-found report is printed after the delay.
            SendBuff(playerIds, buff, delay);
        }

        private static async void SendBuff(string[] players, string buff, int delay)
        {
            // A delay of zero or less skips the wait entirely.
            if (delay > 0)
            {
                await Task.Delay(delay);
            }

            System.Text.StringBuilder playerNotFound = new System.Text.StringBuilder();
            foreach (string player in players)
            {
                ClientInfo playerInfo = ConsoleHelper.ParseParamIdOrName(player, true, false);
                if (playerInfo != null)
                {
                    NetPackageConsoleCmdClient package = NetPackageManager.GetPackage<NetPackageConsoleCmdClient>();
                    playerInfo.SendPackage(package.Setup("buff " + buff, true));
                }
                else {
                    // Unresolved entries are joined with commas, e.g. unknown "a" and "b" give
                    // "a,b".
                    if (playerNotFound.Length > 0) {
                        playerNotFound.Append(",");
                    }
                    playerNotFound.Append(player);
                }
            }

            if (playerNotFound.Length > 0) {
                SdtdConsole.Instance.Output("MMLog: Buff player failed for players not found: {0}", playerNotFound.ToString());
            }
        }
    }
}
