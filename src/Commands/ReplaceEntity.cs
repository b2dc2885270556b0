/*
 * Swaps living creatures for a new entity type at the same place and facing, can turn the
 * replacements on a player, and reports each new name and id with the caller's transaction id.
 * Execute first decides which creatures count as targets through IsTarget. It gathers every match
 * into Spawn records before any creature is removed or spawned. Each record then creates its
 * replacement, removes the original and spawns the new one.
 */
using MischiefMaker.Common;
using System;
using System.Collections.Generic;
using System.Text;

namespace MischiefMaker.Commands
{
    class ReplaceEntity : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Replace entities with another type.";
        }

        public override string GetHelp()
        {
            return "Replace entities with another type." +
               "\nUsage:" +
               "\n  mm-re <EntityIdList> <ReplacementEntityCode> <AttackTargetPlayerId> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-re", String.Empty };
        }

        public override void Execute(System.Collections.Generic.List<string> _params, CommandSenderInfo _senderInfo)
        {
            // Both the target list and the replacement code are required. The player and the
            // transaction id are optional.
            if (_params.Count < 2)
            {
                SdtdConsole.Instance.Output("MMLog: Replace entity failed. Invalid number of arguments.");
                return;
            }

            string[] entityList = _params[0].Split(',');
            string entityCode = _params[1].Replace("+", " ");
            string attackTargetPlayerId = (_params.Count > 2) ? _params[2] : "0";
            string transactionId = (_params.Count > 3) ? _params[3] : "0";

            List<Spawn> spawnsToReplace = new List<Spawn>();

            bool includeAnimals = false;
            bool includeZombies = false;
            HashSet<String> targetEntityNames = new HashSet<string>();
            // The words "zombie" and "animal" select whole categories. Anything else is an entity
            // name, with '+' for spaces. The two kinds can be mixed, as in "zombie,some+name".
            foreach (string entityToReplace in entityList)
            {
                switch (entityToReplace)
                {
                    case "zombie":
                        includeZombies = true;
                        break;
                    case "animal":
                        includeAnimals = true;
                        break;
                    default:
                        targetEntityNames.Add(entityToReplace.Replace("+", " "));
                        break;
                }
            }

            foreach (Entity entity in GameManager.Instance.World.Entities.list)
            {
                var entityAlive = entity as EntityAlive;
                // Creatures already of the replacement type are skipped, so running the command
                // again does not replace them again.
                if (entityAlive != null && entityAlive.IsAlive() && !entityAlive.EntityName.Equals(entityCode) && IsTarget(entityAlive, targetEntityNames, includeAnimals, includeZombies))
                {
                    Spawn spawn = new Spawn()
                    {
                        entityCode = entityCode,
                        position = entity.position,
                        rotation = entity.rotation,
                        replacementEntityId = entity.entityId
                    };
                    spawnsToReplace.Add(spawn);
                }
            }

            EntityPlayer attackTargetPlayer = null;
            // An id that does not parse, or that matches no player, leaves the replacements
            // without a target.
            int atpid = MMUtils.ParseInt(attackTargetPlayerId, 0);
            if (GameManager.Instance.World.Players.dict.ContainsKey(atpid))
            {
                attackTargetPlayer = GameManager.Instance.World.Players.dict[atpid];
            }

            StringBuilder entityIds = new StringBuilder();
            foreach (Spawn spawn in spawnsToReplace)
            {
                // Each replacement takes the factory's next id, which is incremented, and that
                // same id is reported back.
                int entityId = EntityFactory.nextEntityID++;
                var newEntityAlive = EntityFactory.CreateEntity(EntityClass.FromString(spawn.entityCode), entityId, spawn.position, spawn.rotation) as EntityAlive;
                if (newEntityAlive == null)
                {
                    continue;
                }

                // The old creature is removed only once its replacement is there; if the new one
                // is not alive, the old one stays and nothing is reported for it.
                GameManager.Instance.World.RemoveEntity(spawn.replacementEntityId, EnumRemoveEntityReason.Unloaded);

                newEntityAlive.SetSpawnerSource(EnumSpawnerSource.Dynamic);
                if (attackTargetPlayer != null)
                {
                    // The investigate position and the attack target are both set before spawning,
                    // with the same 3600 value, so the new creature starts out toward where the
                    // player is now.
                    newEntityAlive.SetInvestigatePosition(attackTargetPlayer.position, 3600, true);
                    newEntityAlive.SetAttackTarget(attackTargetPlayer, 3600);
                }
                GameManager.Instance.World.SpawnEntityInWorld(newEntityAlive);
                
                if (entityIds.Length > 0)
                {
                    entityIds.Append(",");
                }
                // Spaces become '+' so the space-separated reply can still be split. Entries read
                // "name:id" and are joined by ','.
                string escapedName = newEntityAlive.EntityName.Replace(" ", "+");
                entityIds.Append(escapedName).Append(":").Append(entityId);
            }

            SdtdConsole.Instance.Output("MMSpawn: {0} {1}", entityIds.ToString(), transactionId);
        }

        /// <summary>
        /// A name match is checked first. Then any EntityZombie counts when zombies are included,
        /// and any EntityAnimal or EntityEnemyAnimal counts when animals are.
        /// </summary>
        private bool IsTarget(EntityAlive entityAlive, HashSet<string> targetEntityNames, bool includeAnimals, bool includeZombies)
        {
            if (targetEntityNames.Contains(entityAlive.EntityName))
            {
                return true;
            }

            if (includeZombies && entityAlive is EntityZombie)
            {
                return true;
            }

            if (includeAnimals)
            {
                if (entityAlive is EntityAnimal || entityAlive is EntityEnemyAnimal)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
