/*
 * Deals more damage than a vehicle's current health to the entity with the given id. On success it
 * prints the vehicle's debug name with the transaction id on an MMDamageVehicle line. When the
 * entity is not a vehicle, it prints an MMError line with its class instead.
 */
using MischiefMaker.Common;
using System.Collections.Generic;

namespace MischiefMaker.Commands
{
    public class DamageVehicle : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Damage a vehicle.";
        }

        public override string GetHelp()
        {
            return "Damage a vehicle.\n" +
                   "Usage:\n" +
                   "   mm-dv <EntityID> <DamageAmount> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-dv", string.Empty };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Damage vehicle failed. EntityId not specified");
                return;
            }

            int entityId = _params[0].ParseInt();
            // An id that parses to 0 is rejected before any world lookup.
            if (entityId == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Damage vehicle failed. Invalid entityId ({0})", _params[0]);
                return;
            }

            // The transaction id is read from the third parameter and defaults to "0".
            string transId = _params.Count > 2 ? _params[2] : "0";
            // When no entity has this id, e is null; the as-cast then gives null, and
            // e?.entityClass prints an empty class in the error line.
            Entity e = GameManager.Instance.World.GetEntity(entityId);

            EntityVehicle vehicle = e as EntityVehicle;
            if (vehicle != null)
            {
                // Damage is 110% of current health plus one, so 100 health gives 111.
                int damage = (int)(vehicle.Health * 1.1 + 1.0);
                // Uses an external source with the VehicleInside damage type, so the hit comes
                // from no particular attacker.
                e.DamageEntity(new DamageSource(EnumDamageSource.External, EnumDamageTypes.VehicleInside), damage, true, 1f);
                SdtdConsole.Instance.Output("MMDamageVehicle: {0} {1}", transId, e.GetDebugName());
            }
            else
            {
                SdtdConsole.Instance.Output("MMError: {0} Entity ({1}) is not a vehicle: {2}", transId, entityId, e?.entityClass);
            }
        }
    }
}
