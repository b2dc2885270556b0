/*
 * Replaces enemies and animals that are dead but still in the world with fresh entities of the
 * same class, at the same position. When a player entity id is given, the new entities face that
 * player and are set to investigate and attack them. Candidates are captured into Spawn records
 * during the scan. Each one is then removed and recreated in a second loop. New name:id pairs are
 * printed on an MMSpawn line, with the list before the transaction id.
 */
using MischiefMaker.Common;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace MischiefMaker.Commands
{
    public class ResurrectZombies : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Bring back all zombies that are dead but not despawned.";
        }

        public override string GetHelp()
        {
            return "Bring back all zombies that are dead but not despawned.\n" +
                   "Usage:\n" +
                   " mm-res <PlayerId> <ExcludeEntityCodes> <ExcludedEntityIds> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-res", string.Empty };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Resurrect zombies failed. Invalid number of arguments.");
                return;
            }

            // Looked up directly in Players.dict as an entity id, not through ParseParamIdOrName,
            // so player names do not resolve. An unknown id leaves player null: entities keep
            // their old rotation and get no target.
            string playerId = _params.Count > 0 ? _params[0] : "0";
            HashSet<string> excludedEntityCodes = new HashSet<string>();
            if (_params.Count > 1)
            {
                foreach (string excludedCode in _params[1].Split(','))
                {
                    // Codes are matched exactly as given; no + to space conversion is done here.
                    excludedEntityCodes.Add(excludedCode);
                }
            }

            HashSet<int> excludedIdSet = new HashSet<int>();
            if (_params.Count > 2)
            {
                foreach (string eid in _params[2].Split(','))
                {
                    excludedIdSet.Add(eid.ParseInt());
                }
            }

            string transId = _params.Count > 3 ? _params[3] : "0";
            EntityPlayer player = null;

            int entityId = playerId.ParseInt();
            if (GameManager.Instance.World.Players.dict.ContainsKey(entityId))
            {
                player = GameManager.Instance.World.Players.dict[entityId];
            }

            StringBuilder newEntityIds = new StringBuilder();

            List<Entity> entities = GameManager.Instance.World.Entities.list;
            List<Spawn> toRespawn = new List<Spawn>();
            foreach (Entity entity in entities)
            {
                if (!entity.IsAlive() &&
                    (entity is EntityEnemy || entity is EntityAnimal))
                {
                    EntityAlive alive = (EntityAlive)entity;

                    if (!excludedEntityCodes.Contains(alive.EntityName) &&
                        !excludedIdSet.Contains(alive.entityId))
                    {
                        // The class, position, rotation and old id are captured before removal,
                        // because the old entity is gone by the time the new one is created.
                        toRespawn.Add(new Spawn
                        {
                            entityClass = alive.entityClass,
                            position = alive.position,
                            rotation = player == null ? alive.rotation : player.position.GetDirectionFacingPlayer(alive.position),
                            replacementEntityId = alive.entityId
                        });
                    }
                }
            }

            foreach (Spawn spawn in toRespawn)
            {
                GameManager.Instance.World.RemoveEntity(spawn.replacementEntityId, EnumRemoveEntityReason.Unloaded);
                // Takes the factory's next id and advances the shared counter, so each replacement
                // gets a fresh id rather than the old one.
                int newEntityId = EntityFactory.nextEntityID++;
                EntityAlive newEntity = EntityFactory.CreateEntity(spawn.entityClass, newEntityId, spawn.position, spawn.rotation) as EntityAlive;
                // When creation does not yield an EntityAlive, the old entity is already removed
                // and nothing is reported for it.
                if (newEntity != null)
                {
                    newEntity.SetSpawnerSource(EnumSpawnerSource.Dynamic);
                    if (player != null)
                    {
                        // Both the investigate position and the attack target are given 3600 as
                        // their duration argument.
                        newEntity.SetInvestigatePosition(player.position, 3600, true);
                        newEntity.SetAttackTarget(player, 3600);
                    }

                    // The entity is added to the world before being listed, so every reported id
                    // refers to a spawned entity.
                    GameManager.Instance.World.SpawnEntityInWorld(newEntity);

                    if (newEntityIds.Length > 0) newEntityIds.Append(",");
                    var escapedEntityName = newEntity.EntityName.Replace(" ", "+");
                    newEntityIds.Append(escapedEntityName).Append(":").Append(newEntityId);
                }
            }

            SdtdConsole.Instance.Output("MMSpawn: {0} {1}", newEntityIds.ToString(), transId);
        }
    }
}
