/*
 * Sets a box of blocks under a player to air and can then teleport the player to the bottom of the
 * hole. The box is centred where the player will be half a second later at the current velocity.
 * For each column of a (2x+1) by (2z+1) grid, the scan goes down past air to the first solid
 * block. From there it clears that layer and the next `height` layers. All changes are sent in one
 * network update, and the count is printed on an MMBlock line.
 */
using MischiefMaker.Common;
using System.Collections.Generic;
using UnityEngine;

namespace MischiefMaker.Commands
{
    public class RemoveBlocksBelow : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Removes a square of blocks directly below the player.";
        }

        public override string GetHelp()
        {
            return "Removes a square of blocks directly below the player.\n" +
                   "Usage:\n" +
                   "  mm-rbb <PlayerId> <Dimensions>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-rbb", string.Empty };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Remove blocks failed. Invalid number of arguments.");
                return;
            }

            ClientInfo clientInfo = ConsoleHelper.ParseParamIdOrName(_params[0]);
            if (clientInfo == null)
            {
                SdtdConsole.Instance.Output("MMLog: Remove blocks failed. Player ({0}) not recognized.", _params[0]);
                return;
            }

            GameManager.Instance.World.Players.dict.TryGetValue(clientInfo.entityId, out EntityPlayer playerEntity);
            if (playerEntity == null)
            {
                SdtdConsole.Instance.Output("MMLog: Remove blocks failed. Player ({0}) not found.", _params[0]);
                return;
            }

            // Defaults give a 3 by 3 grid of columns, each cleared three layers deep from its
            // first solid block.
            int xEastWest = 1, zNorthSouth = 1, height = 2;
            if (_params.Count > 1)
            {
                string[] values = _params[1].Split(',');
                // Dimensions apply only when all three comma-separated values are present;
                // otherwise all three defaults stand.
                if (values.Length > 2)
                {
                    xEastWest = values[0].ParseInt(1);
                    zNorthSouth = values[1].ParseInt(1);
                    height = values[2].ParseInt(2);
                }
            }

            bool teleportPlayer = false;
            if (_params.Count > 2)
            {
                // Only the exact string "1" enables the teleport.
                teleportPlayer = _params[2].Equals("1");
            }

            World world = GameManager.Instance.World;

            // Velocity is per second, so halving it looks half a second ahead: moving 4 units per
            // second east shifts the centre 2 units east.
            Vector3 pos = playerEntity.position + playerEntity.GetVelocityPerSecond() / 2;

            int y0 = Utils.Fastfloor(pos.y);
            int x0 = Utils.Fastfloor(pos.x);
            int z0 = Utils.Fastfloor(pos.z);

            List<BlockChangeInfo> blockChangeInfos = new List<BlockChangeInfo>();

            // Loop over a square from the player's tootsies.
            for (int col = -xEastWest; col <= xEastWest; col++)
            {
                for (int row = -zNorthSouth; row <= zNorthSouth; row++)
                {
                    int remainingHeight = height;
                    bool foundTerrain = false;
                    // Stops above y = 1, so layers 1 and 0 are never touched.
                    for (int y = y0; y > 1; y--)
                    {
                        // The counter drops on every layer after the first solid one, air
                        // included. With height 2 the scan clears from the first solid layer y
                        // through y-2, then breaks at y-3.
                        if (foundTerrain && (remainingHeight -= 1) < 0)
                        {
                            // Records the lowest cleared layer as the teleport height. pos.y is
                            // shared by all columns, so the last column to break sets it.
                            pos.y = y + 1;
                            break;
                        }

                        Vector3i blockPos = new Vector3i(x0 + col, y, z0 + row);
                        BlockValue block = world.GetBlock(blockPos);

                        if (!block.Equals(BlockValue.Air))
                        {
                            foundTerrain = true;

                            // Clearing a child of a multi-block also clears its parent, but only
                            // when the parent is a root of the same block type. The parent is set
                            // directly on the first chunk cluster and is not counted in
                            // blockChangeInfos.
                            if (block.Block.isMultiBlock && block.ischild)
                            {
                                Vector3i parentPos = block.Block.multiBlockPos.GetParentPos(blockPos, block);
                                BlockValue pvBlock = world.GetBlock(parentPos);
                                if (!pvBlock.ischild && pvBlock.type == block.type)
                                {
                                    world.ChunkClusters[0].SetBlock(parentPos, BlockValue.Air, false, false);
                                }
                            }

                            // Removing a land claim block also drops its registration from the
                            // persistent player data.
                            if (block.Block.IndexName == "lpblock")
                            {
                                GameManager.Instance.persistentPlayers.RemoveLandProtectionBlock(blockPos);
                            }

                            Chunk chunk = world.GetChunkFromWorldPos(blockPos.x, blockPos.y, blockPos.z) as Chunk;
                            if (world.GetTerrainHeight(blockPos.x, blockPos.z) > blockPos.y && chunk != null)
                            {
                                // & 15 gives the position within a 16-wide chunk, so world x 37
                                // becomes 5; the column's terrain height is lowered to this block.
                                chunk.SetTerrainHeight(blockPos.x & 15, blockPos.z & 15, (byte)blockPos.y);
                            }

                            blockChangeInfos.Add(new BlockChangeInfo(blockPos, BlockValue.Air, false, false));
                        }
                    }
                }
            }

            // Kick off the network update
            if (blockChangeInfos.Count > 0)
            {
                // One RPC carries every change, rather than one per block.
                world.SetBlocksRPC(blockChangeInfos);
            }

            if (teleportPlayer)
            {
                // A player riding something is detached first, so the teleport moves the player
                // alone.
                if (playerEntity != null && playerEntity.AttachedToEntity != null)
                {
                    playerEntity.SendDetach();
                    playerEntity.AttachedToEntity = null;
                }

                // Random yaw from 0 to 359 degrees.
                int y = new System.Random().Next(360);
                Vector3 rotation = new Vector3(0f, y, 0f);
                // x and z keep the projected, unfloored position, while y is the lowest cleared
                // layer recorded above.
                clientInfo.SendPackage(NetPackageManager.GetPackage<NetPackageTeleportPlayer>().Setup(pos, rotation, false));
            }

            // The count covers only blocks in the change list, excluding multi-block parents
            // cleared directly.
            SdtdConsole.Instance.Output("MMBlock: {0}", blockChangeInfos.Count);
        }
    }
}
