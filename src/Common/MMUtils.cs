/*
 * Static helpers used by the commands: parsing with defaults, choosing spawn positions around a
 * player, spawning a zombie from an entity group facing a target, angle conversion, and vehicle
 * handling that detaches riders and drops stored items as a loot bag. GetSpawnPosition forwards to
 * GetDirectSpawnPosition. That method tries a vertical scan, then cells nearer the player, then a
 * climb from terrain height, checking each cell with CanMobsSpawnAtPos. The class holds only two
 * readonly constants and no other state.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;

using UnityEngine;

namespace MischiefMaker.Common
{
    public static class MMUtils
    {
        private static readonly double DEG_TO_RAD = Math.PI / 180f;
        private static readonly float STANDING_STILL_THRESHOLD = 0.25f;

        /// <summary>
        /// Returns "EntityName:entityId" for the spawned entity. The entity faces
        /// investigatePosition and is sent to investigate there. The cast to EntityAlive throws
        /// InvalidCastException if the chosen class creates some other kind of entity.
        /// </summary>
        public static string SpawnZombieFromGroup(string entityGroup, Vector3 spawnPosition, Vector3 investigatePosition, string spawnerName)
        {
            int seed = 0;
            // A class id of zero means the group gave no usable entity, so the code falls back to
            // the "ZombiesAll" group. Class ids are name hashes and may be negative.
            int entityClass = EntityGroups.GetRandomFromGroup(entityGroup, ref seed);
            if (entityClass == 0)
            {
                entityClass = EntityGroups.GetRandomFromGroup("ZombiesAll", ref seed);
            }

            Vector3 spawnRotation = GetDirectionFacingPlayer(investigatePosition, spawnPosition);

            EntityAlive entityAlive = (EntityAlive)EntityFactory.CreateEntity(entityClass, spawnPosition, spawnRotation);
            entityAlive.SetSpawnerSource(EnumSpawnerSource.Dynamic);
            entityAlive.SetInvestigatePosition(investigatePosition, 3600, true);
            // When a spawner name is given, it is recorded on the entity along with a spawnById of
            // 1. With null, both fields are left unset.
            if (spawnerName != null)
            {
                entityAlive.spawnByName = spawnerName;
                entityAlive.spawnById = 1;
            }

            GameManager.Instance.World.SpawnEntityInWorld(entityAlive);
            return entityAlive.EntityName + ":" + entityAlive.entityId;
        }

        // returns direction, offset
        public static Tuple<double, double> GetDirectionAndOffset(this double playerDirection, Vector3 playerVelocity, bool inVehicle)
        {
            // The magnitude includes vertical velocity, so falling or jumping counts as movement
            // for the threshold check below.
            double magnitude = playerVelocity.magnitude;
            if (inVehicle)
            {
                // In a vehicle the result is twice the horizontal velocity. For example, velocity
                // (3,0,4) gives offsets (6,8), a distance of 10 and an angle of atan2(8,6).
                double xOffset = playerVelocity.x * 2;
                double yOffset = playerVelocity.z * 2;
                double direction = Math.Atan2(yOffset, xOffset);
                double offset = Hypotenuse(xOffset, yOffset);
                return new Tuple<double, double>(direction, offset);
            }
            else
            {
                // Below 0.25 the facing is kept and the distance is fixed at 4.
                if (magnitude < STANDING_STILL_THRESHOLD)
                {
                    return new Tuple<double, double>(playerDirection, 4);
                }
                else
                {
                    // When moving, a forward vector of length at least 3 is added to the velocity.
                    // For example, facing 0 with velocity (1,0,0) gives magnitude 1, which is
                    // raised to 3, so the offset is (4,0): direction 0 and distance 4.
                    double bumpedMagnitude = Math.Max(3, magnitude);
                    double xOffset = Math.Cos(playerDirection) * bumpedMagnitude + playerVelocity.x;
                    double yOffset = Math.Sin(playerDirection) * bumpedMagnitude + playerVelocity.z;
                    double direction = Math.Atan2(yOffset, xOffset);
                    double offset = Hypotenuse(xOffset, yOffset);
                    return new Tuple<double, double>(direction, offset);
                }
            }
        }

        public static Vector3 GetSpawnPosition(this Vector3 playerPosition, float xOffset, float zOffset, bool allowNearSpawn = true)
        {
            return GetDirectSpawnPosition(GameManager.Instance.World, playerPosition, xOffset, zOffset, allowNearSpawn);
        }

        // try to spawn entities at or near the player position, posisitons that are below terrain will be rejected
        public static Vector3 GetDirectSpawnPosition(World world, Vector3 playerPosition, float xOffset, float zOffset, bool allowNearSpawn = true)
        {
            float xPosition = playerPosition.x + xOffset;
            float zPosition = playerPosition.z + zOffset;
            float yPosition = playerPosition.y;

            // Whole-block x and z are rounded to the nearest block, not floored.
            int xFloorPosition = (int)Math.Round(xPosition);
            int zFloorPosition = (int)Math.Round(zPosition);

            // first scan for an available y position
            for (int yOffset = 3; yOffset > -10; yOffset--)
            {
                // The first scan checks 13 heights, from 3 above the player's y down to 9 below,
                // and takes the highest valid one.
                Vector3i localBlockPosition = new Vector3i(xFloorPosition, yPosition + yOffset, zFloorPosition);
                if (CanMobsSpawnAtPos(world, localBlockPosition.x, localBlockPosition.y, localBlockPosition.z))
                {
                    // Every successful branch returns the centre of the cell, which is the block
                    // coordinates plus 0.5 on each axis.
                    return new Vector3(localBlockPosition.x + 0.5f, localBlockPosition.y + 0.5f, localBlockPosition.z + 0.5f);
                }
            }

            // second try to spawn near the player position for short distances
            if (allowNearSpawn)
            {
                // break near to the player early
                for (float div = 4f; div > 0f; div--)
                {
                    // The divisor runs 4, 3, 2, 1, giving 0.8, 0.6, 0.4 and 0.2 of the offset. For
                    // example, an x offset of 10 tries 8, 6, 4 and 2 at the player's own height
                    // only.
                    xPosition = playerPosition.x + Utils.Fastfloor(xOffset * (div / 5f));
                    zPosition = playerPosition.z + Utils.Fastfloor(zOffset * (div / 5f));
                    Vector3i localBlockPosition = new Vector3i(xPosition, yPosition, zPosition);
                    if (CanMobsSpawnAtPos(world, localBlockPosition.x, localBlockPosition.y, localBlockPosition.z))
                    {
                        return new Vector3(localBlockPosition.x + 0.5f, localBlockPosition.y + 0.5f, localBlockPosition.z + 0.5f);
                    }
                }
            }

            // third scan for an available y position starting at terrain height and cap out at 250 blocks
            int terrainY = GameManager.Instance.World.GetTerrainHeight(xFloorPosition, zFloorPosition);
            for (int indexY = 0; terrainY + indexY < 250; indexY++)
            {
                Vector3i localBlockPosition = new Vector3i(xFloorPosition, terrainY + indexY, zFloorPosition);
                if (CanMobsSpawnAtPos(world, localBlockPosition.x, localBlockPosition.y, localBlockPosition.z))
                {
                    return new Vector3(localBlockPosition.x + 0.5f, localBlockPosition.y + 0.5f, localBlockPosition.z + 0.5f);
                }
            }

            // fourth return invalid position for spawn abandonment
            yPosition = Math.Max(terrainY + 1.1f, playerPosition.y);
            return new Vector3(xPosition, yPosition, zPosition);
        }

        /// <summary>
        /// A cell is valid when its y is between 2 and 251, the block below blocks movement, and
        /// neither the cell itself nor the one above is both movement-blocking and a solid shape.
        /// This leaves room for a two-block-tall body.
        /// </summary>
        public static bool CanMobsSpawnAtPos(World world, int _x, int _y, int _z)
        {
            if (_y < 2 || _y > 251)
            {
                return false;
            }
            int type = world.GetBlock(_x, _y - 1, _z).type;
            int type2 = world.GetBlock(_x, _y, _z).type;
            int type3 = world.GetBlock(_x, _y + 1, _z).type;
            Block block = Block.list[type];
            Block block2 = Block.list[type2];
            Block block3 = Block.list[type3];
            if (block.IsCollideMovement && !(block2.IsCollideMovement && block2.shape.IsSolidSpace) && !(block3.IsCollideMovement && block3.shape.IsSolidSpace))
            {
                return true;
            }

            return false;
        }

        // returns aerial spawn position
        public static Vector3 GetAerialSpawnPosition(Vector3 playerPosition, float xOffset, float yOffset, float zOffset)
        {
            float xPosition = playerPosition.x + xOffset;
            float zPosition = playerPosition.z + zOffset;
            // The height is the higher of the world height at the rounded x and z and the player's
            // y, plus yOffset, so an aerial spawn never starts below the player.
            float yPosition = Math.Max(GameManager.Instance.World.GetHeight((int)Math.Round(xPosition), (int)Math.Round(zPosition)), playerPosition.y) + yOffset;

            return new Vector3(xPosition, yPosition, zPosition);
        }

        public static Vector3 GetHeightOffsetPosition(Vector3 position, float offset)
        {
            return new Vector3(position.x, position.y + offset, position.z);
        }

        public static bool IsBearSpawn(string param)
        {
            switch (param)
            {
                case "animalBear":
                case "animalZombieBear":
                case "animalBossGrace":
                    return true;
                default:
                    return false;

            }
        }

        public static string FormatPosition(Vector3 position)
        {
            // Invariant culture keeps '.' as the decimal mark with one decimal place. For example,
            // (1.26, 64, -3.04) gives "1.3,64.0,-3.0".
            return string.Format(CultureInfo.InvariantCulture, "{0:f1},{1:f1},{2:f1}", position.x, position.y, position.z);
        }

        /// <summary>
        /// Parses with int.TryParse, which accepts surrounding whitespace. Null, empty, non-numeric
        /// or out-of-range text yields defaultValue.
        /// </summary>
        public static int ParseInt(this string input, int defaultValue = 0)
        {
            int value;
            if (int.TryParse(input, out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// This uses the current culture, so the decimal separator it accepts depends on the
        /// machine's locale.
        /// </summary>
        public static float ParseFloat(string input, float defaultValue)
        {
            float value;
            if (float.TryParse(input, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public static double ConvertRotation(this float rotation, bool invert = false)
        {
            // Converts degrees to radians after mirroring the angle and shifting it by a quarter
            // turn: rotation 0 gives π/2, and rotation 90 gives 0. invert shifts by -90 instead.
            return (-rotation + (invert ? -90 : 90)) * DEG_TO_RAD;
        }

        public static Vector3 GetDirectionFacingPlayer(this Vector3 playerPosition, Vector3 spawnPosition)
        {
            Vector3 lookRotation = playerPosition - spawnPosition;
            // The result is a yaw in degrees that points from the spawn position toward the first
            // argument. A target directly +z gives atan2(1,0) = 90°, which becomes -90 + 90 = 0. A
            // target directly +x gives 90.
            float yRotation = (float)(-Math.Atan2(lookRotation.z, lookRotation.x) * (180 / Math.PI)) + 90f;
            Vector3 spawnRotation = new Vector3(0, yRotation, 0);
            return spawnRotation;
        }

        public static double GetRotationFacingPlayer(Vector3 playerPosition, Vector3 spawnPosition)
        {
            Vector3 lookRotation = playerPosition - spawnPosition;
            return Math.Atan2(lookRotation.z, lookRotation.x);
        }

        public static double Hypotenuse(double side1, double side2)
        {
            // Returns the straight-line length of two legs; for example, 3 and 4 give 5.
            return Math.Sqrt((side1 * side1) + (side2 * side2));
        }

        public static bool HasInventory(ItemStack[] items)
        {
            // Stops at the first slot whose item type is not ItemValue.None. An empty array
            // returns false.
            for (int i = 0; i < items.Length; i++)
            {
                if (!items[i].itemValue.type.Equals(ItemValue.None.type))
                {
                    return true;
                }
            }

            return false;
        }

        public static void DetachPlayers(int vehicleEntityId)
        {
            List<EntityPlayer> playerList = GameManager.Instance.World.Players.list;

            for (int i = 0; i < playerList.Count; i++)
            {
                EntityPlayer entityPlayer = playerList[i];
                // Only players attached to the given vehicle id are changed. Each one is detached,
                // its attachment is cleared, and its client is sent a teleport to the player's
                // current position and rotation. Players without a ClientInfo get no package.
                if (entityPlayer != null && entityPlayer.AttachedToEntity != null && entityPlayer.AttachedToEntity.entityId == vehicleEntityId)
                {
                    entityPlayer.SendDetach();
                    entityPlayer.AttachedToEntity = null;

                    ClientInfo clientInfo = SingletonMonoBehaviour<ConnectionManager>.Instance.Clients.ForEntityId(entityPlayer.entityId);
                    if (clientInfo != null)
                    {
                        clientInfo.SendPackage(NetPackageManager.GetPackage<NetPackageTeleportPlayer>().Setup(entityPlayer.position, entityPlayer.rotation, false));
                    }
                }
            }
        }

        public static void DropVehicleLoot(EntityVehicle vehicle)
        {
            if (vehicle.bag != null)
            {
                ItemStack[] stacks = vehicle.bag.GetSlots();
                if (HasInventory(stacks))
                {
                    // The loot bag's entity class is the hash of its name, as with the class ids
                    // above. It is spawned at a small fixed offset from the vehicle and receives a
                    // clone of the vehicle's stacks.
                    EntityLootContainer lootBag = (EntityFactory.CreateEntity("MMVehicleBackpack".GetHashCode(), vehicle.position + new Vector3(0.5f, 0.75f, 0.5f))) as EntityLootContainer;
                    lootBag.SetContent(ItemStack.Clone(stacks));
                    GameManager.Instance.World.SpawnEntityInWorld(lootBag);
                }
            }
        }

        /// <summary>
        /// Returns true when any active buff has the same name as the enabled, whitelist-enabled or
        /// disabled buff class, so it also returns true for a player with the disabled buff. Any
        /// NullReferenceException inside the lookup results in false.
        /// </summary>
        public static bool HasMMBuff(this EntityPlayer entityPlayer)
        {
            try
            {
                BuffClass enabledClass = BuffManager.GetBuff("buffMMEnabled");
                BuffClass whitelistEnabledClass = BuffManager.GetBuff("buffMMWhitelistEnabled");
                BuffClass disabledClass = BuffManager.GetBuff("buffMMDisabled");

                List<BuffValue> activeBuffs = entityPlayer.Buffs.ActiveBuffs;
                for (int index = 0; index < activeBuffs.Count; index++)
                {
                    BuffValue buffValue = activeBuffs[index];
                    if (buffValue != null && buffValue.BuffClass != null)
                    {
                        if (buffValue.BuffClass.Name == enabledClass.Name)
                        {
                            return true;
                        }
                        if (buffValue.BuffClass.Name == whitelistEnabledClass.Name)
                        {
                            return true;
                        }
                        if (buffValue.BuffClass.Name == disabledClass.Name)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (NullReferenceException)
            {
                return false;
            }
        }
    }
}
