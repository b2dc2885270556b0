/*
 * Diagnostic console command mm-test resolves a player by id or name and prints the debug name and
 * entity id of what GetDamagedTarget returns for that player, or a null notice when it returns
 * nothing. Each earlier failure stops with its own MMLog line: no argument, an unrecognised
 * client, or a client with no spawned entity.
 */
using System.Collections.Generic;

namespace MischiefMaker.Commands
{
    public class TestCommand : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "";
        }

        public override string GetHelp()
        {
            return "";
        }

        protected override string[] getCommands()
        {
            return new string[] {
                "mm-test",
                string.Empty
            };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            // Only the first argument is used; any further arguments are ignored.
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Test action failed. Invalid number of arguments.");
                return;
            }
            ClientInfo playerId = ConsoleHelper.ParseParamIdOrName(_params[0], true, false);
            if (playerId == null)
            {
                SdtdConsole.Instance.Output("MMLog: Test action failed. Player (" + _params[0] + ") not recognized.");
                return;
            }
            // A known client can still lack an entity in the world's player dictionary, which is
            // reported separately as not found.
            GameManager.Instance.World.Players.dict.TryGetValue(playerId.entityId, out EntityPlayer player);
            if (player == null)
            {
                SdtdConsole.Instance.Output("MMLog: Test action failed. Player (" + _params[0] + ") not found.");
                return;
            }
            Entity entity = player.GetDamagedTarget();
            if (entity == null)
            {
                // Results use the MMTest prefix, while failures above use MMLog, so the two can be
                // told apart in console output.
                SdtdConsole.Instance.Output("MMTest: Last damaged target null");
                return;
            }
            SdtdConsole.Instance.Output("MMTest: Last damaged target: " + entity.GetDebugName() + " " + entity.entityId);
        }
    }
}
