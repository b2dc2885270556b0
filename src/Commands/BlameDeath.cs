/*
 * Reports, for one player, where they stand and what around them could be blamed for a death, as
 * one space-separated console line. Execute resolves the player, then builds three separate
 * sections in turn: nearby enemies sorted by distance, the state of caller-supplied entity ids,
 * and which caller-supplied block coordinates are now air. Each section falls back to the text "0"
 * when empty, so the line always has the same number of fields. All distances come from
 * GetDistance in tenths of a unit.
 */
using MischiefMaker.Common;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace MischiefMaker.Commands
{
    public class BlameDeath : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Return the player's location and a list of entity ids, sorted by closest to specified player.";
        }

        public override string GetHelp()
        {
            return "Return the player's location and a list of entity ids, sorted by closest to specified player." +
                "\nUsage:" +
                "\n   mm-death <PlayerID> <LimitDistance> <AdditionalEntityIds> <ExplosiveBlocks>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-death", String.Empty };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Blame death failed. Invalid number of arguments.");
                return;
            }

            string playerIdToTest = _params[0];
            // The limit is in world units and is 30 if the text does not parse. When the argument
            // is absent it is 0, and since no distance is below 0 the nearby list then comes out
            // as "0".
            int limitDistance = _params.Count > 1 ? MMUtils.ParseInt(_params[1], 30) : 0;
            string additionalEntityIds = _params.Count > 2 ? _params[2] : null;
            string extraPosition = _params.Count > 3 ? _params[3] : null;

            // The player goes from id or name to the connected client, then from its entity id to
            // the live player. Either step can fail, and each failure has its own message.
            ClientInfo testClient = ConsoleHelper.ParseParamIdOrName(playerIdToTest);
            if (testClient == null)
            {
                SdtdConsole.Instance.Output("MMLog: Blame death failed. Player ({0}) not recognized.", playerIdToTest);
                return;
            }

            GameManager.Instance.World.Players.dict.TryGetValue(testClient.entityId, out EntityPlayer testPlayer);
            if (testPlayer == null)
            {
                SdtdConsole.Instance.Output("MMLog: Blame death failed. Player ({0}) not found.", playerIdToTest);
                return;
            }

            // Scaled by 10 to match GetDistance. A limit of 30 becomes 300, and an enemy 29.96
            // units away (rounded to 300) is left out by the strict less-than.
            int limitDistanceValue = limitDistance * 10;
            List<Entity> entities = GameManager.Instance.World.Entities.list;

            // entities in near location, alive status
            List<string> entityDistances = new List<string>();
            // Only EntityEnemy instances count, dead ones included. Each becomes "id:distance:a"
            // or "id:distance:d".
            foreach (Entity entity in entities)
            {
                if (entity is EntityEnemy)
                {
                    var entityDistanceValue = GetDistance(entity.position, testPlayer.position);
                    if (entityDistanceValue < limitDistanceValue)
                    {
                        string entityDistance = entity.entityId + ":" + entityDistanceValue + ":" + (entity.IsAlive() ? "a" : "d");
                        entityDistances.Add(entityDistance);
                    }
                }
            }

            // Sorts ascending by the middle field, the integer distance. Entity ids are integers,
            // so splitting on ':' puts the distance at index 1.
            entityDistances.Sort((e1, e2) => int.Parse(e1.Split(':')[1]).CompareTo(int.Parse(e2.Split(':')[1])));

            StringBuilder entityDistanceBuilder = new StringBuilder();

            foreach (string entityDistance in entityDistances)
            {
                if (entityDistanceBuilder.Length > 0)
                {
                    entityDistanceBuilder.Append(",");
                }

                entityDistanceBuilder.Append(entityDistance);
            }

            if (entityDistanceBuilder.Length == 0)
            {
                entityDistanceBuilder.Append("0");
            }

            // additional entities, distance, alive status
            StringBuilder additionalEntityBuilder = new StringBuilder();

            // A missing argument or a literal "0" means no extra ids. Each id is echoed as given,
            // then followed by "distance:a" or "distance:d", or by "0:v" when the entity table has
            // no live entry for it. Ids that do not parse are looked up as 0.
            if (additionalEntityIds != null && !additionalEntityIds.Equals("0"))
            {
                Dictionary<int, Entity> entitiesDict = GameManager.Instance.World.Entities.dict;
                string[] splits = additionalEntityIds.Split(',');
                foreach (string id in splits)
                {
                    if (additionalEntityBuilder.Length > 0)
                    {
                        additionalEntityBuilder.Append(",");
                    }

                    additionalEntityBuilder.Append(id).Append(":");
                    int i = MMUtils.ParseInt(id, 0);
                    if (entitiesDict.ContainsKey(i) && (entitiesDict[i] != null))
                    {
                        Entity entity = entitiesDict[i];
                        additionalEntityBuilder.Append(GetDistance(entity.position, testPlayer.position));
                        additionalEntityBuilder.Append(entity.IsAlive() ? ":a" : ":d");
                    }
                    else
                    {
                        additionalEntityBuilder.Append("0:v");
                    }
                }
            }

            if (additionalEntityBuilder.Length == 0)
            {
                additionalEntityBuilder.Append("0");
            }

            // explosive block positions
            StringBuilder blockExplodeBuilder = new StringBuilder();

            // Coordinates come as "x,y,z" groups separated by ';'. Only positions whose block is
            // now air are echoed back, so the result lists which of the supplied blocks are gone.
            if (extraPosition != null && !extraPosition.Equals("0"))
            {
                World world = GameManager.Instance.World;
                String[] explodeBlocks = extraPosition.Split(';');
                foreach (String coordinate in explodeBlocks)
                {
                    String[] splits = coordinate.Split(',');
                    var block = world.GetBlock(MMUtils.ParseInt(splits[0], 0), MMUtils.ParseInt(splits[1], 0), MMUtils.ParseInt(splits[2], 0));
                    if (block.type == BlockValue.Air.type)
                    {
                        if (blockExplodeBuilder.Length > 0)
                        {
                            blockExplodeBuilder.Append(";");
                        }

                        blockExplodeBuilder.Append(coordinate);
                    }
                }
            }

            if (blockExplodeBuilder.Length == 0)
            {
                blockExplodeBuilder.Append("0");
            }

            // The final shape is "MMDeath: <player>:<position> <nearby> <additional> <blocks>",
            // with the player text echoed exactly as it was passed in.
            string playerPos = MMUtils.FormatPosition(testPlayer.position);
            SdtdConsole.Instance.Output("MMDeath: {0}:{1} {2} {3} {4}", playerIdToTest, playerPos, entityDistanceBuilder.ToString(), additionalEntityBuilder.ToString(), blockExplodeBuilder.ToString());
        }

        private int GetDistance(Vector3 position1, Vector3 position2)
        {
            return (int)Math.Round(Vector3.Distance(position1, position2) * 10);
        }
    }
}
