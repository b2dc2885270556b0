/*
 * Moves enemy entities that are farther than a given distance from their player to a random spot
 * near that player. Each pulled enemy is turned to face the player and made to attack them.
 * Execute splits the first parameter into player groups and resolves each player, then sorts every
 * listed entity id into one of three outcomes: pulled, left alone, or reported for removal. Output
 * goes to two console lines tagged with the transaction id: MMAutoPull for pulled ids and
 * MMRemoveAutoPull for ids to drop. GetPullLocation works out each destination from the heading
 * and speed of the player or their vehicle, plus random forward and sideways offsets.
 */
using MischiefMaker.Common;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace MischiefMaker.Commands
{
    public class AutoPullZombies : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Pull zombies that are far away from the player.";
        }

        public override string GetHelp()
        {
            return "Pull zombies that are far away from the player.\n" +
                   "Usage:\n" +
                   "  mm-autopull <PlayerEntityList> <Distance> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-autopull", string.Empty };
        }

        /// <summary>
        /// A quarter turn in radians. GetPullLocation adds it to the heading to get the sideways
        /// direction at right angles to travel.
        /// </summary>
        private static readonly double HALF_RAD = Math.PI / 2.0;

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            // Only the player list is required. Distance falls back to 100 and the transaction id
            // to "0" when they are omitted.
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Autopull action failed. Invalid number of arguments.");
                return;
            }

            StringBuilder autoPulled = new StringBuilder();
            StringBuilder removeAutoPull = new StringBuilder();

            // Input format: player:id,id;player:id,... A group without a colon has no ids.
            string[] playerEntityStrings = _params[0].Split(';');
            // Compared against Vector3.Distance between enemy and player, so it is in world units.
            int distance = _params.Count > 1 ? _params[1].ParseInt(100) : 100;
            string transId = _params.Count > 2 ? _params[2] : "0";

            foreach (string playerEntityString in playerEntityStrings)
            {
                string[] playerAndEntities = playerEntityString.Split(':');

                string playerId = playerAndEntities[0];
                // A group without a colon still yields one empty id string, which goes through
                // ParseInt and the lookup like any other id.
                string[] entityIdStrings = (playerAndEntities.Length > 1 ? playerAndEntities[1] : "").Split(',');

                // An unresolved player skips only this group, and its ids are added to neither
                // output list.
                ClientInfo clientInfo = ConsoleHelper.ParseParamIdOrName(playerId);
                if (clientInfo == null)
                {
                    SdtdConsole.Instance.Output("MMLog: Autopull action failed. Player ({0}) not recognized.", playerId);
                    continue;
                }

                GameManager.Instance.World.Players.dict.TryGetValue(clientInfo.entityId, out EntityPlayer playerEntity);
                if (playerEntity == null)
                {
                    SdtdConsole.Instance.Output("MMLog: Autopull action failed. Player ({0}) not found.", playerId);
                    continue;
                }

                StringBuilder pulledIdString = new StringBuilder();

                // One generator per player group, shared by every pull in that group so successive
                // draws differ.
                System.Random random = new System.Random();
                foreach (string entityIdString in entityIdStrings)
                {
                    int entityId = entityIdString.ParseInt();
                    if (GameManager.Instance.World.Entities.dict.ContainsKey(entityId))
                    {
                        Entity entity = GameManager.Instance.World.Entities.dict[entityId];
                        // Grows with the square root of the total entity count: 100 entities give
                        // a spread of 20 units, 400 give 40.
                        double spawnRange = Math.Sqrt(GameManager.Instance.World.Entities.list.Count) * 2;
                        if (entity is EntityEnemy)
                        {
                            EntityEnemy enemy = (EntityEnemy)entity;
                            // Enemies already within range are left untouched and appear in
                            // neither output, so the caller keeps tracking them.
                            if (Vector3.Distance(entity.position, playerEntity.position) > distance)
                            {
                                enemy.SetPosition(GetPullLocation(playerEntity, spawnRange, random));
                                enemy.SetRotation(playerEntity.position.GetDirectionFacingPlayer(enemy.position));
                                // 3600 is passed as the duration argument for holding the player
                                // as the attack target.
                                enemy.SetAttackTarget(playerEntity, 3600);

                                if (pulledIdString.Length > 0)
                                    pulledIdString.Append(",");

                                pulledIdString.Append(entityId);
                            }
                        }
                        else
                        {
                            // Ids that exist but are not enemies go to the removal list, which is
                            // flat and not grouped by player.
                            if (removeAutoPull.Length > 0) removeAutoPull.Append(",");
                            removeAutoPull.Append(entityId);
                        }
                    }
                    else
                    {
                        // Ids no longer present in the world are also reported for removal.
                        if (removeAutoPull.Length > 0) removeAutoPull.Append(",");
                        removeAutoPull.Append(entityId);
                    }
                }

                // Players with no pulled enemies are left out of the MMAutoPull line, which keeps
                // the player:id,id;player:id format of the input.
                if (pulledIdString.Length > 0)
                {
                    if (autoPulled.Length > 0) autoPulled.Append(";");
                    autoPulled.Append(playerId).Append(":").Append(pulledIdString.ToString());
                }
            }

            // Each summary is printed only when non-empty, so a call can print neither line.
            if (autoPulled.Length > 0)
            {
                SdtdConsole.Instance.Output("MMAutoPull: {0} {1}", transId, autoPulled.ToString());
            }

            if (removeAutoPull.Length > 0)
            {
                SdtdConsole.Instance.Output("MMRemoveAutoPull: {0} {1}", transId, removeAutoPull.ToString());
            }
        }

        /// <summary>
        /// GetConvertRotation and GetDirectionAndOffset turn the rotation's y value and the
        /// velocity into a heading and a base distance. A random extra distance in [0, spawnRange)
        /// is added along the heading, and a shift in [-spawnRange/2, spawnRange/2) is added
        /// sideways. Example: spawnRange 20, base distance 10, draws 0.5 and 0.25 give 20 units
        /// forward and -5 sideways.
        /// </summary>
        private Vector3 GetPullLocation(EntityPlayer player, double spawnRange, System.Random random)
        {
            Vector3 playerPosition = player.position;
            Vector3 playerRotation = player.rotation;

            Vector3 velocity = player.GetVelocityPerSecond();

            bool inVehicle = false;
            // When the player rides a vehicle, the vehicle's velocity and rotation replace the
            // player's, and inVehicle is passed on so the offset can account for it.
            EntityVehicle ridingVehicle = player.AttachedToEntity as EntityVehicle;
            if (ridingVehicle != null)
            {
                velocity = ridingVehicle.GetVelocityPerSecond();
                playerRotation = ridingVehicle.rotation;
                inVehicle = true;
            }

            Tuple<double, double> directionAndOffset = playerRotation.y.ConvertRotation().GetDirectionAndOffset(velocity, inVehicle);
            double directionRadian = directionAndOffset.Item1;
            double distanceFromPlayer = directionAndOffset.Item2;

            double distance = random.NextDouble() * spawnRange;
            float xOffset = (float)(Math.Cos(directionRadian) * (distanceFromPlayer + distance));
            float zOffset = (float)(Math.Sin(directionRadian) * (distanceFromPlayer + distance));

            // spawnRange is a square root times two, so it is never negative. Zero happens only
            // with no entities, and then both random terms are zero.
            if (spawnRange > 0)
            {
                double sideDistance = random.NextDouble() * spawnRange - spawnRange / 2;
                xOffset += (float)(Math.Cos(directionRadian + HALF_RAD) * sideDistance);
                zOffset += (float)(Math.Sin(directionRadian + HALF_RAD) * sideDistance);
            }

            // GetSpawnPosition turns the x/z offsets from the player's position into the world
            // position that is returned.
            return playerPosition.GetSpawnPosition(xOffset, zOffset, true);
        }
    }
}
