/*
 * Console command mm-rv that removes one vehicle by entity id, or every vehicle when the id is -1.
 * Each vehicle first has its players detached and its loot dropped through MMUtils. It can then be
 * blown up by an optional explosion, and it is removed from the world in a separate pass
 * afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using MischiefMaker.Common;

namespace MischiefMaker.Commands
{
    public class RemoveVehicle : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Remove a vehicle from the world.";
        }

        public override string GetHelp()
        {
            return "Remove a vehicle from the world.\n" +
                "Usage:\n" +
                "   mm-rv <EntityID> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-rv", "" };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Despawn failed. EntityId not specified");
                return;
            }

            int entityId = MMUtils.ParseInt(_params[0], 0);
            // An id of 0 is rejected. The value -1 is the only special id and selects all
            // vehicles.
            if (entityId == 0)
            {
                SdtdConsole.Instance.Output(string.Format("MMLog: Despawn failed. Invalid entityId ({0})", _params[0]));
                return;
            }

            string transactionId = _params.Count > 1 ? _params[1] : "0";
            // Optional positional arguments follow the transaction id: block damage, blast radius,
            // entity damage, entity radius and particle index, with defaults of 0, 5, 500, 5 and
            // 4. Example: "mm-rv -1 9 50" removes every vehicle with block damage 50 and the other
            // defaults.
            int blockDamage = _params.Count > 2 ? MMUtils.ParseInt(_params[2], 0) : 0;
            int blastRadius = _params.Count > 3 ? MMUtils.ParseInt(_params[3], 5) : 5;
            int entityDamage = _params.Count > 4 ? MMUtils.ParseInt(_params[4], 500) : 500;
            int entityRadius = _params.Count > 5 ? MMUtils.ParseInt(_params[5], 5) : 5;
            int particleIndex = _params.Count > 6 ? MMUtils.ParseInt(_params[6], 4) : 4;
            List<EntityVehicle> vehicles = new List<EntityVehicle>();
            List<Entity> allEntities = GameManager.Instance.World.Entities.list;
            foreach (Entity entity in allEntities)
            {
                if (entity is EntityVehicle ev)
                {
                    if (entityId == -1 || entityId == entity.entityId)
                    {
                        vehicles.Add(ev);
                    }
                }
            }
            // Removal waits until every vehicle has been processed, so the detach, the loot drop
            // and the explosion all work on vehicles that still exist.
            List<int> entityDespawnList = new List<int>();
            foreach (EntityVehicle vehicle in vehicles)
            {
                MMUtils.DetachPlayers(vehicle.entityId);
                MMUtils.DropVehicleLoot(vehicle);
                entityDespawnList.Add(vehicle.entityId);
                // A block damage of 0 or less, which is the default, removes the vehicle without
                // any explosion.
                if (blockDamage > 0)
                {
                    ExplosionData explosionData = new ExplosionData();
                    explosionData.BlockTags = "";
                    // BlastPower is fixed at 100 and BlockTags is empty; only the other fields
                    // come from the arguments.
                    explosionData.BlastPower = 100;
                    explosionData.BlockDamage = blockDamage;
                    explosionData.BlockRadius = blastRadius;
                    explosionData.EntityDamage = entityDamage;
                    explosionData.EntityRadius = entityRadius;
                    explosionData.ParticleIndex = particleIndex;
                    // The explosion is centered on the vehicle's current position and rotation.
                    GameManager.Instance.ExplosionServer(0, vehicle.position, vehicle.GetBlockPosition(), vehicle.qrotation, explosionData, -1, 0.1f, false, null);
                }
            }
            foreach (int deId in entityDespawnList)
            {
                GameManager.Instance.World.RemoveEntity(deId, EnumRemoveEntityReason.Unloaded);
            }
        }
    }
}
