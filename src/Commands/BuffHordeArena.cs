/*
 * Console commands that change things around players: they apply, remove or update the horde arena
 * buff, fill air around a player with randomly chosen blocks, destroy nearby loot bags, explode
 * doors and supports, or set off a ring of explosions. Each class derives from ConsoleCmdAbstract,
 * and its Execute reads positional string arguments. Numbers go through MMUtils.ParseInt, so
 * missing or unparseable values fall back to per-command defaults. Failures are printed as console
 * lines starting with MMLog:. Some commands also print a tagged result line carrying the
 * transaction id passed in the arguments. The commands share no state.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using MischiefMaker.Common;

namespace MischiefMaker.Commands
{
    /// <summary>
    /// Command mm-ha works on a comma-separated list of entity ids. Unlike the other commands in
    /// this file, it looks the ids up directly in the world's player dictionary instead of
    /// resolving a client through ConsoleHelper, so player names are not accepted here.
    /// </summary>
    public class BuffHordeArena : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Update players for the Horde Arena curse.";
        }

        public override string GetHelp()
        {
            return "Update players for the Horde Arena curse.\n" +
                "Usage:\n" +
                "  mm-ha <Action> <PlayerIds> <HordeLevel>";
        }

        /// <summary>
        /// The first entry, mm-ha, is the name shown in the help text for invoking this command.
        /// </summary>
        protected override string[] getCommands()
        {
            return new string[]
            {
                "mm-ha",
                string.Empty
            };
        }

        /// <summary>
        /// Needs at least an action and an id list; the horde level is read only by the update
        /// action. Ids are handled in order. Unknown ids are gathered and reported once at the end,
        /// but an unknown action or a missing level returns at the first player that is found, so
        /// the rest of the list is never processed.
        /// </summary>
        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count < 2)
            {
                SdtdConsole.Instance.Output("MMLog: Horde Arena player buff update failed. Invalid number of arguments.");
                return;
            }

            string updateSource = _params[0];
            // Ids are split on commas only. An empty piece, such as the one after a trailing
            // comma, parses to 0 below and is looked up as entity 0.
            string[] playerIds = _params[1].Split(',');
            // Collects the raw id text exactly as given, not the parsed number, so the report
            // shows what the caller typed.
            StringBuilder missingPlayerIds = new StringBuilder();

            foreach (string playerId in playerIds)
            {
                // Text that is not a number becomes 0. For example, "abc" is looked up as entity 0
                // and is reported missing unless that key exists in the dictionary.
                int entityId = MMUtils.ParseInt(playerId, 0);

                EntityPlayer playerEntity = null;
                // The key is checked before indexing because the dictionary indexer throws
                // KeyNotFoundException for an absent key; this way an unknown id just leaves
                // playerEntity null.
                if (GameManager.Instance.World.Players.dict.ContainsKey(entityId))
                {
                    playerEntity = GameManager.Instance.World.Players.dict[entityId];
                }

                if (playerEntity == null)
                {
                    // The comma goes only between entries. For example, the unknown ids "9" and
                    // "abc" are reported as "9,abc".
                    if (missingPlayerIds.Length > 0)
                    {
                        missingPlayerIds.Append(",");
                    }
                    missingPlayerIds.Append(playerId);
                    continue;
                }

                EntityBuffs playerBuffs = playerEntity.Buffs;
                // The action is matched case-sensitively. Because the switch sits inside the loop,
                // it only runs once at least one id resolves to a player.
                switch(updateSource)
                {
                    case "start":
                        // For start, buffMMHordeArena is added to each found player; the remaining
                        // arguments are passed to AddBuff unchanged.
                        playerBuffs.AddBuff("buffMMHordeArena", -1, true, false, false, -1);
                        break;
                    case "end":
                        playerBuffs.RemoveBuff("buffMMHordeArena", true);
                        break;
                    // For update, the level in the third argument is parsed again for every player
                    // and stored as the custom variable hordeArenaStage. Non-numeric text stores
                    // 0.
                    case "update":
                        if (_params.Count > 2)
                        {
                            int hordeLevel = MMUtils.ParseInt(_params[2], 0);
                            playerBuffs.SetCustomVar("hordeArenaStage", hordeLevel, true);
                            break;
                        }
                        else
                        {
                            SdtdConsole.Instance.Output("MMLog: Horde Arena player buff update failed due to missing stage level.");
                            // This is a return rather than a break, so the remaining ids are
                            // skipped and the missing-player summary at the end is not printed.
                            return;
                        }
                    default:
                        // The message is printed once, at the first found player, and the method
                        // then returns. If none of the ids resolve, only the missing-player
                        // summary appears and the action is never checked.
                        SdtdConsole.Instance.Output("MMLog: Horde Arena player buff update failed for unknown action ({0}).", updateSource);
                        return;
                }
            }

            // This line prints only when at least one id failed to resolve.
            if (missingPlayerIds.Length > 0)
            {
                SdtdConsole.Instance.Output("MMLog: Horde Arena player buff update failed for unknown players ({0}).", missingPlayerIds.ToString());
            }
        }
    }

    /// <summary>
    /// Command mm-pba fills air cells in columns around a point just ahead of the player. Each cell
    /// gets a randomly picked block and rotation, and all changes go to the world in one batch.
    /// </summary>
    public class PlaceBlockAbove : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Place blocks around and above the player.";
        }

        public override string GetHelp()
        {
            return "Place blocks around the player.\n" +
                "Usage:\n" +
                " mm-pba <PlayerId> <BlockTypes> <Dimensions> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[]
            {
                "mm-pba",
                string.Empty
            };
        }

        /// <summary>
        /// Requires the player, the block list and the dimension list; the transaction id is
        /// optional. When a transaction id other than "0" is given, a manifest of the placed blocks
        /// is printed so the placements can be traced.
        /// </summary>
        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count < 3)
            {
                SdtdConsole.Instance.Output("MMLog: Place block above failed. Invalid number of arguments.");
                return;
            }

            // The player is resolved in two steps: first a client from the id or name, then that
            // client's entity in the world. Each step has its own failure message, which tells an
            // unknown player apart from one with no entity.
            ClientInfo receiver = ConsoleHelper.ParseParamIdOrName(_params[0]);
            if (receiver == null)
            {
                SdtdConsole.Instance.Output("MMLog: Place block above failed. Player ({0}) not recognized.", _params[0]);
                return;
            }

            GameManager.Instance.World.Players.dict.TryGetValue(receiver.entityId, out EntityPlayer receiverEntity);
            if (receiverEntity == null)
            {
                SdtdConsole.Instance.Output("MMLog: Place block above failed. Player ({0}) not found.", _params[0]);
                return;
            }

            // The two lists stay index-aligned, so one random index below picks both the block
            // value and its display name.
            string[] blockNames = _params[1].Split(',');
            List<BlockValue> blockTypeList = new List<BlockValue>();
            List<string> blockNameList = new List<string>();
            foreach (string blockName in blockNames)
            {
                // A '+' in a name becomes a space. For example, "a+b,c" yields the names "a b" and
                // "c".
                string tempName = blockName.Replace("+", " ");
                blockTypeList.Add(Block.GetBlockValue(tempName));
                blockNameList.Add(tempName);
            }

            // One generator is created per call and is shared by the block choice and the rotation
            // choice in every cell.
            System.Random randomGenerator = new System.Random();

            int xRadius = 1;
            int yHeight = 1;
            int zRadius = 1;
            int overhead = 1;
            if (_params.Count > 2)
            {
                // The format is x,y,z or x,y,z,overhead. With fewer than three parts, all four
                // values stay 1. y is a vertical offset added to the start height, and overhead is
                // the number of blocks placed in each column.
                string[] argumentList = _params[2].Split(',');
                if (argumentList.Length > 2)
                {
                    xRadius = MMUtils.ParseInt(argumentList[0], 1);
                    yHeight = MMUtils.ParseInt(argumentList[1], 1);
                    zRadius = MMUtils.ParseInt(argumentList[2], 1);
                    if (argumentList.Length > 3)
                    {
                        overhead = MMUtils.ParseInt(argumentList[3], 2);
                    }
                }
            }

            // A transaction id of "0", which is also the default when none is given, turns off the
            // MMBlocks manifest line at the end.
            string transactionId = _params.Count > 3 ? _params[3] : "0";

            World world = GameManager.Instance.World;
            // The centre is projected half a second ahead along the player's velocity. For
            // example, a player at x 100 moving +4 per second gives a centre at x 102.
            Vector3 velocityPosition = receiverEntity.position + (receiverEntity.GetVelocityPerSecond() / 2);
            int yPosition = Utils.Fastfloor(velocityPosition.y) + yHeight;
            int xPosition = Utils.Fastfloor(velocityPosition.x);
            int zPosition = Utils.Fastfloor(velocityPosition.z);

            StringBuilder blockManifest = new StringBuilder();
            List<BlockChangeInfo> blockChanges = new List<BlockChangeInfo>();
            // The grid has (2·xRadius+1) × (2·zRadius+1) columns; radii of 1 and 1 give 9 columns
            // centred on the projected point.
            for (int indexX = -xRadius; indexX <= xRadius; indexX++)
            {
                for (int indexZ = -zRadius; indexZ <= zRadius; indexZ++)
                {
                    int terrainHeight = world.GetTerrainHeight(xPosition + indexX, zPosition + indexZ);
                    int indexOverhead = overhead;
                    // Each column starts at the higher of the start height and the terrain height.
                    // It climbs until overhead air cells are filled or y reaches 250. Occupied
                    // cells are skipped without using up the count. For example, with overhead 2
                    // and a start at 60, a solid cell at 60 leads to placements at 61 and 62.
                    for (int y = Math.Max(yPosition, terrainHeight); y < 250 && indexOverhead > 0; y++)
                    {
                        Vector3i position = new Vector3i(xPosition + indexX, y, zPosition + indexZ);
                        // Only air is replaced, so existing blocks are never overwritten.
                        if (world.GetBlock(position).Equals(BlockValue.Air))
                        {
                            int blockIndex = randomGenerator.Next(blockTypeList.Count);
                            BlockValue block = blockTypeList[blockIndex];
                            string name = blockNameList[blockIndex];
                            // The rotation is drawn from 0 to 3 independently of the block choice.
                            block.rotation = (byte)randomGenerator.Next(4);

                            blockChanges.Add(new BlockChangeInfo(position, block, false, false));

                            if (blockManifest.Length > 0)
                            {
                                blockManifest.Append(";");
                            }
                            // Each manifest entry is name:position, and entries are joined with
                            // ';'. The positions come from ToStringNoBlanks, so an entry contains
                            // no spaces.
                            blockManifest.Append(name).Append(":").Append(position.ToStringNoBlanks());

                            indexOverhead--;
                        }
                    }
                }
            }

            // All placements are sent in a single SetBlocksRPC call, and the call is skipped when
            // no air cell was found.
            if (blockChanges.Count > 0)
            {
                world.SetBlocksRPC(blockChanges);
            }

            if (!transactionId.Equals("0"))
            {
                // The manifest can be empty when nothing was placed; the line is printed whenever
                // the transaction id is not "0".
                SdtdConsole.Instance.Output("MMBlocks: {0} {1}", transactionId, blockManifest.ToString());
            }
        }
    }

    /// <summary>
    /// Command mm-rl destroys every loot container entity within a given distance of the player. It
    /// can also set off an explosion at each one, and then it reports how many were removed.
    /// </summary>
    public class RemoveLootCommand : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Remove loot bags from the world.";
        }

        public override string GetHelp()
        {
            return "Remove loot bags from the world.\n" +
                "Usage:\n" +
                "  mm-rl <PlayerID> <Distance> <EntityDamage> <EntityRadius> <ParticleIndex> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[]
            {
                "mm-rl",
                string.Empty
            };
        }

        /// <summary>
        /// Only the player is required. The defaults are range 50, entity damage 0, entity radius
        /// 3, particle index 11 and transaction id "0".
        /// </summary>
        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Remove loot failed. Invalid number of arguments.");
                return;
            }

            ClientInfo receiver = ConsoleHelper.ParseParamIdOrName(_params[0]);
            if (receiver == null)
            {
                SdtdConsole.Instance.Output("MMLog: Remove loot failed. Player ({0}) not recognized.", _params[0]);
                return;
            }

            GameManager.Instance.World.Players.dict.TryGetValue(receiver.entityId, out EntityPlayer receiverEntity);
            if (receiverEntity == null)
            {
                SdtdConsole.Instance.Output("MMLog: Remove loot failed. Player ({0}) not found.", _params[0]);
                return;
            }

            // Each default applies both when the argument is absent and when it does not parse.
            int range = _params.Count > 1 ? MMUtils.ParseInt(_params[1], 50) : 50;
            int entityDamage = _params.Count > 2 ? MMUtils.ParseInt(_params[2], 0) : 0;
            int entityRadius = _params.Count > 3 ? MMUtils.ParseInt(_params[3], 3) : 3;
            int particleIndex = _params.Count > 4 ? MMUtils.ParseInt(_params[4], 11) : 11;
            string transactionId = _params.Count > 5 ? _params[5] : "0";

            List<EntityLootContainer> lootInRange = new List<EntityLootContainer>();

            // Candidates are gathered into a separate list before anything is removed, so no
            // removal happens while the world's entity list is being enumerated.
            foreach (Entity entity in GameManager.Instance.World.Entities.list)
            {
                EntityLootContainer lootEntity = entity as EntityLootContainer;

                // The distance is a full 3D distance that includes height, and the comparison is
                // strict: a bag exactly 50 away is kept at the default range.
                if (lootEntity != null && Vector3.Distance(entity.GetPosition(), receiverEntity.GetPosition()) < range)
                {
                    lootInRange.Add(lootEntity);
                }
            }

            // One explosion setup is shared by all bags. BlockDamage is 0, so these blasts do not
            // damage blocks.
            ExplosionData explosionData = new ExplosionData();
            explosionData.BlockTags = "";
            explosionData.BlastPower = 50;
            explosionData.BlockDamage = 0f;
            explosionData.BlockRadius = 1f;
            explosionData.EntityDamage = entityDamage;
            explosionData.EntityRadius = entityRadius;
            explosionData.ParticleIndex = particleIndex;

            // destroy all loot in range
            int destroyed = 0;
            foreach(EntityLootContainer lootEntity in lootInRange)
            {
                // Explosions go off only when the entity damage is positive. With the default of
                // 0, bags are removed silently.
                if (entityDamage > 0)
                {
                    GameManager.Instance.ExplosionServer(0, lootEntity.position, new Vector3i(lootEntity.position), Quaternion.identity, explosionData, -1, 0f, true, null);
                }
                // Each bag is first hit with 99999 damage and then explicitly removed from the
                // world with reason Killed.
                lootEntity.DamageEntity(null, 99999, true, 1f);
                GameManager.Instance.World.RemoveEntity(lootEntity.entityId, EnumRemoveEntityReason.Killed);
                // Every gathered bag is counted; neither call above returns a value to check.
                destroyed++;
            }

            // Unlike mm-pba, this result line is always printed, including when the transaction id
            // is "0".
            SdtdConsole.Instance.Output("MMRemovedLoot: {0} {1}", destroyed, transactionId);
        }
    }

    /// <summary>
    /// Command mm-rd explodes every door, secure door or block tagged as a structure support inside
    /// a box around the player's projected position. It reports how many were hit.
    /// </summary>
    public class RemoveDoors : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Remove doors around the player.";
        }

        public override string GetHelp()
        {
            return "Remove doors around the player.\n" +
                "Usage:\n" +
                "  mm-rd <PlayerId> <Dimensions> <ParticleIndex> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[]
            {
                "mm-rd",
                string.Empty
            };
        }

        /// <summary>
        /// Only the player is required. The dimensions, the particle index (default 5) and the
        /// transaction id (default "0") are optional.
        /// </summary>
        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Remove blocks failed. Invalid number of arguments.");
                return;
            }

            ClientInfo receiver = ConsoleHelper.ParseParamIdOrName(_params[0]);
            if (receiver == null)
            {
                SdtdConsole.Instance.Output("MMLog: Remove blocks failed. Player ({0}) not recognized.", _params[0]);
                return;
            }

            GameManager.Instance.World.Players.dict.TryGetValue(receiver.entityId, out EntityPlayer receiverEntity);
            if (receiverEntity == null)
            {
                SdtdConsole.Instance.Output("MMLog: Remove blocks failed. Player ({0}) not found.", _params[0]);
                return;
            }

            int xRadius = 1;
            int yHeight = 1;
            int zRadius = 1;
            if (_params.Count > 1)
            {
                // The order here is x,z,y, unlike the x,y,z order used by mm-pba. With fewer than
                // three parts, all three stay 1.
                string[] argumentList = _params[1].Split(',');
                if (argumentList.Length > 2)
                {
                    xRadius = MMUtils.ParseInt(argumentList[0], 1);
                    zRadius = MMUtils.ParseInt(argumentList[1], 1);
                    yHeight = MMUtils.ParseInt(argumentList[2], 2);
                }
            }

            int particleIndex = _params.Count > 2 ? MMUtils.ParseInt(_params[2], 5) : 5;
            string transactionId = _params.Count > 3 ? _params[3] : "0";

            World world = GameManager.Instance.World;
            // The box centre is projected half a second ahead along the player's velocity, the
            // same way as in mm-pba.
            Vector3 velocityPosition = receiverEntity.position + (receiverEntity.GetVelocityPerSecond() / 2);
            int xPosition = Utils.Fastfloor(velocityPosition.x);
            int zPosition = Utils.Fastfloor(velocityPosition.z);
            int yPosition = Utils.Fastfloor(velocityPosition.y);

            // One small explosion setup is reused for every matching cell.
            ExplosionData explosionData = new ExplosionData();
            explosionData.BlockTags = "";
            explosionData.BlastPower = 10;
            explosionData.BlockDamage = 10f;
            explosionData.BlockRadius = 1f;
            explosionData.EntityDamage = 10f;
            explosionData.EntityRadius = 1;
            explosionData.ParticleIndex = particleIndex;

            int destroyed = 0;
            // The box spans (2·xRadius+1) × (2·zRadius+1) × (2·yHeight+1) cells, so the defaults
            // cover 3×3×3 = 27 cells. The vertical range reaches yHeight below and above the
            // player.
            for (int indexX = -xRadius; indexX <= xRadius; indexX++)
            {
                int x = xPosition + indexX;

                for (int indexZ = -zRadius; indexZ <= zRadius; indexZ++)
                {
                    int z = zPosition + indexZ;
                    for (int indexY = -yHeight; indexY <= yHeight; indexY++)
                    {
                        Vector3i position = new Vector3i(x, yPosition + indexY, z);
                        BlockValue block = world.GetBlock(position);

                        if (block.Block is BlockDoor ||
                            block.Block is BlockDoorSecure ||
                            block.Block.BlockTag.Equals(BlockTags.StructureSupport))
                        {
                            // Cells whose ischild flag is set are still exploded but are not
                            // counted, so the reported total covers only non-child cells.
                            if (!block.ischild)
                            {
                                destroyed++;
                            }
                            // The blast is centred on the block's integer corner coordinates, not
                            // on the centre of the cell.
                            Vector3 blockPosition = new Vector3(position.x, position.y, position.z);
                            GameManager.Instance.ExplosionServer(0, blockPosition, position, Quaternion.identity, explosionData, -1, 0f, true, null);
                        }
                    }
                }
            }

            // The result line is always printed, whatever the transaction id.
            SdtdConsole.Instance.Output("MMRemoveDoors: {0} {1}", destroyed, transactionId);
        }
    }

    /// <summary>
    /// Command mm-ring sets off explosions at every grid offset whose floored distance from the
    /// player equals the range. This forms a ring one cell wide, placed at positions found through
    /// MMUtils.GetSpawnPosition.
    /// </summary>
    public class ExplodeRing : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Create a serires of explosions in a ring.";
        }

        public override string GetHelp()
        {
            return "Create a serires of explosions in a ring.\n" +
                "Usage:\n" +
                "  mm-ring <PlayerId> <Distance> <BlockDamage> <BlockRadius> <EntityDamage> <EntityRadius> <ParticleIndex>";
        }

        protected override string[] getCommands()
        {
            return new string[]
            {
                "mm-ring",
                string.Empty
            };
        }

        /// <summary>
        /// Only the player is required. An optional eighth argument, not listed in the help text,
        /// adds one buff action to every explosion. Nothing is printed on success.
        /// </summary>
        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Explode ring failed. Invalid number of arguments.");
                return;
            }

            ClientInfo receiver = ConsoleHelper.ParseParamIdOrName(_params[0]);
            if (receiver == null)
            {
                SdtdConsole.Instance.Output("MMLog: Remove blocks failed. Player ({0}) not recognized.", _params[0]);
                return;
            }

            GameManager.Instance.World.Players.dict.TryGetValue(receiver.entityId, out EntityPlayer receiverEntity);
            if (receiverEntity == null)
            {
                SdtdConsole.Instance.Output("MMLog: Remove blocks failed. Player ({0}) not found.", _params[0]);
                return;
            }

            // The defaults are range 8, block damage 250, block radius 2, entity damage 100,
            // entity radius 2 and particle index 10.
            int range = _params.Count > 1 ? MMUtils.ParseInt(_params[1], 8) : 8;
            int blockDamage = _params.Count > 2 ? MMUtils.ParseInt(_params[2], 250) : 250;
            int blockRadius = _params.Count > 3 ? MMUtils.ParseInt(_params[3], 2) : 2;
            int entityDamage = _params.Count > 4 ? MMUtils.ParseInt(_params[4], 100) : 100;
            int entityRadius = _params.Count > 5 ? MMUtils.ParseInt(_params[5], 2) : 2;
            int particleIndex = _params.Count > 6 ? MMUtils.ParseInt(_params[6], 10) : 10;

            string buffAction = _params.Count > 7 ? _params[7] : null;

            // Create explosions at every position on the edge of range
            Vector3 playerPosition = receiverEntity.GetPosition();
            // The loops scan the whole square from -range to range on both axes. A negative range
            // skips them entirely, and a range of 0 matches only the player's own offset.
            for (int indexX = -range; indexX <= range; indexX++)
            {
                for (int indexZ = -range; indexZ <= range; indexZ++)
                {
                    // At range 8: (8,0) gives 8 and is used; (6,6) gives √72 ≈ 8.49, which floors
                    // to 8, so it is used; (6,5) gives √61 ≈ 7.81, which floors to 7, so it is
                    // skipped; (8,5) gives √89 ≈ 9.43, so it is skipped.
                    if (Math.Floor(Math.Sqrt((indexX * indexX) + (indexZ * indexZ))) == range)
                    {
                        // Near-spawn is turned off so a failed cell is not pulled in toward the
                        // player. The point is then raised one unit above the chosen cell centre.
                        Vector3 explosionPosition = MMUtils.GetSpawnPosition(playerPosition, indexX, indexZ, false) + Vector3.up;
                        ExplosionData explosionData = new ExplosionData();
                        explosionData.BlockTags = "";
                        explosionData.BlastPower = 0;
                        explosionData.BlockDamage = blockDamage;
                        explosionData.BlockRadius = blockRadius;
                        explosionData.EntityDamage = entityDamage;
                        explosionData.EntityRadius = entityRadius;
                        explosionData.ParticleIndex = particleIndex;

                        // Without the eighth argument, BuffActions is left as the ExplosionData
                        // default.
                        if (buffAction != null)
                        {
                            explosionData.BuffActions = new List<string>();
                            explosionData.BuffActions.Add(buffAction);
                        }

                        // World.worldToBlockPos supplies the block cell that holds the explosion
                        // point.
                        GameManager.Instance.ExplosionServer(0, explosionPosition, World.worldToBlockPos(explosionPosition), Quaternion.identity, explosionData, -1, 0f, false, null);
                    }
                }
            }
        }
    }
}
