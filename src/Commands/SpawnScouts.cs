/*
 * Spawns enemies from an entity group at a random point on a circle around a player, or around a
 * supplied position. It reports what SpawnZombieFromGroup returned, together with the caller's
 * transaction id. Two optional checks run first: the spawn can be refused when a given entity is
 * too far from the player, and a location argument can move and widen the circle.
 */
using MischiefMaker.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MischiefMaker.Commands
{
    class SpawnScouts : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Spawn a scout into the world.";
        }

        public override string GetHelp()
        {
            return "Spawn a scout into the world." +
               "\nUsage:" +
               "\n   mm-spawnscouts <PlayerID> <EntityCheck> <DistanceAway> <RestrictedLocation> <EntityGroup> <TransactionId> <SpawnerName>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-spawnscouts", String.Empty };
        }
        
        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count < 1)
            {
                SdtdConsole.Instance.Output("MMLog: Spawn scouts failed. Invalid number of arguments.");
                return;
            }

            string target = _params[0]; // player ids to spawn zeds near
            string entityCheck = (_params.Count > 1) ? _params[1] : "";
            int distanceAway = (_params.Count > 2) ? MMUtils.ParseInt(_params[2], 20) : 20;
            string locationToCheck = _params.Count > 3 ? _params[3] : null;
            string entityGroup = (_params.Count > 4) ? _params[4] : "ZombiesAll"; // default to an actual zombie group
            string transactionId = (_params.Count > 5) ? _params[5] : "0";
            string spawnerName = (_params.Count > 6) ? _params[6].Replace("+", " ") : null;

            ClientInfo spawnClient = ConsoleHelper.ParseParamIdOrName(target);
            if (spawnClient == null)
            {
                SdtdConsole.Instance.Output("MMLog: Spawn scouts failed. Player ({0}) not recognized.", _params[0]);
                return;
            }

            GameManager.Instance.World.Players.dict.TryGetValue(spawnClient.entityId, out EntityPlayer spawnPlayer);
            if (spawnPlayer == null)
            {
                SdtdConsole.Instance.Output("MMLog: Spawn scouts failed. Player ({0}) not found.", _params[0]);
                return;
            }

            Vector3 center = spawnPlayer.position;

            // The format is "entityId:maxDistance". The check passes with fewer than two parts, a
            // non-positive distance, or an id the entity table does not hold. Otherwise the spawn
            // is refused when the entity is farther than maxDistance from the player, with 100
            // used if it does not parse.
            if (entityCheck != null)
            {
                string[] checkValue = entityCheck.Split(':');
                if (checkValue.Length > 1)
                {
                    var entitiesDict = GameManager.Instance.World.Entities.dict;
                    var entityCheckId = MMUtils.ParseInt(checkValue[0], 0);
                    var entityCheckDistance = MMUtils.ParseInt(checkValue[1], 100);
                    if (entityCheckDistance > 0 && entitiesDict.ContainsKey(entityCheckId) && entitiesDict[entityCheckId] != null)
                    {
                        var distance = Vector3.Distance(entitiesDict[entityCheckId].GetPosition(), center);
                        if (distance > entityCheckDistance)
                        {
                            SdtdConsole.Instance.Output("MMLog: Spawn scouts entity failed. Entity ({0}) too far away ({1}m).", entityCheckId, distance);
                            return;
                        }
                    }
                }
            }

            // The format is "extraDistance,x,z". The extra is added to the radius, and the centre
            // moves to x and z while keeping the player's height. A radius of 20 with
            // "10,500,-300" gives a point 30 units from (500, y, -300).
            if (locationToCheck != null)
            {
                string[] locationCheck = locationToCheck.Split(',');
                if (locationCheck.Length > 2)
                {
                    distanceAway += MMUtils.ParseInt(locationCheck[0], 20);
                    center.x = MMUtils.ParseInt(locationCheck[1], (int)center.x);
                    center.z = MMUtils.ParseInt(locationCheck[2], (int)center.z);
                }
            }

            var random = new System.Random();
            // Every angle is equally likely, so the point can be anywhere on the circle at
            // distanceAway horizontally before it goes to GetSpawnPosition.
            double angle = random.NextDouble() * 2 * Math.PI;
            float x = (float)(Math.Cos(angle) * distanceAway);
            float z = (float)(Math.Sin(angle) * distanceAway);
            Vector3 spawnPos = MMUtils.GetSpawnPosition(center, x, z, true);

            // The player's own position is passed along even when the centre was moved.
            // spawnerName has already had '+' turned into spaces.
            string entityIds = MMUtils.SpawnZombieFromGroup(entityGroup, spawnPos, spawnPlayer.position, spawnerName);
            SdtdConsole.Instance.Output("MMSpawn: {0} {1}", entityIds, transactionId);
        }
    }
}
