/*
 * Console command mm-cb that removes a player's bedroll. It resolves the player and checks that
 * the entity is in the world. It then clears the bedroll from the persistent player data and sets
 * its block to air. The result is printed as an MMClear line tagged with the transaction id, which
 * defaults to "0", and gives the cleared coordinates, or 0 when nothing was cleared.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MischiefMaker.Commands
{
    public class ClearBedroll : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Clear the player's bedroll.";
        }

        public override string GetHelp()
        {
            return "Clear the player's bedroll.\n" +
                "Usage:\n" +
                "  mm-cb <PlayerId> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-cb", "" };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Clear bedroll action failed. Invalid number of arguments.");
                return;
            }

            string playerId = _params[0];
            // The transaction id is only echoed back in the MMClear output.
            string transactionId = _params.Count > 1 ? _params[1] : "0";
            ClientInfo player = ConsoleHelper.ParseParamIdOrName(playerId, true, false);
            if (player == null)
            {
                SdtdConsole.Instance.Output(string.Format("MMLog: Clear bedroll action failed. Player ({0}) not recognized.", playerId));
                return;
            }

            // A resolved client may still have no entity in the world's player dictionary, and
            // that case ends the command with its own message.
            GameManager.Instance.World.Players.dict.TryGetValue(player.entityId, out EntityPlayer entityPlayer);
            if (entityPlayer == null)
            {
                SdtdConsole.Instance.Output(string.Format("MMLog: Clear bedroll action failed. Player ({0}) not found.", playerId));
                return;
            }

            PersistentPlayerData ppd = GameManager.Instance.persistentPlayers.GetPlayerDataFromEntityID(player.entityId);
            // When there is no persistent data for the entity, the command prints nothing at all.
            if (ppd != null)
            {
                // The block is only touched when its chunk area is loaded. A bedroll that is
                // absent or in an unloaded area gives "MMClear: <id> 0", and in the unloaded case
                // the bedroll stays set.
                if (ppd.HasBedrollPos && GameManager.Instance.World.IsChunkAreaLoaded((Vector3)ppd.BedrollPos))
                {
                    // The position is read before ClearBedroll, so the block removal and the reply
                    // use the bedroll's coordinates, for example "MMClear: 7 100,35,-220".
                    Vector3i position = ppd.BedrollPos;
                    ppd.ClearBedroll();
                    GameManager.Instance.World.SetBlockRPC(0, position, BlockValue.Air);
                    SdtdConsole.Instance.Output(string.Format("MMClear: {0} {1},{2},{3}", transactionId, position.x, position.y, position.z));
                }
                else
                {
                    SdtdConsole.Instance.Output(string.Format("MMClear: {0} 0", transactionId));
                }
            }
        }
    }
}
