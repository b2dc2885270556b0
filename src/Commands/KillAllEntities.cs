/*
 * Kills live enemies and animals whose names are not excluded, either all of them or a percentage
 * with the lowest health. Entities already dead are removed from the world. Execute scans the
 * entity list once, splitting matches into alive and dead lists. It then applies 99999 Suicide
 * damage to the chosen live ones and collects them as name:id pairs, with spaces written as plus
 * signs. Results go to one MMKillAll line carrying the transaction id, the percent and the killed
 * list.
 */
using MischiefMaker.Common;
using System;
using System.Collections.Generic;
using System.Text;

namespace MischiefMaker.Commands
{
    public class KillAllEntities : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Kill all enemies. Pass in entity ids to exclude.";
        }

        public override string GetHelp()
        {
            return "Kill all enemies. Pass in entity ids to exclude.\n" +
                   "Usage:\n" +
                   "  mm-killall <PercentRemove> <ExcludedEntityNames> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-killall", string.Empty };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            // With no parameters the percent is -1, which selects kill-all. When the first
            // parameter is present it is parsed with 100 as the fallback instead.
            int percentToRemove = _params.Count > 0 ? _params[0].ParseInt(100) : -1;
            HashSet<string> excludedNames = new HashSet<string>();
            if (_params.Count > 1)
            {
                // Names arrive with + for spaces, matching the escaping in the output, so names
                // echoed back by a caller can be excluded.
                foreach (string en in _params[1].Split(','))
                {
                    // Replace plus sign with space
                    excludedNames.Add(en.Replace("+", " "));
                }
            }

            string transId = _params.Count > 2 ? _params[2] : "0";
            List<EntityAlive> entities = new List<EntityAlive>();
            List<EntityAlive> deadEntities = new List<EntityAlive>();

            for (int i = 0; i < GameManager.Instance.World.Entities.list.Count; i++)
            {
                Entity entity = GameManager.Instance.World.Entities.list[i];
                EntityAlive alive = entity as EntityAlive;

                // Exclusion is checked before the alive test, so excluded entities are neither
                // killed nor removed when dead.
                if (alive == null || excludedNames.Contains(alive.EntityName))
                {
                    continue;
                }

                if (entity is EntityEnemy || entity is EntityAnimal)
                {
                    // Dead entities still present in the list are held apart for removal below
                    // rather than being damaged again.
                    if (entity.IsAlive())
                    {
                        entities.Add(alive);
                    }
                    else
                    {
                        deadEntities.Add(alive);
                    }
                }
            }

            StringBuilder killedEntities = new StringBuilder();
            if (percentToRemove == -1)
            {
                foreach (EntityAlive entity in entities)
                {
                    entity.DamageEntity(new DamageSource(EnumDamageSource.External, EnumDamageTypes.Suicide), 99999, false, 1f);

                    if (killedEntities.Length > 0) killedEntities.Append(",");
                    var escapedEntityName = entity.EntityName.Replace(" ", "+");
                    killedEntities.Append(escapedEntityName).Append(":").Append(entity.entityId);
                }
            }
            else
            {
                // Sorted by ascending health, so the weakest are taken first.
                entities.Sort((e1, e2) => e1.Health.CompareTo(e2.Health));
                // Rounds up, so any percent above zero kills at least one entity: 10 entities at
                // 25% gives ceil(2.5) = 3. A percent over 100 kills them all.
                int enemyCount = Math.Min(entities.Count, (int)Math.Ceiling(entities.Count * (percentToRemove / 100f)));

                for (int i = 0; i < enemyCount; i++)
                {
                    EntityAlive entity = entities[i];
                    entity.DamageEntity(new DamageSource(EnumDamageSource.External, EnumDamageTypes.Suicide), 99999, false, 1f);

                    if (killedEntities.Length > 0) killedEntities.Append(",");
                    var escapedEntityName = entity.EntityName.Replace(" ", "+");
                    killedEntities.Append(escapedEntityName).Append(":").Append(entity.entityId);
                }
            }

            // Clean up already dead enemies
            foreach (EntityAlive entity in deadEntities)
            {
                // Done in both modes, after the kills. Removed dead entities are not listed in the
                // output.
                GameManager.Instance.World.RemoveEntity(entity.entityId, EnumRemoveEntityReason.Unloaded);
            }

            // The percent is printed as -1 in kill-all mode, letting the caller tell the two modes
            // apart.
            SdtdConsole.Instance.Output("MMKillAll: {0} {1} {2}", transId, percentToRemove, killedEntities.ToString());
        }
    }
}
