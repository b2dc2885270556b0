/*
 * Runs the mm- console commands on a world loaded from the sample data and checks the blocks,
 * entities and persistent player data they leave, the output lines they return and the lines they
 * write to the log. Each test first calls StandIn.Start so that it works on a freshly loaded world
 * rather than on the changes of an earlier test. StandIn.Run executes one command line and returns
 * its output lines, and StandIn.Logged returns the log lines that match a given text. Explosions,
 * teleports and other messages to clients show up only in the log, so the tests check for them
 * there.
 */
using UnityEngine;
using Xunit;

namespace MischiefMaker.Tests
{
    public class BlockCommandTests
    {
        /// <summary>
        /// This reads GameManager.Instance on each access because loading a world file replaces the
        /// GameManager, so a cached World would still point at the previous test's world.
        /// </summary>
        private static World World
        {
            get { return GameManager.Instance.World; }
        }

        /// <summary>
        /// Cells that were never set fall back, through World.GetBlock, to the ground block at or
        /// below the terrain height and to air above it.
        /// </summary>
        private static string BlockAt(int x, int y, int z)
        {
            return World.GetBlock(x, y, z).Block.blockName;
        }

        [Fact]
        public void PlaceBlockSetsBlocksOnTheGroundAndCanTeleportThePlayer()
        {
            StandIn.Start();

            // In the second offset, the third number stacks two blocks in one column, at heights
            // 41 and 42.
            Assert.Equal(new[] { "MMBlocks: pb1 woodBlock:3,41,0;woodBlock:4,41,0;woodBlock:4,42,0" }, StandIn.Run("mm-pb 171 3,0;4,0,2 woodBlock 0,0 1 pb1"));
            // The cobblestone lands at 42 on top of the wood placed at 3,41,0 just before, so
            // placement starts above the highest block in the column, since World.GetHeight counts
            // placed blocks.
            Assert.Equal(new[] { "MMBlocks: pb2 cobblestone:3,42,0" }, StandIn.Run("mm-pb 171 2,1 cobblestone 1,-1 0 pb2"));

            Assert.Equal(new[] { "woodBlock", "woodBlock", "woodBlock", "cobblestone" }, new[] { BlockAt(3, 41, 0), BlockAt(4, 41, 0), BlockAt(4, 42, 0), BlockAt(3, 42, 0) });
            // Two commands ran but only one teleport is logged: the first passed 1 in the position
            // where the second passed 0.
            Assert.StartsWith("NetPackageTeleportPlayer to Alice (171): position (0.5, 41.0, 0.5)", Assert.Single(StandIn.Logged("NetPackageTeleportPlayer")));
        }

        [Fact]
        public void PlaceBlockAboveFillsOnlyAir()
        {
            StandIn.Start();

            Assert.Equal(new[] { "MMBlocks: pa1 woodBlock:0,44,0;woodBlock:0,45,0" }, StandIn.Run("mm-pba 171 woodBlock 0,3,0,2 pa1"));
            // Cells 44 and 45 were filled by pa1, so the single cobblestone goes to 46, the next
            // air cell.
            Assert.Equal(new[] { "MMBlocks: pa2 cobblestone:0,46,0" }, StandIn.Run("mm-pba 171 cobblestone 0,3,0,1 pa2"));

            Assert.Equal(new[] { "woodBlock", "woodBlock", "cobblestone" }, new[] { BlockAt(0, 44, 0), BlockAt(0, 45, 0), BlockAt(0, 46, 0) });
        }

        [Fact]
        public void RemoveBlocksBelowDigsAPitAndDropsTheLandClaimInIt()
        {
            StandIn.Start();

            Assert.Equal(new[] { "MMBlock: 27" }, StandIn.Run("mm-rbb 171 1,1,2"));

            // The pit is cleared down to 38 and stops there, leaving terrain dirt at 37.
            Assert.Equal(new[] { "air", "air", "air", "terrDirt" }, new[] { BlockAt(1, 41, 1), BlockAt(0, 40, 0), BlockAt(0, 38, 0), BlockAt(0, 37, 0) });
            Assert.Equal(new[] { "air", "air" }, new[] { BlockAt(1, 41, -1), BlockAt(1, 42, -1) });
            // The land claim block at 1,41,1 lay inside the pit, so its entry in the claim map is
            // removed along with the block.
            Assert.DoesNotContain(new Vector3i(1, 41, 1), GameManager.Instance.persistentPlayers.m_lpBlockMap.Keys);
            Assert.Empty(StandIn.Logged("NetPackageTeleportPlayer"));
        }

