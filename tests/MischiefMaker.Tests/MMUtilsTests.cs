using MischiefMaker.Common;
using UnityEngine;
using Xunit;

namespace MischiefMaker.Tests
{
    public class MMUtilsTests
    {
        [Fact]
        public void SpawnPositionSearchFindsOpenGroundNearTheTarget()
        {
            World world = StandIn.FlatWorld();
            Vector3 player = new Vector3(0, 41, 0);

            // Open ground: the first cell above the terrain at the offset.
            Assert.Equal(new Vector3(5.5f, 41.5f, 0.5f), player.GetSpawnPosition(5, 0, true));

            // A wall at the offset: the search falls back to a point nearer the player...
            for (int y = 41; y <= 60; y++)
            {
                world.SetBlockRPC(0, new Vector3i(5, y, 0), Block.GetBlockValue("woodBlock"));
            }
            Assert.Equal(new Vector3(4.5f, 41.5f, 0.5f), player.GetSpawnPosition(5, 0, true));

            // ...or, without that fallback, climbs to the top of the wall.
            Assert.Equal(new Vector3(5.5f, 61.5f, 0.5f), player.GetSpawnPosition(5, 0, false));
        }

        [Fact]
        public void MobsNeedFloorAndTwoFreeCells()
        {
            World world = StandIn.FlatWorld();
            Assert.True(MMUtils.CanMobsSpawnAtPos(world, 3, 41, 3));
            Assert.False(MMUtils.CanMobsSpawnAtPos(world, 3, 42, 3));
            Assert.False(MMUtils.CanMobsSpawnAtPos(world, 3, 40, 3));

            world.SetBlockRPC(0, new Vector3i(3, 42, 3), Block.GetBlockValue("woodBlock"));
            Assert.False(MMUtils.CanMobsSpawnAtPos(world, 3, 41, 3));

            // A door is no solid space: it doesn't block the cell.
            world.SetBlockRPC(0, new Vector3i(3, 42, 3), Block.GetBlockValue("doorWood"));
            Assert.True(MMUtils.CanMobsSpawnAtPos(world, 3, 41, 3));
        }

        [Fact]
        public void DirectionAndOffsetForStandingWalkingAndRiding()
        {
            double facing = 0f.ConvertRotation();
            Assert.Equal(Math.PI / 2, facing, 6);

            // Standing: four units along the facing.
            Tuple<double, double> standing = facing.GetDirectionAndOffset(new Vector3(0.1f, 0, 0.1f), false);
            Assert.Equal(facing, standing.Item1, 6);
            Assert.Equal(4, standing.Item2, 6);

            // Walking slowly north-east while facing north: at least three units ahead, plus one
            // second of the motion.
            Tuple<double, double> walking = facing.GetDirectionAndOffset(new Vector3(1, 0.5f, 1), false);
            Assert.Equal(Math.Atan2(4, 1), walking.Item1, 6);
            Assert.Equal(Math.Sqrt(17), walking.Item2, 6);

            // Riding: two seconds of the vehicle's travel, whatever the facing.
            Tuple<double, double> riding = facing.GetDirectionAndOffset(new Vector3(5, 0, 5), true);
            Assert.Equal(Math.PI / 4, riding.Item1, 6);
            Assert.Equal(Math.Sqrt(200), riding.Item2, 6);
        }
    }
}
