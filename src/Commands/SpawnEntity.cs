/*
 * Console command mm-se spawns a list of entities around a player using one of eight placement
 * modes. Execute parses the arguments and resolves the player, and GetSpawns reads the player's or
 * vehicle's motion. GenerateSpawns then turns the action list into Spawn records for the chosen
 * mode through the box, point, wall and aerial helpers, each of which ends in GenerateSpawn for
 * the rotation. Execute creates each entity, tags its spawner, gives living ones the player as
 * attack target, adds it to the world, and prints one summary line of code:id pairs or of failed
 * codes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MischiefMaker.Common;
using UnityEngine;

namespace MischiefMaker.Commands
{
    public class SpawnEntity : ConsoleCmdAbstract
    {
        /// <summary>
        /// A quarter turn (π/2 radians), used to step sideways from a spawn direction in box
        /// placement.
        /// </summary>
        private static readonly double HALF_RAD = (Math.PI * 0.5);
        /// <summary>
        /// π/2 + π/6, or 120 degrees, from the wall direction, so wall members shifted sideways
        /// also move slightly back toward the player.
        /// </summary>
        private static readonly double HALF_RAD_CHOTTO = HALF_RAD + (Math.PI / 6);

        /// <summary>
        /// Speed in units per second, compared with the velocity magnitude, below which the player
        /// counts as standing still in sneaky and wall modes.
        /// </summary>
        private static readonly float STANDING_STILL_THRESHOLD = 0.25f;

        /// <summary>
        /// Mode values come from the part of the fourth argument before '@'; any value outside 0 to
        /// 7 falls to the default branch and is placed like normal.
        /// </summary>
        public const int SPAWN_MODE_SNEAKY = 0;
        public const int SPAWN_MODE_NORMAL = 1;
        public const int SPAWN_MODE_SURROUND = 2;
        public const int SPAWN_MODE_SCATTER = 3;
        public const int SPAWN_MODE_WALL = 4;
        public const int SPAWN_MODE_AERIAL = 5;
        public const int SPAWN_MODE_DISTANT = 6;
        public const int SPAWN_MODE_OUTSIDE = 7;

        protected override string getDescription()
        {
            return "Spawn entities for Mischief Maker.";
        }

        public override string GetHelp()
        {
            return "Spawn an entity into the world.\n" +
                "Usage:\n" +
                "   mm-se <PlayerID> <ActionDefinition> <Multiplier> <SpawnMode> <Identifier> <SpawnerName>";
        }

        protected override string[] getCommands()
        {
            return new string[] {
                "mm-se",
                String.Empty
            };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count < 2)
            {
                SdtdConsole.Instance.Output("MMLog: Spawn entity failed. Invalid number of arguments.");
                return;
            }

            string playerId = _params[0];
            // '+' stands for a space so each argument stays one token; the summary later turns
            // spaces back into '+'.
            string actionDefinition = _params[1].Replace("+", " ");
            int multiplier = (_params.Count >= 3) ? MMUtils.ParseInt(_params[2], 1) : 1;

            int spawnMode = 1;
            string spawnParam = null;
            if (_params.Count >= 4)
            {
                // Example: "5@4" selects aerial mode with spawnParam "4"; a bare "3" selects
                // scatter with no spawnParam.
                string[] spawnParams = _params[3].Split('@');
                spawnMode = MMUtils.ParseInt(spawnParams[0], 1);
                if (spawnParams.Length > 1)
                {
                    spawnParam = spawnParams[1];
                }
            }
            // With no identifier given, replies carry "0" as the id.
            string sessionId = (_params.Count >= 5) ? _params[4] : "0";
            string spawnerName = (_params.Count >= 6) ? _params[5].Replace("+", " ") : null;

            EntityPlayer entityPlayer = GetEntityPlayer(playerId);
            if (entityPlayer == null)
            {
                if (sessionId == null)
                {
                    SdtdConsole.Instance.Output("MMLog: Spawn entity failed. Player ({0}) not found.", playerId);
                }
                else
                {
                    SdtdConsole.Instance.Output("MMError: {0} 1000 {1}", sessionId, playerId);
                }
                return;
            }

            // Without the buff nothing is generated or spawned, and the reply is error 1001.
            if (!entityPlayer.HasMMBuff())
            {
                SdtdConsole.Instance.Output("MMError: {0} 1001 Invalid parameters", sessionId);
                return;
            }

            // An empty list is reported as code 1002 with the whole action definition, for example
            // outside mode run without its "distance,x,z" parameter.
            List<Spawn> spawns = GetSpawns(entityPlayer, actionDefinition, multiplier, spawnMode, spawnParam);
            if (spawns == null || spawns.Count == 0)
            {
                if (sessionId == null)
                {
                    SdtdConsole.Instance.Output("MMLog: Spawn entity failed. Nothing to spawn.");
                }
                else
                {
                    SdtdConsole.Instance.Output("MMError: {0} 1002 {1}", sessionId, actionDefinition);
                }
                return;
            }

            World world = GameManager.Instance.World;
            bool replyToGame = sessionId != null;

            // The capacity of 25 characters per spawn is only a size hint; the builder grows if
            // needed.
            StringBuilder spawnedEntities = new StringBuilder("", 25 * spawns.Count);
            StringBuilder failedEntities = new StringBuilder();

            foreach (var spawn in spawns)
            {
                // The id is taken and written into the summary before creation. A spawn that fails
                // still uses up an id and appears in spawnedEntities, but that list is printed
                // only when nothing failed.
                int entityId = EntityFactory.nextEntityID++;
                
                if (spawnedEntities.Length > 0)
                {
                    spawnedEntities.Append(",");
                }
                string entityCode = spawn.entityCode.Replace(" ", "+");
                spawnedEntities.Append(entityCode).Append(":").Append(entityId);

                int entityClassId = EntityClass.FromString(spawn.entityCode);
                Entity entity = null;
                // Creation errors are printed with the entity code and then treated like a null
                // result, so later spawns still run.
                try
                {
                    entity = EntityFactory.CreateEntity(entityClassId, entityId, spawn.position, spawn.rotation);
                }
                catch (Exception ex)
                {
                    SdtdConsole.Instance.Output("Unable to initialize entity ({0}) - {1}", spawn.entityCode, ex.Message);
                }

                if (entity == null)
                {
                    if (failedEntities.Length > 0)
                    {
                        failedEntities.Append(",");
                    }
                    failedEntities.Append(entityCode);
                }
                else
                {
                    entity.SetSpawnerSource(EnumSpawnerSource.Dynamic);
                    
                    // When a spawner name is given, supply crates only get sharing turned on,
                    // while other entities record the name and a spawner id of 1.
                    if (spawnerName != null)
                    {
                        if (entity is EntitySupplyCrate)
                        {
                            entity.spawnByAllowShare = true;
                        }
                        else
                        {
                            entity.spawnByName = spawnerName;
                            entity.spawnById = 1;
                        }
                    }

                    if (entityPlayer != null && entity is EntityAlive entityAlive)
                    {
                        // Every living entity is pointed at the requesting player, with 3600 as
                        // the second argument of SetAttackTarget.
                        entityAlive.SetAttackTarget(entityPlayer, 3600);
                    }

                    world.SpawnEntityInWorld(entity);
                }
            }

            // Any failure replaces the success line: the reply lists only the failed codes, joined
            // by commas.
            if (failedEntities.Length > 0)
            {
                if (!replyToGame)
                {
                    SdtdConsole.Instance.Output("MMLog: Spawn entity failed. Entity ({0}) not found.", failedEntities.ToString());
                }
                else
                {
                    SdtdConsole.Instance.Output("MMError: {0} 1002 {1}", sessionId, failedEntities.ToString());
                }
            }
            else
            {
                    // Example: two spawns under session 42 print "MMSpawn: code+a:1201,code+b:1202
                    // 42".
                    SdtdConsole.Instance.Output("MMSpawn: {0} {1}", spawnedEntities.ToString(), sessionId);
            }
        }

        /// <summary>
        /// Resolves an id or a name to a connected client, then looks up that client's entity among
        /// the world's players; it returns null if either step finds nothing.
        /// </summary>
        private EntityPlayer GetEntityPlayer(string playerId)
        {
            ClientInfo clientInfo = ConsoleHelper.ParseParamIdOrName(playerId, true, false);
            if (clientInfo == null)
            {
                return null;
            }
            GameManager.Instance.World.Players.dict.TryGetValue(clientInfo.entityId, out EntityPlayer player);
            return player;
        }

        /// <summary>
        /// Captures position, facing and velocity per second. When the player rides a vehicle, the
        /// vehicle's velocity and rotation are used instead, while the position stays the player's.
        /// </summary>
        private List<Spawn> GetSpawns(EntityPlayer player, string actionDefinition, int multiplier, int spawnMode, string spawnParam)
        {
            Vector3 playerPosition = player.position;
            Vector3 playerRotation = player.rotation;
            Vector3 playerVelocity = player.GetVelocityPerSecond();

            bool inVehicle = false;
            EntityVehicle vehicle = player.AttachedToEntity as EntityVehicle;
            if (vehicle != null)
            {
                playerVelocity = vehicle.GetVelocityPerSecond();
                playerRotation = vehicle.rotation;
                inVehicle = true;
            }

            return GenerateSpawns(playerPosition, playerRotation, playerVelocity, inVehicle, actionDefinition, multiplier, spawnMode, spawnParam);
        }

        /// <summary>
        /// Builds every Spawn before any entity exists: first the action list and total count, then
        /// the positions for the chosen mode. The returned list may be empty but is never null.
        /// </summary>
        private List<Spawn> GenerateSpawns(Vector3 playerPosition, Vector3 playerRotation, Vector3 playerVelocity, bool inVehicle, string actionDefinition, int multiplier, int spawnMode, string spawnParam)
        {
            List<SpawnAction> actions = new List<SpawnAction>();
            int totalCount = 0;
            string[] splitActions = actionDefinition.Split(',');
            foreach (string actionStr in splitActions)
            {
                string[] parts = actionStr.Split(':');
                string entityCode = parts[0];
                // A count that is not a number counts as 1, the same as no count.
                int count = (parts.Length > 1 ? MMUtils.ParseInt(parts[1], 1) : 1) * multiplier;
                actions.Add(new SpawnAction(entityCode, count));
                // totalCount sums the counts after the multiplier, so "a:2,b" with multiplier 3
                // gives 6 + 3 = 9.
                totalCount += count;
            }
            
            double horizonRotation = MMUtils.ConvertRotation(playerRotation.y, false);
            float vectorMagnitude = playerVelocity.magnitude;
            System.Random random = new System.Random();
            // Grows with the square root of the total, so 4 spawns give 4 and 9 give 6. It sets
            // the depth and width of the box used in normal and sneaky modes.
            double spawnRange = Math.Sqrt(totalCount) * 2;

            List<Spawn> spawns = new List<Spawn>();
            switch (spawnMode)
            {
                case SPAWN_MODE_SNEAKY:
                case SPAWN_MODE_NORMAL:
                default:
                    // Sneaky placement applies only on foot and nearly still. Otherwise sneaky
                    // acts like normal and uses the direction and distance that
                    // MMUtils.GetDirectionAndOffset derives from facing and velocity.
                    if (!inVehicle && spawnMode == SPAWN_MODE_SNEAKY && vectorMagnitude < STANDING_STILL_THRESHOLD)
                    {
                        double rearOrRightShoveRotation = MMUtils.ConvertRotation(playerRotation.y, true);
                        foreach (var action in actions)
                        {
                            // Bear spawns start 4 units out instead of 2, along the angle that
                            // ConvertRotation returns when its second argument is true.
                            int spawnBoxDistance = (MMUtils.IsBearSpawn(action.entityCode)) ? 4 : 2;
                            for (int i = 0; i < action.count; i++)
                            {
                                spawns.Add(GenerateSpawnBox(random, action.entityCode, playerPosition, rearOrRightShoveRotation, spawnBoxDistance, spawnRange));
                            }
                        }
                    }
                    else
                    {
                        Tuple<double, double> direction = MMUtils.GetDirectionAndOffset(horizonRotation, playerVelocity, inVehicle);
                        foreach (var action in actions)
                        {
                            for (int i = 0; i < action.count; i++)
                            {
                                spawns.Add(GenerateSpawnBox(random, action.entityCode, playerPosition, direction.Item1, direction.Item2, spawnRange));
                            }
                        }
                    }
                    break;

                case SPAWN_MODE_SURROUND:
                    // The ring is centred one second ahead along the current velocity.
                    Vector3 posAroundPlayer = playerPosition + playerVelocity;
                    // Example: 8 spawns sit 45 degrees apart at 3 + 8/2π ≈ 4.27 units, starting
                    // from the facing direction. The arc between neighbours is 6π/n + 1, which is
                    // always more than one unit.
                    double rotateAmount = (Math.PI * 2) / totalCount;
                    double spawnDistance = 3 + (totalCount / (Math.PI * 2));
                    double rotation = horizonRotation;
                    foreach (var action in actions)
                    {
                        for (int i = 0; i < action.count; i++)
                        {
                            spawns.Add(GenerateSpawnPoint(action.entityCode, posAroundPlayer, rotation, spawnDistance));
                            rotation += rotateAmount;
                        }
                    }
                    break;

                case SPAWN_MODE_SCATTER:
                    Vector3 posAroundPlayerScatter = playerPosition + playerVelocity;
                    foreach (var action in actions)
                    {
                        for (int i = 0; i < action.count; i++)
                        {
                            // Integer division: 12 spawns give 3 + 12/5 = 5, so each distance
                            // falls in [3, 8). The directions are uniform over the full circle.
                            float staggerDistance = 3f + ((float)random.NextDouble() * (3 + (totalCount / 5)));
                            double direction = random.NextDouble() * (Math.PI * 2);
                            spawns.Add(GenerateSpawnPoint(action.entityCode, posAroundPlayerScatter, direction, staggerDistance));
                        }
                    }
                    break;

                case SPAWN_MODE_WALL:
                    double wallDistance = 0f;
                    double wallDirection = 0;
                    // In a vehicle the wall goes two seconds ahead on the velocity, and facing is
                    // ignored. Standing still, it goes 6 units along the facing. Moving on foot,
                    // it goes along the facing vector of length max(4, speed) plus one second of
                    // velocity.
                    if (inVehicle)
                    {
                        double xOff = playerVelocity.x * 2;
                        double zOff = playerVelocity.z * 2;
                        wallDistance = MMUtils.Hypotenuse(xOff, zOff);
                        wallDirection = Math.Atan2(zOff, xOff);
                    }
                    else if (vectorMagnitude < STANDING_STILL_THRESHOLD)
                    {
                        wallDistance = 6;
                        wallDirection = horizonRotation;
                    }
                    else
                    {
                        float wallMagnitude = Math.Max(4, vectorMagnitude);
                        double xOffset = Math.Cos(horizonRotation) * wallMagnitude + playerVelocity.x;
                        double yOffset = Math.Sin(horizonRotation) * wallMagnitude + playerVelocity.z;
                        wallDistance = MMUtils.Hypotenuse(xOffset, yOffset);
                        wallDirection = Math.Atan2(yOffset, xOffset);
                    }
                    // This equals totalCount. Integer division adds one unit per three spawns, so
                    // 7 spawns push the wall 2 units further out.
                    int totalActions = 0;
                    foreach (var action in actions)
                    {
                        totalActions += action.count;
                    }
                    wallDistance += (totalActions / 3);

                    float xDelta = 0;
                    foreach (var action in actions)
                    {
                        float staggerOffset = (MMUtils.IsBearSpawn(action.entityCode)) ? 2 : 1;
                        for (int i = 0; i < action.count; i++)
                        {
                            spawns.Add(GenerateSpawnWall(action.entityCode, playerPosition, wallDirection, wallDistance, xDelta));
                            // The offset alternates sides and widens: with a step of 1 the
                            // sequence is 0, 1, -1, 2, -2, 3, and bears step by 2. The value
                            // carries over between actions, so a later action continues from the
                            // current value with its own step.
                            xDelta = -xDelta + ((xDelta > 0) ? 0 : staggerOffset);
                        }
                    }
                    break;

                case SPAWN_MODE_AERIAL:
                    var offsets = MMUtils.GetDirectionAndOffset(horizonRotation, playerVelocity, inVehicle);
                    // spawnParam gives the elevation, with 2 as the default.
                    int aerialElevation = MMUtils.ParseInt(spawnParam, 2);
                    int aerialOffset = 0;
                    int aerialSpacing = 0;
                    bool isOutside = false;
                    foreach (var action in actions)
                    {
                        for (int i = 0; i < action.count; i++)
                        {
                            spawns.Add(GenerateSpawnAerial(action.entityCode, playerPosition, offsets.Item1, offsets.Item2, aerialOffset, aerialSpacing, aerialElevation));
                            // The pairs walk a square grid shell by shell: (0,0), (1,0), (1,1),
                            // (0,1), (2,0), (2,1), (2,2), (1,2), (0,2), (3,0), and so on. In
                            // GenerateSpawnAerial each step is 8 units.
                            if (!isOutside && aerialOffset == 0)
                            {
                                aerialOffset = aerialSpacing + 1;
                                aerialSpacing = 0;
                                isOutside = true;
                            }
                            else if (isOutside && aerialOffset == aerialSpacing)
                            {
                                isOutside = false;
                                aerialOffset--;
                            }
                            else
                            {
                                if (isOutside)
                                {
                                    aerialSpacing++;
                                }
                                else
                                {
                                    aerialOffset--;
                                }
                            }
                        }
                    }
                    break;

                case SPAWN_MODE_DISTANT:
                    // spawnParam gives the distance, with 50 as the default. One random direction
                    // is drawn per action, so every entity of the same action gets the same
                    // direction and distance.
                    int distantNoiseDistance = MMUtils.ParseInt(spawnParam, 50);
                    foreach (var action in actions)
                    {
                        double direction = random.NextDouble() * (Math.PI * 2);
                        for (int i = 0; i < action.count; i++)
                        {
                            spawns.Add(GenerateSpawnPoint(action.entityCode, playerPosition, direction, distantNoiseDistance));
                        }
                    }
                    break;

                case SPAWN_MODE_OUTSIDE:
                    // The expected form is "distance,x,z"; without it nothing is spawned.
                    string[] outsideSpawnParts = (spawnParam ?? "").Split(',');
                    if (outsideSpawnParts.Length > 2)
                    {
                        double xOffset = 0;
                        // Angles fan out from the outside point: with a = (π/4)/total, the offsets
                        // go 0, a, -a, 2a, -2a. For example, 4 spawns use 0, π/16, -π/16 and π/8.
                        double offsetAmount = (Math.PI / 4) / totalCount;
                        int distance = MMUtils.ParseInt(outsideSpawnParts[0], 0);
                        int noiseX = MMUtils.ParseInt(outsideSpawnParts[1], 0);
                        int noiseZ = MMUtils.ParseInt(outsideSpawnParts[2], 0);
                        // The given x and z are used as absolute world coordinates at the player's
                        // height, not as offsets from the player.
                        Vector3 outsidePosition = new Vector3(noiseX, playerPosition.y, noiseZ);
                        double directionIntoBuilding = MMUtils.GetRotationFacingPlayer(playerPosition, outsidePosition);
                        foreach (var action in actions)
                        {
                            for (int i = 0; i < action.count; i++)
                            {
                                // This is the only call that passes allowNearSpawn as false.
                                Spawn spawn = GenerateSpawnPoint(action.entityCode, outsidePosition, directionIntoBuilding + xOffset, distance, false);
                                spawns.Add(spawn);
                                xOffset = -xOffset + ((xOffset > 0) ? 0 : offsetAmount);
                            }
                        }
                    }
                    break;
            }

            return spawns;
        }

        /// <summary>
        /// Places a point at the given distance along the direction, then adds the grid offsets
        /// times 8 along the world x and z axes without rotating them.
        /// MMUtils.GetAerialSpawnPosition receives that offset together with the elevation.
        /// </summary>
        private Spawn GenerateSpawnAerial(string entityCode, Vector3 playerPosition, double spawnDirection, double distance, float xDelta, float zDelta, float elevationOffset)
        {
            float x = (float)(Math.Cos(spawnDirection) * (distance)) + (xDelta * 8);
            float z = (float)(Math.Sin(spawnDirection) * (distance)) + (zDelta * 8);
            Vector3 spawnPosition = MMUtils.GetAerialSpawnPosition(playerPosition, x, elevationOffset, z);
            return GenerateSpawn(entityCode, playerPosition, spawnPosition);
        }

        /// <summary>
        /// Makes a polar offset from the given centre, which MMUtils.GetSpawnPosition resolves.
        /// This is the only helper that sets investigatePosition, and it uses that same centre,
        /// which is the outside point in outside mode.
        /// </summary>
        private Spawn GenerateSpawnPoint(string entityCode, Vector3 playerPosition, double spawnDirection, double distance, bool allowNearSpawn = true)
        {
            float x = (float)(Math.Cos(spawnDirection) * (distance));
            float z = (float)(Math.Sin(spawnDirection) * (distance));
            Vector3 spawnPosition = MMUtils.GetSpawnPosition(playerPosition, x, z, allowNearSpawn);
            return GenerateSpawn(entityCode, playerPosition, spawnPosition, true);
        }

        /// <summary>
        /// Picks a random point in a box that starts distance units out. The depth adds [0,
        /// spawnRange) along the direction, and the width shifts [-range/2, range/2) sideways at a
        /// quarter turn. Example: distance 2 and range 4 give 2 to 6 ahead and up to 2 to either
        /// side.
        /// </summary>
        private Spawn GenerateSpawnBox(System.Random random, string entityCode, Vector3 playerPosition, double spawnDirection, double distance, double spawnRange)
        {
            double boardBreadth = random.NextDouble() * spawnRange;
            float x = (float)(Math.Cos(spawnDirection) * (distance + boardBreadth));
            float z = (float)(Math.Sin(spawnDirection) * (distance + boardBreadth));
            if (spawnRange > 0)
            {
                double boardWidth = random.NextDouble() * spawnRange - (spawnRange / 2);
                x = x + (float)(Math.Cos(spawnDirection + HALF_RAD) * boardWidth);
                z = z + (float)(Math.Sin(spawnDirection + HALF_RAD) * boardWidth);
            }
            Vector3 spawnPosition = MMUtils.GetSpawnPosition(playerPosition, x, z, true);
            return GenerateSpawn(entityCode, playerPosition, spawnPosition);
        }

        /// <summary>
        /// Moves out along the direction, then |offset| units sideways at 120 degrees from it. The
        /// sign of the offset chooses the side.
        /// </summary>
        private Spawn GenerateSpawnWall(string entityCode, Vector3 playerPosition, double spawnDirection, double distance, double offset)
        {
            float x = (float)(Math.Cos(spawnDirection) * distance);
            float z = (float)(Math.Sin(spawnDirection) * distance);
            x = x + (float)(Math.Cos((spawnDirection) + ((offset < 0) ? -HALF_RAD_CHOTTO : HALF_RAD_CHOTTO)) * Math.Abs(offset));
            z = z + (float)(Math.Sin((spawnDirection) + ((offset < 0) ? -HALF_RAD_CHOTTO : HALF_RAD_CHOTTO)) * Math.Abs(offset));

            Vector3 spawnPosition = MMUtils.GetSpawnPosition(playerPosition, x, z, true);
            return GenerateSpawn(entityCode, playerPosition, spawnPosition);
        }

        private Spawn GenerateSpawn(string entityCode, Vector3 playerPosition, Vector3 spawnPosition)
        {
            return GenerateSpawn(entityCode, playerPosition, spawnPosition, false);
        }

        /// <summary>
        /// The rotation comes from MMUtils.GetDirectionFacingPlayer for the two positions. Codes
        /// containing "vehicle" are turned a further 180 degrees on y.
        /// </summary>
        private Spawn GenerateSpawn(string entityCode, Vector3 playerPosition, Vector3 spawnPosition, bool investigate)
        {
            Vector3 rotation = MMUtils.GetDirectionFacingPlayer(playerPosition, spawnPosition);
            if (entityCode.Contains("vehicle"))
            {
                rotation.y += 180f;
            }

            Spawn spawn = new Spawn
            {
                entityCode = entityCode,
                position = spawnPosition,
                rotation = rotation
            };
            if (investigate)
            {
                spawn.investigatePosition = playerPosition;
            }

            return spawn;
        }
    }
}