        [Fact]
        public void RemoveBlocksBelowTakesADoorsParentWithItsChildAndDropsThePlayerIn()
        {
            StandIn.Start();
            // Setting a multi-block parent also fills the child cells above it, so the door here
            // occupies 41 and the cell at 42 checked below.
            World.SetBlockRPC(0, new Vector3i(5, 41, 5), Block.GetBlockValue("doorSecure"));
            World.Players.dict[171].position = new Vector3(5.5f, 43, 5.5f);

            // Removing the parent at 41 also clears its child at 42 through World.SetBlock, and
            // the player standing above, at 43, is teleported down to 41.
            Assert.Equal(new[] { "MMBlock: 1" }, StandIn.Run("mm-rbb 171 0,0,1 1"));

            Assert.Equal(new[] { "air", "air", "terrDirt" }, new[] { BlockAt(5, 42, 5), BlockAt(5, 41, 5), BlockAt(5, 40, 5) });
            Assert.StartsWith("NetPackageTeleportPlayer to Alice (171): position (5.5, 41.0, 5.5)", Assert.Single(StandIn.Logged("NetPackageTeleportPlayer")));
        }

        [Fact]
        public void RemoveDoorsBlowsAwayDoorsAndSupportsInTheBoxCountingParents()
        {
            StandIn.Start();
            World.SetBlockRPC(0, new Vector3i(0, 44, 0), Block.GetBlockValue("woodSupport"));
            World.SetBlockRPC(0, new Vector3i(0, 45, 0), Block.GetBlockValue("woodSupport"));

            // Only parent cells count and each gets one explosion, so two-cell doors are not
            // counted twice.
            Assert.Equal(new[] { "MMRemoveDoors: 4 rd1" }, StandIn.Run("mm-rd 171 1,1,3 5 rd1"));

            Assert.Equal(4, StandIn.Logged("Explosion").Count);
            Assert.Equal(new[] { "air", "air", "air", "air", "air", "air" }, new[] { BlockAt(1, 41, -1), BlockAt(1, 42, -1), BlockAt(-1, 41, -1), BlockAt(-1, 42, -1), BlockAt(-1, 41, 1), BlockAt(0, 44, 0) });
            // The support at 45 lies outside the box and stays, while the one at 44, inside the
            // box, is removed.
            Assert.Equal(new[] { "keystoneBlock", "woodSupport" }, new[] { BlockAt(1, 41, 1), BlockAt(0, 45, 0) });
            // A second run in the same box finds nothing, because each explosion was asked to
            // remove its block.
            Assert.Equal(new[] { "MMRemoveDoors: 0 rd2" }, StandIn.Run("mm-rd 171 1,1,3 5 rd2"));
            Assert.Contains("Explosion at (0.0, 44.0, 0.0) (block 0,44,0) to all: blast 10, block damage 10 radius 1, entity damage 10 radius 1, particle 5", Log.Lines);
        }

        [Fact]
        public void RingExplodesAllAroundThePlayer()
        {
            StandIn.Start();

            StandIn.Run("mm-ring 171 8 250 2 100 2 10 buffX");

            List<string> explosions = StandIn.Logged("Explosion");
            // The expected count is the number of integer x,z offsets from -8 to 8 whose floored
            // distance from the centre is exactly 8, which makes a ring one block wide.
            Assert.Equal(Enumerable.Range(-8, 17).Sum(x => Enumerable.Range(-8, 17).Count(z => Math.Floor(Math.Sqrt(x * x + z * z)) == 8)), explosions.Count);
            Assert.All(explosions, line => Assert.EndsWith("to all: blast 0, block damage 250 radius 2, entity damage 100 radius 2, particle 10, buffs buffX", line));
        }

        [Fact]
        public void RemoveLootKillsAndRemovesTheContainersInRange()
        {
            StandIn.Start();
            // Removing vehicle 301 first drops its loot as container 403, which lies outside the
            // range given to mm-rl and must survive it.
            StandIn.Run("mm-rv 301 v0");

            // Only container 402 is in range: it is killed, logged as killed, removed from the
            // world and exploded at its position.
            Assert.Equal(new[] { "MMRemovedLoot: 1 rl1" }, StandIn.Run("mm-rl 171 10 20 3 11 rl1"));

            Assert.Null(World.GetEntity(402));
            Assert.Contains("Entity Backpack 402 killed", Log.Lines);
            Assert.Single(StandIn.Logged("Explosion at (3.5, 41.0, 6.5)"));
            Assert.IsType<EntityLootContainer>(World.GetEntity(403));
        }

