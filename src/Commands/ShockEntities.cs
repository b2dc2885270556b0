/*
 * Sets the electrocuted state on chosen creatures and drops copies of an item just above each
 * chosen target, players included. getTargets turns the first argument into a list of living
 * entities. Execute then checks that the item exists and, for each target, spawns single-item
 * pickups scattered in a small square above it. Every argument has a default, so the command runs
 * with none at all.
 */
using MischiefMaker.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MischiefMaker.Commands
{
    public class ShockEntities : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Electrocute zombies or players and drop items on them.";
        }

        public override string GetHelp()
        {
            return "Electrocute zombies or players and drop items on them." +
                "\nUsage:" +
                "\n   mm-shock <EntityIDOrType> <ItemID> <ItemCount> <DropHeight> <DropAreaSize>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-shock", String.Empty };
        }
        
        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            // With no argument the target is "zombie", meaning every living enemy and animal.
            string entityIDOrType = _params.Count > 0 ? _params[0] : "zombie"; // entity or player ids to shock
            string itemId = _params.Count > 1 ? _params[1].Replace("+", " ") : "thrownTimedCharge";
            var itemCount = _params.Count > 2 ? MMUtils.ParseInt(_params[2], 3) : 3;
            var dropHeight = _params.Count > 3 ? MMUtils.ParseInt(_params[3], 5) : 5;
            var dropArea = _params.Count > 4 ? MMUtils.ParseInt(_params[4], 2) : 2;
            // This is integer division. An area of 2 gives 1, so offsets span -1 to just under 1.
            // An area of 3 also gives 1, spanning -1 to just under 2, off-centre.
            var dropAreaHalf = dropArea / 2;

            // get the target
            List<EntityAlive> entities = getTargets(entityIDOrType);

            // get the item
            ItemValue item = ItemClass.GetItem(itemId, true);
            // Targets are gathered first, but an unknown item stops the command before anything is
            // changed.
            if (item == null || item.type == ItemValue.None.type)
            {
                SdtdConsole.Instance.Output("MMLog: Shock entities failed. Item ({0}) not found.", itemId);
                return;
            }

            // shock the entity
            System.Random rnd = new System.Random();
            foreach (var entity in entities)
            {
                // shock the entity
                if (entity is EntityEnemy || entity is EntityAnimal)
                {
                    entity.Electrocuted = true;
                }

                for (int i = 0; i < itemCount; i ++)
                {
                    float x = (entity.position.x + (float)(rnd.NextDouble() * dropArea) - dropAreaHalf);
                    // The drop height is the target height plus the drop height plus up to 3
                    // extra.
                    float y = (entity.position.y + dropHeight + (float)(rnd.NextDouble() * 3));
                    float z = entity.position.z + (float)(rnd.NextDouble() * dropArea) - dropAreaHalf;
                    // Each drop is also shifted by the target's per-second velocity, so it lands
                    // nearer where a moving target is heading.
                    Vector3 pos = new Vector3(x, y, z) + entity.GetVelocityPerSecond();
                    // Each drop is a one-item stack in its own item entity, with the factory's
                    // next id and a lifetime of 60.
                    GameManager.Instance.World.SpawnEntityInWorld(EntityFactory.CreateEntity(new EntityCreationData
                    {
                        entityClass = EntityClass.FromString("item"),
                        id = EntityFactory.nextEntityID++,
                        itemStack = new ItemStack(item, 1),
                        pos = pos,
                        lifetime = 60
                    }));
                }
            }

            // The count is of targets, not of items dropped. It includes targets for which
            // itemCount was 0 or less.
            SdtdConsole.Instance.Output("MMShock: Shocked {0} entities.", entities.Count);
        }

        private List<EntityAlive> getTargets(string target)
        {
            var entities = new List<EntityAlive>();
            // After "name:", a comma-separated list is compared with each creature's name field.
            // Only living enemies and animals are checked.
            if (target.StartsWith("name:"))
            {
                var entityNames = target.Substring(5).Split(',');
                var entityNamesSet = new HashSet<string>();
                foreach (string entityName in entityNames)
                {
                    entityNamesSet.Add(entityName);
                }

                foreach (Entity entity in GameManager.Instance.World.Entities.list)
                {
                    if (entity is EntityEnemy || entity is EntityAnimal)
                    {
                        if (entity.IsAlive() && entityNamesSet.Contains(entity.name))
                        {
                            entities.Add((EntityAlive)entity);
                        }
                    }
                }
            }
            else
            {
                switch (target)
                {
                    // Despite the word, "zombie" selects every living enemy and animal.
                    case "zombie":
                        foreach (Entity entity in GameManager.Instance.World.Entities.list) {
                            if (entity is EntityEnemy || entity is EntityAnimal) {
                                if (entity.IsAlive()) {
                                    entities.Add((EntityAlive)entity);
                                }
                            }
                        }
                        break;
                    case "player":
                        foreach (EntityPlayer player in GameManager.Instance.World.Players.list) {
                            if (player.IsAlive()) {
                                entities.Add(player);
                            }
                        }
                        break;
                    // Anything else is read as comma-separated player ids or names. Each one that
                    // does not resolve is logged and skipped. Dead players are skipped without a
                    // message.
                    default:
                        string[] ids = target.Split(',');
                        foreach (string id in ids) {
                            var info = ConsoleHelper.ParseParamIdOrName(id);
                            if (info == null) {
                                SdtdConsole.Instance.Output("MMLog: Player ({0}) not recognized.", id);
                            } else {
                                GameManager.Instance.World.Players.dict.TryGetValue(info.entityId, out EntityPlayer entity);
                                if (entity == null) {
                                    SdtdConsole.Instance.Output("MMLog: Player ({0}) not recognized.", id);
                                } else if (entity.IsAlive()) {
                                    entities.Add(entity);
                                }
                            }
                        }
                        break;
                }
            }

            return entities;
        }
    }
}
