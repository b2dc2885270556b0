/*
 * Console command mm-landclaim that lists land claim block positions from the persistent player
 * list, either for all players or for one resolved player. Each match is written as
 * ownerEntityId:x,y,z, and matches are joined with ';' into a single MMLandClaim line.
 */
using System.Collections.Generic;
using System.Text;

namespace MischiefMaker.Commands
{
    public class LandClaim : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Return a list of land claim locations.";
        }

        public override string GetHelp()
        {
            return "Return a list of land claim locations.\n" +
                "Usage:\n" +
                "   mm-landclaim <PlayerID>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-landclaim", "" };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            string playerId = _params.Count > 0 ? _params[0] : null;
            // A value of 0 means no filter. A player argument that cannot be resolved also leaves
            // it at 0, so all claims are listed in that case too.
            int entityId = 0;
            if (playerId != null)
            {
                ClientInfo player = ConsoleHelper.ParseParamIdOrName(playerId, true, false);
                if (player != null)
                {
                    entityId = player.entityId;
                }
            }

            Dictionary<Vector3i, PersistentPlayerData> landClaims = GameManager.Instance.GetPersistentPlayerList().m_lpBlockMap;
            StringBuilder lc = new StringBuilder();
            foreach (KeyValuePair<Vector3i, PersistentPlayerData> entry in landClaims)
            {
                // Example: two claims owned by entity 171 give "MMLandClaim:
                // 171:10,40,-5;171:200,38,12".
                if (entityId == 0 || entityId == entry.Value.EntityId)
                {
                    if (lc.Length > 0)
                    {
                        lc.Append(";");
                    }
                    Vector3i position = entry.Key;
                    lc.Append(entry.Value.EntityId).Append(":");
                    lc.Append(position.x).Append(",").Append(position.y).Append(",").Append(position.z);
                }
            }
            // An empty result gives a log line instead of an empty MMLandClaim reply.
            if (lc.Length == 0)
            {
                SdtdConsole.Instance.Output("MMLog: No land claims found.");
            }
            else
            {
                SdtdConsole.Instance.Output("MMLandClaim: " + lc.ToString());
            }
        }
    }
}
