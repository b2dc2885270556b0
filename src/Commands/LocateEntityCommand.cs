/*
 * Finds entities of the requested kinds and reports each with its distance from one player.
 * Entries take the form name:id:distance, joined by commas on a single MMFind line. Recognised
 * kinds are vehicle, trader, backpack and dropped, and debug prints every entity that matched none
 * of the earlier branches. Branches are tried in that order, and each entity is reported at most
 * once, by the first branch it matches.
 */
using MischiefMaker.Common;
using System.Collections.Generic;
using System.Text;

namespace MischiefMaker.Commands
{
    public class LocateEntityCommand : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Locate an entity in the world.";
        }

        public override string GetHelp()
        {
            return "Locate an entity in the world.\n" +
                   "Usage:\n" +
                   "  mm-le <PlayerId> <Types> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-le", string.Empty };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count < 2)
            {
                SdtdConsole.Instance.Output("MMLog: Locate entity action failed. Invalid number of arguments.");
                return;
            }

            string playerId = _params[0];
            string types = _params[1];
            // When no transaction id is given, the player id is echoed instead of "0".
            string transId = (_params.Count > 2 ? _params[2] : playerId);

            ClientInfo clientInfo = ConsoleHelper.ParseParamIdOrName(playerId);
            if (clientInfo == null)
            {
                SdtdConsole.Instance.Output("MMLog: Locate entity action failed. Player ({0}) not recognized.", _params[0]);
                return;
            }

            GameManager.Instance.World.Players.dict.TryGetValue(clientInfo.entityId, out EntityPlayer playerEntity);
            if (playerEntity == null)
            {
                SdtdConsole.Instance.Output("MMLog: Locate entity action failed. Player ({0}) not found.", _params[0]);
                return;
            }

            HashSet<string> locateTypes = new HashSet<string>();
            // Kinds are matched with the HashSet's default ordinal comparer, so they must be
            // lowercase exactly as checked below.
            foreach (string type in types.Split(','))
            {
                locateTypes.Add(type);
            }

            StringBuilder locations = new StringBuilder();
            // Walks every entity in the world. The types set is tested per entity, so the cost
            // scales with the entity count, not the number of kinds.
            foreach (Entity entity in GameManager.Instance.World.Entities.list)
            {
                if (locateTypes.Contains("vehicle"))
                {
                    EntityVehicle vehicle = entity as EntityVehicle;
                    if (vehicle != null)
                    {
                        // Fastfloor drops the fraction, so 12.7 units is reported as 12.
                        int distance = Utils.Fastfloor(UnityEngine.Vector3.Distance(playerEntity.position, entity.position));
                        if (locations.Length > 0)
                        {
                            locations.Append(",");
                        }

                        locations.Append(vehicle.EntityName).Append(":").Append(entity.entityId).Append(":").Append(distance);
                        // Skips the later branches, so a vehicle is neither matched again nor
                        // printed as skipped.
                        continue;
                    }
                }

                if (locateTypes.Contains("trader"))
                {
                    EntityAlive npc = entity as EntityAlive;
                    // Traders are recognised only by an entity name beginning with npcTrader.
                    if (npc != null && npc.EntityName.StartsWith("npcTrader"))
                    {
                        int distance = Utils.Fastfloor(UnityEngine.Vector3.Distance(playerEntity.position, entity.position));
                        if (locations.Length > 0)
                        {
                            locations.Append(",");
                        }

                        locations.Append(npc.EntityName).Append(":").Append(entity.entityId).Append(":").Append(distance);
                        continue;
                    }
                }

                // The backpack branch has no continue; the else below is what keeps backpacks out
                // of the dropped and debug checks.
                if (locateTypes.Contains("backpack") &&
                    entity is EntityBackpack)
                {
                    int distance = Utils.Fastfloor(UnityEngine.Vector3.Distance(playerEntity.position, entity.position));
                    if (locations.Length > 0)
                    {
                        locations.Append(",");
                    }

                    locations.Append("EntityBackpack").Append(":").Append(entity.entityId).Append(":").Append(distance);
                }
                else
                {
                    if (locateTypes.Contains("dropped"))
                    {
                        EntityLootContainer lootContainer = entity as EntityLootContainer;
                        // Only loot containers whose root transform name starts with
                        // MMVehicleBackpack count as dropped, and they are reported under a fixed
                        // VehicleBackpack label.
                        if (lootContainer != null &&
                            lootContainer.RootTransform.name.StartsWith("MMVehicleBackpack"))
                        {
                            int distance = Utils.Fastfloor(UnityEngine.Vector3.Distance(playerEntity.position, entity.position));
                            if (locations.Length > 0)
                            {
                                locations.Append(",");
                            }

                            locations.Append("VehicleBackpack").Append(":").Append(entity.entityId).Append(":").Append(distance);
                            continue;
                        }
                    }

                    // Also prints entities whose kind exists but was not requested, such as
                    // vehicles when only debug was asked for.
                    if (locateTypes.Contains("debug"))
                    {
                        SdtdConsole.Instance.Output("Skipped: {0} ({1}) at {2}", entity.ToString(), entity.entityId, entity.GetPosition());
                    }
                }
            }

            // Printed even when nothing matched, leaving an empty list after the transaction id.
            SdtdConsole.Instance.Output("MMFind: {0} {1}", transId, locations.ToString());
        }
    }
}
