/*
 * Console command mm-br that applies one action to each player in a comma-separated list of entity
 * ids. The start action adds buffMMResurrection, update sets the player's resurrectionCount custom
 * variable from a third argument, and end removes the buff. Ids are looked up in the world's
 * player dictionary, and ids with no player there are collected and reported together after the
 * loop. A bad action or a missing count stops the command at once.
 */
using MischiefMaker.Common;
using System.Collections.Generic;
using System.Text;

namespace MischiefMaker.Commands
{
    public class BuffResurrection : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Update players for the Resurrection curse.";
        }

        public override string GetHelp()
        {
            return "Update players for the Resurrection curse.\n" +
                "Usage:\n" +
                "  mm-br <Action> <PlayerIds>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-br", "" };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            // Both the action and the id list are required here; the count that update needs is
            // only checked later, inside the per-player step.
            if (_params.Count < 2)
            {
                SdtdConsole.Instance.Output("MMLog: Resurrection player buff update failed. Invalid number of arguments.");
                return;
            }

            string action = _params[0];
            // The second argument is a single token such as "171,172", and splitting it gives one
            // entry per id.
            string[] playerIdList = _params[1].Split(',');
            StringBuilder unrecognizedPlayers = new StringBuilder();
            foreach (string playerId in playerIdList)
            {
                // The parsed value is only used as a dictionary key, so a token that is not a
                // player's entity id ends up in the unknown list.
                int entityId = MMUtils.ParseInt(playerId, 0);
                EntityPlayer entityPlayer = null;
                if (GameManager.Instance.World.Players.dict.ContainsKey(entityId))
                {
                    entityPlayer = GameManager.Instance.World.Players.dict[entityId];
                }
                if (entityPlayer == null)
                {
                    // A comma goes only between entries, so unknown ids 5 and 9 are reported as
                    // "5,9".
                    if (unrecognizedPlayers.Length > 0)
                    {
                        unrecognizedPlayers.Append(",");
                    }
                    unrecognizedPlayers.Append(playerId);
                }
                else
                {
                    EntityBuffs eb = entityPlayer.Buffs;
                    switch (action)
                    {
                        case "start":
                            eb.AddBuff("buffMMResurrection");
                            break;
                        case "update":
                            // Every player in the list gets the same count from the third
                            // argument. Without it the command returns at once, so later players
                            // are skipped and the unknown-player report below is not written.
                            if (_params.Count > 2)
                            {
                                int resurrectionCount = MMUtils.ParseInt(_params[2], 0);
                                eb.SetCustomVar("resurrectionCount", resurrectionCount);
                            }
                            else
                            {
                                SdtdConsole.Instance.Output("MMLog: Resurrection player buff update failed due to missing resurrection count.");
                                return;
                            }
                            break;
                        case "end":
                            eb.RemoveBuff("buffMMResurrection", true);
                            break;
                        // An unknown action also returns on the first recognized player, before
                        // any unknown-player report.
                        default:
                            SdtdConsole.Instance.Output(string.Format("MMLog: Resurrection player buff update failed for unknown action ({0}).", action));
                            return;
                    }
                }
            }
            if (unrecognizedPlayers.Length > 0)
            {
                SdtdConsole.Instance.Output(string.Format("MMLog: Resurrection player buff update failed for unknown players ({0}).", unrecognizedPlayers.ToString()));
            }
        }
    }
}
