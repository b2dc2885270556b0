/*
 * Console command mm-tp moves a player either to explicit block coordinates or to a named target:
 * their bedroll or spawn, the nearest living enemy, the nearest other player, or a given player.
 * Execute checks the argument count, resolves the client and its live entity, and clears any
 * attachment to another entity. It then works out a destination and sends a teleport package with
 * a yaw that is random unless one is supplied. When no enemy or no other player is found, it picks
 * a point 100 units away on the terrain, calls SpawnZombieFromGroup there, and uses that point as
 * the destination.
 */
using System;
using System.Collections.Generic;

namespace MischiefMaker.Commands
{
    class TeleportPlayer : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Teleport a player to a specified location.";
        }

        public override string GetHelp()
        {
            return "Teleport a player to a specified location.\n" +
                "Usage:\n" + 
                "   mm-tp <PlayerID> <PosX> <PosY> <PosZ> <Rotation>\n" +
                "   mm-tp <PlayerID> bedroll|enemy|player|<PlayerID>"
                ;
        }

        protected override string[] getCommands()
        {
            return new string[] {
                "mm-tp",
                string.Empty
            };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            // A player and a target are needed: one word, or at least three coordinates.
            if (_params.Count < 2 || _params.Count == 3)
            {
                SdtdConsole.Instance.Output("MMLog: Teleport player failed. Invalid number of arguments.");
                return;
            }
            // The first argument may be an id or a name.
            ClientInfo player = ConsoleHelper.ParseParamIdOrName(_params[0], true, false);
            if (player == null)
            {
                SdtdConsole.Instance.Output(
                    "MMLog: Teleport player failed. Player ({0}) not recognized.", _params[0]
                );
                return;
            }
            // A client whose entity has not spawned counts as not alive.
            GameManager.Instance.World.Players.dict.TryGetValue(player.entityId, out EntityPlayer playerEntity);
            if (playerEntity == null || playerEntity.IsDead())
            {
                SdtdConsole.Instance.Output("MMLog: Teleport player failed. Player ({0}) is not alive.", _params[0]);
                return;
            }
            // The attachment is cleared before the teleport package is built, so the player is not
            // still attached to another entity when moved.
            if (playerEntity != null && playerEntity.AttachedToEntity != null)
            {
                playerEntity.SendDetach();
                playerEntity.AttachedToEntity = null;
            }
            UnityEngine.Vector3 destination = new UnityEngine.Vector3();
            int rotationY;
            // Two arguments mean a keyword or a player target; four or more mean coordinates.
            if (_params.Count == 2)
            {
                if (_params[1].Equals("bedroll"))
                {
                    // With no spawn points, the last spawn position is used, snapped to its block
                    // and raised with a height offset of 1.
                    if (playerEntity.SpawnPoints.Count == 0)
                    {
                        destination = Common.MMUtils.GetHeightOffsetPosition(playerEntity.lastSpawnPosition.ToBlockPos().ToVector3(), 1f);
                    }
                    else
                    {
                        destination = playerEntity.SpawnPoints.GetPos().ToVector3();
                    }
                }
                else if (_params[1].Equals("enemy"))
                {
                    // -1 marks that no candidate has been found yet, so the first living enemy
                    // always takes the first comparison.
                    float distance = -1f;
                    EntityEnemy closestEnemy = null;
                    foreach (Entity entity in GameManager.Instance.World.Entities.list)
                    {
                        EntityEnemy enemy = entity as EntityEnemy;
                        if (enemy != null)
                        {
                            if (enemy.IsAlive())
                            {
                                float currentDistance = UnityEngine.Vector3.Distance(playerEntity.position, entity.position);
                                if (distance == -1f || currentDistance < distance)
                                {
                                    distance = currentDistance;
                                    closestEnemy = enemy;
                                }
                            }
                        }
                    }
                    if (closestEnemy == null)
                    {
                        // A random angle gives a point on a circle of radius 100 around the
                        // player. Its y is the terrain height there plus 1.1, so the player lands
                        // above the ground.
                        int degrees = new Random().Next(360);
                        float positionX = playerEntity.position.x + (float)Math.Cos(degrees) * 100;
                        float positionZ = playerEntity.position.z + (float)Math.Sin(degrees) * 100;
                        float positionY = GameManager.Instance.World.GetTerrainHeight(
                            Utils.Fastfloor(positionX),
                            Utils.Fastfloor(positionZ)
                            ) + 1.1f;
                        destination = new UnityEngine.Vector3(positionX, positionY, positionZ);
                        Common.MMUtils.SpawnZombieFromGroup("ZombiesAll", destination, playerEntity.position, null);
                    }
                    else
                    {
                        destination = closestEnemy.position;
                        // Besides serving as the destination, the nearest enemy is given the
                        // teleported player as its attack target.
                        closestEnemy.SetAttackTarget(playerEntity, 60 * 60);
                    }
                }
                else if (_params[1].Equals("player"))
                {
                    float distance = -1f;
                    EntityPlayer closestPlayer = null;
                    foreach (EntityPlayer entity in GameManager.Instance.World.Players.list)
                    {
                        // The player being moved is skipped so that they are never matched as
                        // their own nearest player.
                        if (entity.entityId != playerEntity.entityId)
                        {
                            float currentDistance = UnityEngine.Vector3.Distance(playerEntity.position, entity.position);
                            if (distance == -1f || currentDistance < distance)
                            {
                                distance = currentDistance;
                                closestPlayer = entity;
                            }
                        }
                    }
                    if (closestPlayer == null)
                    {
                        int degrees = new Random().Next(360);
                        float positionX = playerEntity.position.x + (float)Math.Cos(degrees) * 100;
                        float positionZ = playerEntity.position.z + (float)Math.Sin(degrees) * 100;
                        float positionY = GameManager.Instance.World.GetTerrainHeight(
                            Utils.Fastfloor(positionX),
                            Utils.Fastfloor(positionZ)
                            ) + 1.1f;
                        destination = new UnityEngine.Vector3(positionX, positionY, positionZ);
                        Common.MMUtils.SpawnZombieFromGroup("ZombiesAll", destination, playerEntity.position, null);
                    }
                    else
                    {
                        destination = closestPlayer.position;
                    }
                }
                else
                {
                    ClientInfo otherPlayer = ConsoleHelper.ParseParamIdOrName(_params[1], true, false);
                    // A target without a spawned entity fails TryGetValue, and it is reported the
                    // same way as an unknown name.
                    if (otherPlayer == null || !GameManager.Instance.World.Players.dict.TryGetValue(otherPlayer.entityId, out EntityPlayer otherEntity))
                    {
                        SdtdConsole.Instance.Output("MMLog: Teleport player failed. Player ({0}) not recognized.", _params[1]);
                        return;
                    }
                    // The offset avoids landing inside the target, e.g. a target at (10, 20, 30)
                    // gives (10, 21, 31).
                    destination = otherEntity.GetPosition();
                    destination.y = destination.y + 1;
                    destination.z = destination.z + 1;
                }
            }
            else if (_params.Count > 3)
            {
                // Coordinates are whole blocks, and 0.5 centres x and z inside the block, e.g. "10
                // 64 -3" gives (10.5, 64, -2.5).
                destination.x = Common.MMUtils.ParseInt(_params[1], 0) + 0.5f;
                destination.y = Common.MMUtils.ParseInt(_params[2], -1);
                destination.z = Common.MMUtils.ParseInt(_params[3], 0) + 0.5f;
            }

            Random random = new Random();
            // A random yaw from 0 to 359 is the default; a fifth argument, only possible with
            // coordinates, replaces it.
            rotationY = random.Next(360);

            if (_params.Count > 4)
            {
                rotationY = Common.MMUtils.ParseInt(_params[4], rotationY);
            }

            UnityEngine.Vector3 rotation = new UnityEngine.Vector3(0, rotationY, 0);
            NetPackageTeleportPlayer netPackage = NetPackageManager.GetPackage<NetPackageTeleportPlayer>()
                .Setup(destination, rotation, false);
            player.SendPackage(netPackage);
        }
    }
}
