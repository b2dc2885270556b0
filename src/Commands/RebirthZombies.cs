/*
 * Removes awake, live enemies that are not excluded by name or entity id, and reports them as
 * name:id pairs on an MMRebirth line. The caller can use this list to spawn them again. Sleeping
 * enemies are left alone. Matching ids are collected first and removed only after the scan
 * finishes.
 */
using MischiefMaker.Common;
using System.Collections.Generic;
using System.Text;

namespace MischiefMaker.Commands
{
    public class RebirthZombies : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Clear all zombies and send back the entity codes for respawning.";
        }

        public override string GetHelp()
        {
            return "Clear all zombies and send back the entity codes for respawning.\n" +
                   "Usage:\n" +
                   " mm-rebirth <ExcludeEntityCodes> <ExcludedEntityIds> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-rebirth", string.Empty };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Rebirth zombies failed. Invalid number of arguments.");
                return;
            }

            HashSet<string> excludedEntityCodes = new HashSet<string>();
            if (_params.Count > 0)
            {
                // Codes use + for spaces, the same escaping applied to names in the output.
                foreach (string excludedCode in _params[0].Split(','))
                {
                    // Plus signs stand for spaces, as in the output.
                    excludedEntityCodes.Add(excludedCode.Replace("+", " "));
                }
            }

            HashSet<int> excludedIdSet = new HashSet<int>();
            if (_params.Count > 1)
            {
                // Ids are parsed one by one and compared against each enemy's entityId.
                foreach (string eid in _params[1].Split(','))
                {
                    excludedIdSet.Add(eid.ParseInt());
                }
            }

            string transId = _params.Count > 2 ? _params[2] : "0";
            StringBuilder newEntityIds = new StringBuilder();

            List<Entity> entities = GameManager.Instance.World.Entities.list;
            List<int> enemiesToDel = new List<int>();
            foreach (Entity entity in entities)
            {
                if (entity is EntityEnemy && entity.IsAlive())
                {
                    EntityAlive alive = (EntityAlive)entity;

                    // Sleeping enemies are skipped before the exclusion checks, so they are never
                    // removed or reported.
                    if (alive.IsSleeping)
                    {
                        continue;
                    }

                    if (!excludedEntityCodes.Contains(alive.EntityName) &&
                        !excludedIdSet.Contains(alive.entityId))
                    {
                        // Only the id is kept here; removal is deferred until the scan ends,
                        // keeping the loop over Entities.list free of world changes.
                        enemiesToDel.Add(alive.entityId);
                        if (newEntityIds.Length > 0) newEntityIds.Append(",");
                        var escapedEntityName = alive.EntityName.Replace(" ", "+");
                        newEntityIds.Append(escapedEntityName).Append(":").Append(entity.entityId);
                    }
                }
            }

            foreach (int entityId in enemiesToDel)
            {
                // Unloaded is given as the removal reason.
                GameManager.Instance.World.RemoveEntity(entityId, EnumRemoveEntityReason.Unloaded);
            }

            SdtdConsole.Instance.Output("MMRebirth: {0} {1}", transId, newEntityIds.ToString());
        }
    }
}