        [Fact]
        public void ClearBedrollRemovesTheBlockAndThePlayersBedroll()
        {
            StandIn.Start();

            Assert.Equal(new[] { "MMClear: c1 -4,41,2" }, StandIn.Run("mm-cb 171 c1"));

            Assert.Equal("air", BlockAt(-4, 41, 2));
            Assert.False(GameManager.Instance.persistentPlayers.GetPlayerDataFromEntityID(171).HasBedrollPos);
            // By name this finds Alice's bedroll already cleared by c1, so it reports 0.
            Assert.Equal(new[] { "MMClear: c2 0" }, StandIn.Run("mm-cb Alice c2"));
        }

        [Fact]
        public void LandClaimListsOnePlayersClaimsOrAll()
        {
            StandIn.Start();

            // Without a name, the claims of all players are listed as id:position, joined by
            // semicolons.
            Assert.Equal(new[] { "MMLandClaim: 171:1,41,1;172:70,41,30" }, StandIn.Run("mm-landclaim"));
            Assert.Equal(new[] { "MMLandClaim: 172:70,41,30" }, StandIn.Run("mm-landclaim Bob"));
        }

        [Fact]
        public void RemoveVehicleDetachesTheRiderDropsTheLootAndExplodes()
        {
            StandIn.Start();

            // Removing a vehicle returns no output line, so its effects are checked in the world
            // and the log.
            Assert.Empty(StandIn.Run("mm-rv 301 v1 10"));

            Assert.Null(World.GetEntity(301));
            Assert.Null(World.Players.dict[172].AttachedToEntity);
            Assert.Equal("Detach Bob (172) from vehicleMinibike (301) to all", Assert.Single(StandIn.Logged("Detach")));
            Assert.Single(StandIn.Logged("NetPackageTeleportPlayer to Bob (172)"));
            EntityLootContainer loot = Assert.IsType<EntityLootContainer>(World.GetEntity(403));
            // The vehicle's bag becomes the content of the new loot container, keeping the counts
            // and the quality.
            Assert.Equal(new[] { "25x resourceWood", "1x gunPistol quality 3" }, loot.content.Select(stack => stack.ToString()));
            Assert.StartsWith("Explosion at (60.5, 41.0, 20.5) (block 60,41,20) to all: blast 100, block damage 10 radius 5", Assert.Single(StandIn.Logged("Explosion")));

            // An id of -1 removes every vehicle in the world.
            Assert.Empty(StandIn.Run("mm-rv -1 v2"));
            Assert.Empty(World.Entities.list.OfType<EntityVehicle>());
        }

        [Fact]
        public void DamageVehicleDestroysVehiclesOnly()
        {
            StandIn.Start();

            Assert.Equal(new[] { "MMDamageVehicle: t7 vehicleMinibike" }, StandIn.Run("mm-dv 301 50 t7"));
            Assert.True(World.GetEntity(301).IsDead());
            // A known entity that is not a vehicle gives an error naming its class, and the entity
            // stays alive.
            Assert.Equal(new[] { "MMError: t8 Entity (201) is not a vehicle: " + EntityClass.FromString("zombieBoe") }, StandIn.Run("mm-dv 201 50 t8"));
            Assert.True(World.GetEntity(201).IsAlive());
            // An unknown id gives the same error with empty text after the colon.
            Assert.Equal(new[] { "MMError: t9 Entity (999) is not a vehicle: " }, StandIn.Run("mm-dv 999 50 t9"));
        }

        [Fact]
        public void SetFuelSetsTheShareOfTheMaximumWhereThereIsAnEngine()
        {
            StandIn.Start();

            Assert.Equal(new[] { "MMSetFuel: f1 success vehicleMinibike" }, StandIn.Run("mm-sf 301 50 f1"));
            // 50 percent of the maximum of 1000 gives 500, and the new fuel level is synced to all
            // clients.
            Assert.Equal(500, ((EntityVehicle)World.GetEntity(301)).GetVehicle().fuel);
            Assert.Equal(new[] { "NetPackageVehicleDataSync to all: vehicleMinibike (301) fuel 500 of 1000" }, StandIn.Logged("NetPackageVehicleDataSync"));

            // The bicycle reports failed, naming its class in the same way a success does.
            Assert.Equal(new[] { "MMSetFuel: f2 failed vehicleBicycle" }, StandIn.Run("mm-sf 302 50 f2"));
        }
    }
}
