/*
 * Sets one game stat from a case-insensitive stat name and a value string, then sends the full
 * game stats to every player's client. Exactly two parameters are required, and parse failures for
 * either are reported on an MMLog line. The command registers only the name mm-set.
 */
using System;
using System.Collections.Generic;

namespace MischiefMaker.Commands
{
    internal class SetGameStat : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Set a game stat and sync with clients.";
        }

        public override string GetHelp()
        {
            return "Set a game stat and sync with clients.\n" +
                   "Usage:\n" +
                   "mm-set <GameStat> <Value>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-set" };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count != 2)
            {
                SdtdConsole.Instance.Output("MMLog: Set game stat failed. Invalid number of arguments.");
                return;
            }

            EnumGameStats stat;
            try
            {
                // A name that does not parse as an EnumGameStats member throws, which is caught
                // and reported here.
                stat = EnumUtils.Parse<EnumGameStats>(_params[0], true);
            }
            catch (Exception)
            {
                SdtdConsole.Instance.Output("MMLog: Set game stat failed. Error parsing param ({0}).", _params[0]);
                return;
            }

            object value;
            try
            {
                // GameStats.Parse converts the text according to the stat's type; any exception it
                // throws is reported as a value error.
                value = GameStats.Parse(stat, _params[1]);
            }
            catch (Exception)
            {
                SdtdConsole.Instance.Output("MMLog: Set game stat failed. Error parsing value ({0}).", _params[1]);
                return;
            }
            // Stored before any client is updated, so each package below already carries the new
            // value.
            GameStats.SetObject(stat, value);
            SdtdConsole.Instance.Output("MMLog: {0} set to {1}", EnumUtils.ToStringCached<EnumGameStats>(stat), value);

            foreach (EntityPlayer player in GameManager.Instance.World.Players.list)
            {
                // Each player's entity id is resolved back to its client connection through its id
                // string.
                ClientInfo clientInfo = ConsoleHelper.ParseParamIdOrName(player.entityId.ToString(), true, false);
                if (clientInfo == null)
                {
                    SdtdConsole.Instance.Output("MMLog: Set game stat failed. Invalid player ID ({0})", player.entityId);
                    continue;
                }

                // A package is built per player from the whole GameStats instance, so clients
                // receive every stat, not just the changed one.
                NetPackageGameStats package = NetPackageManager.GetPackage<NetPackageGameStats>().Setup(GameStats.Instance);
                if (clientInfo != null) clientInfo.SendPackage(package);
            }
        }
    }
}
