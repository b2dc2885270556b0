/*
 * Console command mm-pb drops columns of randomly chosen blocks at offsets around a player's
 * predicted position. It can also teleport the player to that position and echo what was placed
 * under a transaction id. Execute parses the arguments and resolves the player's entity.
 * GetBlockChangeInfo turns the offset list into block changes and writes a record of each
 * placement into a StringBuilder shared with Execute. GetPosition finds a standing height for each
 * column. All changes go out in a single SetBlocksRPC call before any teleport, so the teleport
 * lands among blocks that have already been sent.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MischiefMaker.Commands
{
    public class PlaceBlock : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Place blocks around the player.";
        }

        public override string GetHelp()
        {
            return "Place blocks around the player.\n" +
                "Usage:\n" + 
                " mm-pb <PlayerId> <DropOffsets> <BlockOptions> <Transform> <TeleportPlayer> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[] {
                "mm-pb",
                string.Empty
            };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            // Player, offsets and block names are required; the transform, teleport flag and
            // transaction id are optional.
            if (_params.Count < 3)
            {
                SdtdConsole.Instance.Output("MMLog: Place block failed. Invalid number of arguments.");
                return;
            }

            string playerIds = _params[0];
            string dropPositions = _params[1];
            string blockOptions = _params[2];
            int transformX = 0;
            int transformZ = 0;
            if (_params.Count > 3)
            {
                // The transform is "x,z" and is added to every drop offset, e.g. "2,-1" shifts
                // each column 2 along x and -1 along z.
                string[] transform = _params[3].Split(',');
                transformX = Common.MMUtils.ParseInt(transform[0]);
                transformZ = Common.MMUtils.ParseInt(transform[1]);
            }
            // Any value other than "0" turns the teleport on; leaving the argument out turns it
            // off.
            bool teleportPlayer = (_params.Count > 4) ? !_params[4].Equals("0") : false;
            // A transaction id of "0", which is also the default, suppresses the MMBlocks result
            // line.
            string transactionId = (_params.Count > 5) ? _params[5] : "0";

            ClientInfo player = ConsoleHelper.ParseParamIdOrName(playerIds, true, false);
            if (player == null)
            {
                SdtdConsole.Instance.Output("MMLog: Place block failed. Player ({0}) not recognized.", _params[0]);
                return;
            }

            GameManager.Instance.World.Players.dict.TryGetValue(player.entityId, out EntityPlayer playerEntity);
            if (playerEntity == null)
            {
                SdtdConsole.Instance.Output("MMLog: Place block failed. Player ({0}) not found.", _params[0]);
                return;
            }

            StringBuilder results = new StringBuilder();
            // One second of velocity is added, so blocks land where a moving player is heading
            // rather than where they stand now; the teleport below reuses this same point.
            UnityEngine.Vector3 playerPosition = playerEntity.position + playerEntity.GetVelocityPerSecond();
            GameManager.Instance.SetBlocksRPC(
                GetBlockChangeInfo(results, playerPosition, blockOptions, dropPositions, transformX, transformZ)
            );
            
            if (teleportPlayer)
            {
                Random random = new Random();
                UnityEngine.Vector3 rotation = new UnityEngine.Vector3(0, random.Next(360), 0);
                NetPackageTeleportPlayer netPackage = NetPackageManager.GetPackage<NetPackageTeleportPlayer>()
                    .Setup(playerPosition, rotation, false);
                player.SendPackage(netPackage);
            }

            if (!transactionId.Equals("0"))
            {
                // The line is the transaction id followed by the semicolon-separated
                // "name:position" records built in GetBlockChangeInfo.
                SdtdConsole.Instance.Output("MMBlocks: {0} {1}", transactionId, results.ToString());
            }
        }

        /// <summary>
        /// Returns one BlockChangeInfo per block placed and appends a matching "name:position"
        /// record to output for each one, keeping the two in the same order.
        /// </summary>
        private List<BlockChangeInfo> GetBlockChangeInfo(StringBuilder output, UnityEngine.Vector3 playerPosition, string blockTypes, string dropPositions, int transformX, int transformZ)
        {
            List<BlockValue> allBlocks = new List<BlockValue>();
            List<string> allBlockNames = new List<string>();
            foreach (string blockName in blockTypes.Split(','))
            {
                // '+' in a name is replaced by a space before lookup, e.g. "a+b" is looked up as
                // "a b"; the replaced name is also what the output reports.
                string realName = blockName.Replace("+", " ");
                allBlocks.Add(Block.GetBlockValue(realName, false));
                allBlockNames.Add(realName);
            }

            System.Random random = new System.Random();
            List<BlockChangeInfo> blockChanges = new List<BlockChangeInfo>();
            
            // Entries are ';'-separated "x,z[,height]" offsets; an entry with fewer than two parts
            // is skipped. E.g. "1,0;0,2,3" with no transform gives one block at x+1 and a
            // three-block column at z+2.
            foreach (string position in dropPositions.Split(';'))
            {
                string[] splitPosition = position.Split(',');
                if (splitPosition.Length > 1)
                {
                    int newPositionX = Common.MMUtils.ParseInt(splitPosition[0]) + transformX;
                    int newPositionZ = Common.MMUtils.ParseInt(splitPosition[1]) + transformZ;
                    int height = (splitPosition.Length > 2) ? Common.MMUtils.ParseInt(splitPosition[2], 1) : 1;
                    // The block type and its rotation (0–3) are drawn once per entry, so every
                    // block in a column is the same.
                    int blockIndex = random.Next(allBlocks.Count);
                    BlockValue nextBlock = allBlocks[blockIndex];
                    string nextBlockName = allBlockNames[blockIndex];
                    nextBlock.rotation = (byte)(random.Next(4));
                    
                    // The column's base comes from GetPosition, which searches for a standing spot
                    // at that x,z.
                    Vector3i nextPosition = GetPosition(playerPosition, newPositionX, newPositionZ);
                    for (int i = 0; i < height; i++)
                    {
                        blockChanges.Add(new BlockChangeInfo(nextPosition, nextBlock, false, false));
                        if (output.Length > 0)
                        {
                            output.Append(";");
                        }
                        output.Append(nextBlockName).Append(":").Append(nextPosition.ToStringNoBlanks());
                        // Each pass moves one block higher, so a height of 3 fills base y, y+1 and
                        // y+2.
                        nextPosition.y++;
                    }
                }
            }

            return blockChanges;
        }

        /// <summary>
        /// Scans downward for a movement-blocking block with a non-blocking block above it. The
        /// scan runs from one above the player's y to nine below, and the spot above the first
        /// match is returned. E.g. a player at y=40 standing on solid ground at 39 gets 40. If
        /// nothing matches in that window, it starts from terrain height and climbs while the block
        /// there collides, stopping at 250.
        /// </summary>
        private static Vector3i GetPosition(UnityEngine.Vector3 position, int xOffset, int zOffset)
        {
            World world = GameManager.Instance.World;
            int startAtY = (int)position.y;
            // Fastfloor puts negative x and z in the correct block, e.g. -0.5 maps to -1, where an
            // int cast would give 0.
            int startAtX = Utils.Fastfloor(position.x);
            int startAtZ = Utils.Fastfloor(position.z);
            Vector3i blockPosition = new Vector3i(startAtX + xOffset, startAtY, startAtZ + zOffset);
            // Its y is overwritten on every pass; only x and z matter here.
            Vector3i blockPositionUp = new Vector3i(startAtX + xOffset, startAtY, startAtZ + zOffset);
            for (int i = 1; i > -10; i--)
            {
                blockPosition.y = startAtY + i;
                blockPositionUp.y = startAtY + i + 1;
                BlockValue block = world.GetBlock(blockPosition);
                BlockValue blockUp = world.GetBlock(blockPositionUp);
                Block blockType = Block.list[block.type];
                Block blockUpType = Block.list[blockUp.type];
                if (blockType.IsCollideMovement && !blockUpType.IsCollideMovement)
                {
                    return blockPositionUp;
                }
            }
            blockPosition.y = GameManager.Instance.World.GetTerrainHeight(blockPosition.x, blockPosition.z);
            BlockValue block2 = world.GetBlock(blockPosition);
            Block block2Type = Block.list[block2.type];
            // The climb stops at y 250 even if the block there still collides.
            while (block2Type.IsCollideMovement && blockPosition.y < 250)
            {
                blockPosition.y++;
                block2 = world.GetBlock(blockPosition);
                block2Type = Block.list[block2.type];
            }

            return blockPosition;
        }
    }
}
