/*
 * Console command that removes every living rabbit entity from the world. It scans the world's
 * entity list for EntityAnimalRabbit instances and then removes each one by id. With a transaction
 * id it echoes that id; without one it logs how many rabbits were removed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MischiefMaker.Commands
{
    public class DespawnRabbits : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Despawn all rabbit entities in the world";
        }

        public override string GetHelp()
        {
            return "Despawn all rabbit entities in the world\n" +
                "Usage:\n" +
                "   mm-despawnrabbits <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-despawnrabbits", "" };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            string transactionId = _params.Count > 0 ? _params[0] : null;

            List<Entity> allEntities = GameManager.Instance.World.Entities.list;
            List<int> rabbits = new List<int>();
            // Ids are gathered first and removed in a second loop, so nothing is removed while the
            // entity list is still being enumerated.
            foreach (Entity entity in allEntities)
            {
                if (entity is EntityAnimalRabbit && entity.IsAlive())
                {
                    rabbits.Add(entity.entityId);
                }
            }

            foreach (int rid in rabbits)
            {
                GameManager.Instance.World.RemoveEntity(rid, EnumRemoveEntityReason.Unloaded);
            }

            if (transactionId != null)
            {
                SdtdConsole.Instance.Output(string.Format("MMDespawnRabbits: {0}", transactionId));
            }
            else
            {
                // The count is the number of ids removed in the second loop, which includes only
                // rabbits that were alive during the scan.
                SdtdConsole.Instance.Output(string.Format("MMLog: Despawned {0} rabbits", rabbits.Count));
            }
        }
    }
}
