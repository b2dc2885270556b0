/*
 * Reports, in one console line, the position, level and game stage of each listed player and,
 * optionally, whether each listed entity is alive, dead or absent. Player entries read
 * "id:position:level:gamestage" joined by ';'. Entity entries read "id:a", "id:d" or "id:v" joined
 * by ','.
 */
using MischiefMaker.Common;
using System;
using System.Collections.Generic;
using System.Text;

namespace MischiefMaker.Commands
{
    class CheckEntity : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Return a list of entity ids with alive status";
        }

        public override string GetHelp()
        {
            return "Return a list of entity ids with alive status." +
               "\nUsage:" +
               "\n   mm-check <PlayerIDs> <AdditionalEntityIds>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-check" };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Check entity failed. Invalid number of arguments.");
                return;
            }

            // Player ids must be plain integers; anything else, such as a name, finds no player.
            string[] playerIds = _params[0].Split(',');
            string[] entityIds = _params.Count > 1 ? _params[1].Split(',') : null;

            StringBuilder playerBuilder = new StringBuilder();

            foreach (string playerId in playerIds)
            {
                int intPlayerId = playerId.ParseInt();
                // Ids absent from the player table add nothing, separator included, so the output
                // can hold fewer players than were asked for.
                if (GameManager.Instance.World.Players.dict.ContainsKey(intPlayerId))
                {
                    // When the table holds the id but a null player, a placeholder of zero
                    // position, level and stage keeps the entry in the same four-field shape.
                    if (playerBuilder.Length > 0)
                    {
                        playerBuilder.Append(";");
                    }
                    EntityPlayer player = GameManager.Instance.World.Players.dict[intPlayerId];
                    if (player != null)
                    {
                        playerBuilder.Append(playerId);
                        playerBuilder.Append(":").Append(MMUtils.FormatPosition(player.position));
                        playerBuilder.Append(":").Append(player.Progression.Level);
                        playerBuilder.Append(":").Append(player.gameStage);
                    }
                    else
                    {
                        playerBuilder.Append(playerId).Append(":0,0,0:0:0");
                    }
                }
            }

            // Without an entity argument, the output has only the player section, so callers
            // cannot count on a second field.
            if (entityIds == null)
            {
                SdtdConsole.Instance.Output("MMCheck: {0}", playerBuilder.ToString());
                return;
            }

            var entityDict = GameManager.Instance.World.Entities.dict;

            StringBuilder entityBuilder = new StringBuilder();

            foreach (string entityId in entityIds)
            {
                // Ids that do not parse, and a literal 0, are logged on their own line and left
                // out of the list rather than reported as absent.
                int entityIdInt = MMUtils.ParseInt(entityId, 0);
                if (entityIdInt == 0)
                {
                    SdtdConsole.Instance.Output("MMLog: Unable to check entity. EntityID ({0}) not valid.", entityId);
                    continue;
                }

                if (entityBuilder.Length > 0)
                {
                    entityBuilder.Append(",");
                }
                
                entityBuilder.Append(entityId);
                entityBuilder.Append(":");
                // 'v' marks an id the entity table does not hold. 'd' covers both a null entry and
                // an entity that is not alive.
                if (entityDict.ContainsKey(entityIdInt))
                {
                    Entity entity = entityDict[entityIdInt];
                    if (entity == null || !entity.IsAlive())
                    {
                        entityBuilder.Append("d");
                    }
                    else
                    {
                        entityBuilder.Append("a");
                    }
                }
                else
                {
                    entityBuilder.Append("v");
                }
            }

            // A space separates the two sections, and the ids are echoed exactly as they were
            // passed.
            SdtdConsole.Instance.Output("MMCheck: {0} {1}", playerBuilder.ToString(), entityBuilder.ToString());
        }
    }
}
