/*
 * Moves awake, living enemies toward a player and, if too few were moved, spawns more beside them.
 * It then reports every affected entity id with the caller's transaction id. Each moved or spawned
 * enemy is placed at least SAFE_DISTANCE away horizontally. The id list goes both to the console
 * and to the game log, tagged MMPull and MMNotifyPull.
 */
using MischiefMaker.Common;
using System;
using System.Text;
using UnityEngine;

namespace MischiefMaker.Commands
{
    class PullZombies : ConsoleCmdAbstract
    {
        /// <summary>
        /// Distance in world units. It is used to skip enemies that are already close, as the
        /// smallest horizontal offset, and as the spawn radius.
        /// </summary>
        static int SAFE_DISTANCE = 5;

        protected override string getDescription()
        {
            return "Pull zombies closer to the player";
        }

        public override string GetHelp()
        {
            return "Pull zombies closer to the player" +
               "\nUsage:" +
               "\n   mm-pull";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-pull", String.Empty };
        }

        public override void Execute(System.Collections.Generic.List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Pull zombies failed. Invalid number of arguments.");
                return;
            }

            string playerToPull = _params[0]; // pull zombies towards this player
            int pullDistance = (_params.Count > 1) ? Math.Max(0, MMUtils.ParseInt(_params[1], 0)) : 0; // only pull zombies within this distance (0 for any)
            int targetCount = (_params.Count > 2) ? Math.Max(0, MMUtils.ParseInt(_params[2], 0)) : 0; // spawn zombies until this many are near the player
            // Not used in the logic. It is only echoed back so the caller can match the reply to
            // its request.
            string transactionId = (_params.Count > 3) ? _params[3] : "0";
            string entityGroup = (_params.Count > 4) ? _params[4] : "ZombiesAll";

            ClientInfo pullClient = ConsoleHelper.ParseParamIdOrName(playerToPull);
            if (pullClient == null)
            {
                SdtdConsole.Instance.Output("MMLog: Pull zombies failed. Player ({0}) not recognized.", _params[0]);
                return;
            }

            GameManager.Instance.World.Players.dict.TryGetValue(pullClient.entityId, out EntityPlayer pullPlayer);
            if (pullPlayer == null)
            {
                SdtdConsole.Instance.Output("MMLog: Pull zombies failed. Player ({0}) not found.", _params[0]);
                return;
            }

            StringBuilder zombieIds = new StringBuilder();

            int pulledZeds = 0;
            foreach (Entity entity in GameManager.Instance.World.Entities.list)
            {
                var curZombie = entity as EntityEnemy;
                if (curZombie != null && entity.IsAlive())
                {
                    if (!curZombie.IsSleeping)
                    {
                        double distance = Vector3.Distance(curZombie.position, pullPlayer.position);
                        // The distance is full 3D, so a difference in height counts against both
                        // SAFE_DISTANCE and pullDistance.
                        if (distance >= SAFE_DISTANCE && (pullDistance <= 0 || distance <= pullDistance))
                        {
                            var dist = curZombie.position - pullPlayer.position;
                            // The new offset is a tenth of the old one, capped at 10 either way
                            // per axis.
                            float dx = Math.Max(-10, Math.Min(10, dist.x * .1f));
                            float dz = Math.Max(-10, Math.Min(10, dist.z * .1f));
                            double dl = Math.Sqrt(dx * dx + dz * dz);
                            // Pushes short offsets out to SAFE_DISTANCE. An offset of (30, 10)
                            // becomes (3, 1), length about 3.16, scale about 1.58, giving about
                            // (4.74, 1.58). An offset of (60, 20) becomes (6, 2), length about
                            // 6.32, and is left alone.
                            if (dl < SAFE_DISTANCE)
                            {
                                float scale = (float)(SAFE_DISTANCE / dl);
                                dx = dx * scale;
                                dz = dz * scale;
                            }

                            var pos = MMUtils.GetSpawnPosition(pullPlayer.position, dx, dz, true);
                            curZombie.SetPosition(pos, true);
                            curZombie.SetRotation(MMUtils.GetDirectionFacingPlayer(pullPlayer.position, pos));
                            // The enemy is turned on the player after the move, with 3600 as the
                            // second argument.
                            curZombie.SetAttackTarget(pullPlayer, 3600);
                            ++pulledZeds;

                            if (zombieIds.Length > 0)
                            {
                                zombieIds.Append(",");
                            }

                            zombieIds.Append(curZombie.entityId);
                        }
                    }
                }
            }

            var random = new System.Random();
            // Spawns targetCount minus the number pulled, or none if enough were pulled. With 2
            // pulled and a target of 5, three are spawned, each at a random angle on a circle of
            // radius SAFE_DISTANCE around the player.
            for (int i = pulledZeds; i < targetCount; i++)
            {
                double angle = random.NextDouble() * 2 * Math.PI;
                float x = (float)(Math.Cos(angle) * SAFE_DISTANCE);
                float z = (float)(Math.Sin(angle) * SAFE_DISTANCE);
                Vector3 spawnPos = MMUtils.GetSpawnPosition(pullPlayer.position, x, z, true);

                var zombieId = MMUtils.SpawnZombieFromGroup(entityGroup, spawnPos, pullPlayer.position, null);
                if (zombieIds.Length > 0)
                {
                    zombieIds.Append(",");
                }
                // Whatever SpawnZombieFromGroup returns is appended as it is, after the ids of the
                // pulled enemies.
                zombieIds.Append(zombieId);
            }
            
            SdtdConsole.Instance.Output("MMPull: {0} {1}", zombieIds.ToString(), transactionId);

            Log.Out("MMNotifyPull: {0} {1}", zombieIds.ToString(), transactionId);
        }
    }
}
