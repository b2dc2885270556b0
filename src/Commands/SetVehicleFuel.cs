/*
 * Console command mm-sf that sets a vehicle's fuel to a percentage of its maximum and then sends a
 * NetPackageVehicleDataSync for that vehicle through the connection manager. The reply is an
 * MMSetFuel line with the transaction id, success or failed, and the entity's debug name. When the
 * id is not a vehicle, the reply is an MMError line instead.
 */
using UnityEngine;
using MischiefMaker.Common;
using System.Collections.Generic;

namespace MischiefMaker.Commands
{
    public class SetVehicleFuel : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Set the fuel level of a vehicle.";
        }

        public override string GetHelp()
        {
            return "Set the fuel level of a vehicle.\n" +
                "Usage:\n" +
                "   mm-sf <EntityID> <FuelLevel> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-sf", "" };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Set fuel failed. EntityId not specified");
                return;
            }

            int entityId = MMUtils.ParseInt(_params[0], 0);
            if (entityId == 0)
            {
                SdtdConsole.Instance.Output(string.Format("MMLog: Set fuel failed. Invalid entityId ({0})", _params[0]));
                return;
            }

            // The transaction id is the third argument, after the fuel level, and it defaults to
            // "0".
            string transactionId = _params.Count > 2 ? _params[2] : "0";
            Entity entity = GameManager.Instance.World.GetEntity(entityId);
            if (entity is EntityVehicle ev)
            {
                string result = "failed";
                Vehicle vehicle = ev.GetVehicle();
                // A vehicle without an engine part keeps its fuel, sends no package, and reports
                // failed.
                if (vehicle.HasEnginePart())
                {
                    int fuelPerc = _params.Count > 1 ? MMUtils.ParseInt(_params[1], 0) : 0;
                    // The percentage is turned into an absolute amount. With a maximum of 1000, an
                    // argument of 25 gives 1000 * 0.25 = 250. A missing fuel argument gives 0,
                    // which is an empty tank.
                    float fuelLevel = vehicle.GetMaxFuelLevel() * (fuelPerc / 100.0f);
                    vehicle.SetFuelLevel(fuelLevel);
                    NetPackageVehicleDataSync packageEntityVehicle = NetPackageManager.GetPackage<NetPackageVehicleDataSync>().Setup(ev, -1, 4);
                    ConnectionManager.Instance.SendPackage(packageEntityVehicle);
                    result = "success";
                }
                SdtdConsole.Instance.Output(string.Format("MMSetFuel: {0} {1} {2}", transactionId, result, entity.GetDebugName()));
            }
            else
            {
                // The null-conditional keeps this line working when no entity was found for the
                // id.
                SdtdConsole.Instance.Output(string.Format("MMError: {0} Entity ({1}) is not a vehicle: {2}", transactionId, entityId, entity?.entityClass));
            }
        }
    }
}
