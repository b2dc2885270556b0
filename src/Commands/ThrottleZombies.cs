/*
 * Removes live enemies that are farthest from every player until at most a limit remain. Removed
 * enemies are reported as name:id pairs on an MMThrottle line, tagged with the client id. Each
 * enemy's distance to its nearest player is stored in its count field. The enemies are sorted by
 * that value, farthest first, and removed in that order. Enemies whose ids are excluded are not
 * counted toward the limit.
 */
using MischiefMaker.Common;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace MischiefMaker.Commands
{
    public class ThrottleZombies : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Clear all zombies and send back the entity codes for respawning.";
        }

        public override string GetHelp()
        {
            return "Remove distance zombies over limit.\n" +
                   "Usage:\n" +
                   " mm-throttle <ClientId> <Limit> <ExcludeIds>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-throttle", string.Empty };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Throttle zombies failed. Invalid number of arguments.");
                return;
            }

            string clientId = _params.Count > 0 ? _params[0] : "0";
            // The limit falls back to 60 when omitted.
            int limit = _params.Count > 1 ? _params[1].ParseInt(60) : 60;

            HashSet<int> excludedIds = new HashSet<int>();
            if (_params.Count > 2)
            {
                foreach (string eid in _params[2].Split(','))
                {
                    excludedIds.Add(eid.ParseInt());
                }
            }

            List<Entity> entities = GameManager.Instance.World.Entities.list;
            List<EntityPlayer> players = GameManager.Instance.World.Players.list;
            List<EntityAlive> allEnemies = new List<EntityAlive>();
            foreach (Entity entity in entities)
            {
                if (entity is EntityEnemy && entity.IsAlive() && !excludedIds.Contains(entity.entityId))
                {
                    EntityAlive alive = (EntityAlive)entity;
                    // -1 marks that no player has been checked yet. With no players at all, every
                    // enemy keeps -1 and the sort order among them is arbitrary.
                    float distanceFromPlayer = -1;

                    foreach (EntityPlayer player in players)
                    {
                        // Scaled by 10 before truncation, so the stored integer keeps tenths:
                        // 12.34 units becomes 123.
                        float distance = Vector3.Distance(player.position, alive.position) * 10f;
                        if (distanceFromPlayer == -1 || distance < distanceFromPlayer)
                        {
                            distanceFromPlayer = distance;
                        }
                    }
                    // count is overwritten with the nearest-player distance and used as the sort
                    // key below.
                    alive.count = (int)distanceFromPlayer;
                    SdtdConsole.Instance.Output("MMLog: Adding entity {0}", alive.EntityName);
                    allEnemies.Add(alive);
                }
            }

            // Descending order puts the farthest enemy first.
            allEnemies.Sort((a, b) => b.count.CompareTo(a.count));
            int aliveCount = allEnemies.Count;
            SdtdConsole.Instance.Output("MMLog: Total count {0}, limit {1}", aliveCount, limit);

            StringBuilder removedEntities = new StringBuilder();
            foreach (EntityAlive alive in allEnemies)
            {
                // For example, 75 enemies with a limit of 60 removes the 15 farthest and then
                // stops.
                if (aliveCount <= limit)
                {
                    break;
                }

                if (removedEntities.Length > 0) removedEntities.Append(",");
                var escapedEntityName = alive.EntityName.Replace(" ", "+");
                removedEntities.Append(escapedEntityName).Append(":").Append(alive.entityId);
                GameManager.Instance.World.RemoveEntity(alive.entityId, EnumRemoveEntityReason.Unloaded);
                aliveCount--;
            }

            SdtdConsole.Instance.Output("MMThrottle: {0} {1}", clientId, removedEntities.ToString());
        }
    }
}
