/*
 * Runs the mod's entity console commands through StandIn.Run and checks two things: the answer
 * lines, and what changed in the world (positions, attack targets, removals, deaths and log
 * lines). Every test first calls StandIn.Start, so the fixed ids asserted here come from the
 * loaded world. These are players 171 and 172, world entities from 201 up, and new entities
 * numbered from 403. The helpers read results back through GameManager.Instance.World, and Spawned
 * turns an answer's code:id list into the living entities it names.
 */
using MischiefMaker.Common;
using UnityEngine;
using Xunit;

namespace MischiefMaker.Tests
{
    public class EntityCommandTests
    {
        /// <summary>
        /// Read through GameManager.Instance on every access, so it follows whichever world the
        /// most recent start left there.
        /// </summary>
        private static World World
        {
            get { return GameManager.Instance.World; }
        }

        /// <summary>
        /// An id whose entity is not an EntityAlive throws InvalidCastException. A missing id gives
        /// null, which the cast passes through.
        /// </summary>
        private static EntityAlive Alive(int id)
        {
            return (EntityAlive)World.GetEntity(id);
        }

        /// <summary>
        /// The entities named in an "MMSpawn: code:id,... tid" answer.
        /// </summary>
        private static List<EntityAlive> Spawned(string answer)
        {
            // For "MMSpawn: zombieBoe:403,animalBear:405 s1", the space split gives the list as
            // item 1, and each entry's part after ':' is parsed and looked up. An answer with an
            // empty list throws, so only answers that name entities go through here.
            return answer.Split(' ')[1].Split(',').Select(entry => Alive(int.Parse(entry.Split(':')[1]))).ToList();
        }

        /// <summary>
        /// Each row gives the mode argument, the inclusive distance range from player 171 that
        /// every spawned entity must fall in, and whether its yaw must match the direction toward
        /// that player. "7@10,40,40" is the only row not checked for facing.
        /// </summary>
        [Theory]
        [InlineData("0", 1, 9, true)]
        [InlineData("1", 3, 9, true)]
        [InlineData("2", 2, 5, true)]
        [InlineData("3", 2, 8, true)]
        [InlineData("4", 5, 9, true)]
        [InlineData("5@4", 4, 16, true)]
        [InlineData("6@30", 28, 32, true)]
        [InlineData("7@10,40,40", 43, 49, false)]
        public void SpawnEntityInEveryMode(string mode, float nearest, float farthest, bool facesPlayer)
        {
            StandIn.Start();
            // Without this mm-up, the same spawn is refused with error 1001, as the refusal test
            // shows.
            StandIn.Run("mm-up 171:me");
            EntityPlayer alice = World.Players.dict[171];

            // zombieBoe:2 yields two zombieBoe and the bare animalBear one, so three entities come
            // back. Assert.Single also requires exactly one output line.
            string answer = Assert.Single(StandIn.Run("mm-se 171 zombieBoe:2,animalBear 1 " + mode + " s1"));

            // New ids follow the order the codes were listed, and the trailing tag s1 is echoed
            // last.
            Assert.Equal("MMSpawn: zombieBoe:403,zombieBoe:404,animalBear:405 s1", answer);
            foreach (EntityAlive entity in Spawned(answer))
            {
                // InRange includes both ends, so for row "0" each entity must be between 1 and 9
                // units from the player.
                Assert.InRange(Vector3.Distance(entity.position, alice.position), nearest, farthest);
                Assert.Same(alice, entity.attackTarget);
                if (facesPlayer)
                {
                    // Only yaw is compared, to three decimal places.
                    Assert.Equal(alice.position.GetDirectionFacingPlayer(entity.position).y, entity.rotation.y, 3);
                }
            }
        }

        [Fact]
        public void SpawnEntityRefusesUnknownPlayerUnbuffedPlayerAndUnknownCode()
        {
            StandIn.Start();
            Assert.Equal(new[] { "MMError: s1 1000 Carol" }, StandIn.Run("mm-se Carol zombieBoe 1 1 s1"));
            // Player 171 exists but has not been through mm-up, which gives 1001 rather than 1000.
            Assert.Equal(new[] { "MMError: s2 1001 Invalid parameters" }, StandIn.Run("mm-se 171 zombieBoe 1 1 s2"));
            StandIn.Run("mm-up 171:me");
            // Once the player is set up, only the unknown code is left to fail; the error gives
            // 1002 and the code itself.
            Assert.Equal(new[] { "MMError: s3 1002 zombieNobody" }, StandIn.Run("mm-se 171 zombieNobody 1 1 s3"));
            // The count is read after three refusals, so a refused command that still spawned
            // something would fail here.
            Assert.Equal(13, World.Entities.list.Count);
        }

        [Fact]
        public void SpawnEntityAheadOfTheVehicleThePlayerRides()
        {
            StandIn.Start();
            StandIn.Run("mm-up 172:we");
            Vector3 bob = World.Players.dict[172].position;

            // The minibike goes 4 a second along x: spawns land two seconds or more ahead of it.
            foreach (EntityAlive entity in Spawned(StandIn.Run("mm-se Bob zombieBoe:3 1 1 r1")[0]))
            {
                // Only the x offset is bounded from below, so a spawn beside or behind the rider
                // fails; z within ±3 keeps it on the line of travel.
                Assert.InRange(entity.position.x - bob.x, 7, 14);
                Assert.InRange(entity.position.z - bob.z, -3, 3);
            }
        }

        [Fact]
        public void SpawnScoutsAroundThePlayerOrALocationUnlessTheCheckedEntityIsTooFar()
        {
            StandIn.Start();
            Vector3 alice = World.Players.dict[171].position;

            // Checked entity 201 passes, so one scout spawns. The '+' in Scout+Spawner comes back
            // as a space in spawnByName.
            EntityAlive scout = Assert.Single(Spawned(Assert.Single(StandIn.Run("mm-spawnscouts 171 201:100 20 \"\" ZombiesAll t1 Scout+Spawner"))));
            Assert.Equal("zombieBoe", scout.EntityName);
            Assert.Equal("Scout Spawner", scout.spawnByName);
            // The band allows 1.5 either side of 20, the third argument.
            Assert.InRange(Vector3.Distance(scout.position, alice), 18.5f, 21.5f);

            EntityAlive animal = Assert.Single(Spawned(StandIn.Run("mm-spawnscouts 171 0 10 15,100,100 AnimalsAll t2")[0]));
            Assert.Equal("animalBear", animal.EntityName);
            // The location argument moves the centre off the player: the distance is measured from
            // (100, 41, 100).
            Assert.InRange(Vector3.Distance(animal.position, new Vector3(100, 41, 100)), 23.5f, 26.5f);

            // Entity 205 fails the distance check, so nothing spawns and the only output is a log
            // line.
            Assert.StartsWith("MMLog: Spawn scouts entity failed. Entity (205) too far away", Assert.Single(StandIn.Run("mm-spawnscouts 171 205:100 20")));
            // Two more than the 13 the refusal test counts, one for each successful spawn above.
            Assert.Equal(15, World.Entities.list.Count);
        }

        [Fact]
        public void PullMovesAwakeEnemiesToThePlayerAndSpawnsUpToTheCount()
        {
            StandIn.Start();
            EntityPlayer alice = World.Players.dict[171];
            Vector3 asleep = Alive(203).position;

            // Sleeping 203 is not in the list. Awake 201, 202 and 205 are moved, and two new
            // entities bring the total to 5, the count argument.
            Assert.Equal(new[] { "MMPull: 201,202,205,zombieBoe:403,zombieJoe:404 p1" }, StandIn.Run("mm-pull 171 0 5 p1"));

            Assert.Contains("MMNotifyPull: 201,202,205,zombieBoe:403,zombieJoe:404 p1", Log.Lines);
            foreach (int id in new[] { 201, 202, 205, 403, 404 })
            {
                Assert.InRange(Vector3.Distance(Alive(id).position, alice.position), 4, 15);
            }
            Assert.Same(alice, Alive(205).attackTarget);
            // Exact position equality shows the sleeping entity was left where it was.
            Assert.Equal(asleep, Alive(203).position);
        }

        [Fact]
        public void AutoPullMovesFarEnemiesAheadOfTheirPlayerAndDropsTheRest()
        {
            StandIn.Start();

            // 202 and 205 are pulled and reported. 206, 999 and 302 go into a separate removal
            // answer, and 201 appears in neither.
            Assert.Equal(
                new[] { "MMAutoPull: a1 171:202;172:205", "MMRemoveAutoPull: a1 206,999,302" },
                StandIn.Run("mm-autopull 171:201,202,206,999;172:205,302 20 a1"));

            // 201 sits at the position where the teleport test finds it, showing it was not moved.
            Assert.Equal(new Vector3(10.5f, 41, 10.5f), Alive(201).position);
            Assert.InRange(Vector3.Distance(Alive(202).position, World.Players.dict[171].position), 2, 15);
            // Player 172 rides the minibike moving along x, so 205 lands ahead of it on that axis
            // and is then set to target that player.
            Assert.InRange(Alive(205).position.x - World.Players.dict[172].position.x, 6, 17);
            Assert.Same(World.Players.dict[172], Alive(205).attackTarget);

            // A connected player with no entity in the world is skipped; the others are pulled.
            StandIn.Run("mm-de 171");
            // The group for 171 fails with a log line, yet the group for 172 still runs and is
            // answered.
            Assert.Equal(
                new[] { "MMLog: Autopull action failed. Player (171) not found.", "MMAutoPull: a2 172:203" },
                StandIn.Run("mm-autopull 171:202;172:203 20 a2"));
        }

        [Fact]
        public void ReplaceEntityPutsTheNewKindInPlaceOfEachLiveMatch()
        {
            StandIn.Start();
            Vector3 stag = Alive(207).position;

            // The patterns zombie and animalStag match 201, 202, 203 and 207. Each one becomes a
            // bear, 403 to 406, in that order.
            Assert.Equal(
                new[] { "MMSpawn: animalBear:403,animalBear:404,animalBear:405,animalBear:406 r1" },
                StandIn.Run("mm-re zombie,animalStag animalBear 171 r1"));

            Assert.All(new[] { 201, 202, 203, 207 }, id => Assert.Null(World.GetEntity(id)));
            // 406 stands exactly where the stag stood, so each replacement spawns in place of the
            // entity it replaces.
            Assert.Equal(stag, Alive(406).position);
            Assert.Same(World.Players.dict[171], Alive(406).attackTarget);
            // Dead 204 is not replaced and stays dead.
            Assert.True(World.GetEntity(204).IsDead());
        }

        [Fact]
        public void ResurrectBringsDeadEnemiesBackAsNewEntities()
        {
            StandIn.Start();
            Vector3 corpse = Alive(204).position;

            // With 204 in the third argument, nothing is spawned and the empty list leaves two
            // spaces before the tag. With that argument empty, corpse 204 comes back as 403.
            Assert.Equal(new[] { "MMSpawn:  s0" }, StandIn.Run("mm-res 171 \"\" 204 s0"));
            Assert.Equal(new[] { "MMSpawn: zombieBoe:403 s1" }, StandIn.Run("mm-res 171 \"\" \"\" s1"));

            Assert.Null(World.GetEntity(204));
            Assert.True(Alive(403).IsAlive());
            // The new entity takes the corpse's exact position, and the corpse itself is removed.
            Assert.Equal(corpse, Alive(403).position);
            Assert.Same(World.Players.dict[171], Alive(403).attackTarget);
        }

        [Fact]
        public void RebirthRemovesAwakeEnemiesButTheExcluded()
        {
            StandIn.Start();

            // Only awake 205 is removed and reported, with its code. Excluded 201 and the rest of
            // 201 to 204 all remain.
            Assert.Equal(new[] { "MMRebirth: rb1 animalBear:205" }, StandIn.Run("mm-rebirth zombieJoe 201 rb1"));

            Assert.Null(World.GetEntity(205));
            Assert.All(new[] { 201, 202, 203, 204 }, id => Assert.NotNull(World.GetEntity(id)));
        }

        [Fact]
        public void KillAllKillsTheWeakestShareAndClearsCorpses()
        {
            StandIn.Start();

            // The answer echoes 50 and lists the killed sorted by code, not by id, as 203 coming
            // before 201 shows.
            Assert.Equal(
                new[] { "MMKillAll: k1 50 zombieArlene:203,zombieBoe:201,zombieJoe:202" },
                StandIn.Run("mm-killall 50 animalRabbit k1"));

            Assert.Equal(
                new[] { "Entity zombieArlene 203 killed", "Entity zombieBoe 201 killed", "Entity zombieJoe 202 killed" },
                Log.Lines.Where(line => line.StartsWith("Entity ")));
            // Corpse 204 is cleared from the world, while 205 is left alive.
            Assert.Null(World.GetEntity(204));
            Assert.True(World.GetEntity(205).IsAlive());
        }

        [Fact]
        public void ThrottleRemovesTheEnemiesFarthestFromAnyPlayer()
        {
            StandIn.Start();

            // Only the last output line is checked. 205 and 203 are removed, and 201 stays.
            Assert.Equal("MMThrottle: c1 animalBear:205,zombieArlene:203", StandIn.Run("mm-throttle c1 1 202").Last());

            Assert.Null(World.GetEntity(205));
            Assert.Null(World.GetEntity(203));
            Assert.NotNull(World.GetEntity(201));
        }

        [Fact]
        public void DespawnRabbitsAndDespawnEntityRemoveThemFromTheWorld()
        {
            StandIn.Start();

            Assert.Equal(new[] { "MMDespawnRabbits: d1" }, StandIn.Run("mm-despawnrabbits d1"));
            Assert.Equal(new[] { "MMDespawn: d2" }, StandIn.Run("mm-de 201 d2"));

            // Rabbit 206 goes, while stag 207 is kept.
            Assert.Null(World.GetEntity(206));
            Assert.Null(World.GetEntity(201));
            Assert.NotNull(World.GetEntity(207));
        }

        [Fact]
        public void CheckGivesPlayersAndTheStateOfEntities()
        {
            StandIn.Start();

            // Entities come back as 201:a, 204:d and 999:v. In the other tests these ids are a
            // living entity, a corpse and no entity at all.
            Assert.Equal(
                new[] { "MMCheck: 171:0.5,41.0,0.5:12:34;172:60.5,41.0,20.5:7:18 201:a,204:d,999:v" },
                StandIn.Run("mm-check 171,172 201,204,999"));
            // Under de-DE the coordinates still use '.', so the output does not follow the server
            // culture. The unknown player name is dropped without an error line.
            Assert.Equal(
                new[] { "MMCheck: 171:0.5,41.0,0.5:12:34;172:60.5,41.0,20.5:7:18 201:a" },
                StandIn.RunIn("de-DE", "mm-check Carol,171,172 201"));
        }

        [Fact]
        public void DeathGivesNearEnemiesExtraEntitiesAndBlocksNowAir()
        {
            StandIn.Start();

            // Of the three block positions given, only 0,45,0 is reported. Requested ids keep
            // their given order, while the near enemies come sorted by their middle number.
            Assert.Equal(
                new[] { "MMDeath: 171:0.5,41.0,0.5 204:103:d,201:141:a,202:258:a 205:1442:a,204:103:d,999:0:v 0,45,0" },
                StandIn.Run("mm-death 171 30 205,204,999 1,41,-1;0,45,0;0,40,0"));
        }

        [Fact]
        public void LocateFindsVehiclesTradersBackpacksAndDroppedVehicleLoot()
        {
            StandIn.Start();
            // mm-rv 301 runs first so that its dropped loot exists as VehicleBackpack 403 for the
            // dropped category to find.
            StandIn.Run("mm-rv 301 v1");

            Assert.Equal(
                new[] { "MMFind: l1 vehicleBicycle:302:16,npcTraderBob:401:282,EntityBackpack:402:6,VehicleBackpack:403:63" },
                StandIn.Run("mm-le 171 vehicle,trader,backpack,dropped l1"));
        }

        [Fact]
        public void TestGivesThePlayersLastDamagedTarget()
        {
            StandIn.Start();
            Assert.Equal(new[] { "MMTest: Last damaged target: zombieJoe 202" }, StandIn.Run("mm-test 171"));

            // Damage with source id 171 makes rabbit 206 that player's last damaged target. The
            // player is then looked up by name.
            World.GetEntity(206).DamageEntity(new DamageSource(EnumDamageSource.External, EnumDamageTypes.None, 171), 1, false, 1f);
            Assert.Equal(new[] { "MMTest: Last damaged target: animalRabbit 206" }, StandIn.Run("mm-test Alice"));
        }

        [Fact]
        public void ShockElectrocutesEnemiesAndAnimalsAndDropsItemsOverThem()
        {
            StandIn.Start();

            // An unknown item stops the command before any entity is shocked, as 201 shows.
            Assert.Equal(new[] { "MMLog: Shock entities failed. Item (noSuchItem) not found." }, StandIn.Run("mm-shock zombie noSuchItem"));
            Assert.False(Alive(201).Electrocuted);

            Assert.Equal(new[] { "MMShock: Shocked 6 entities." }, StandIn.Run("mm-shock zombie thrownTimedCharge 2 5 2"));

            // Dead 204 is not in the list of shocked entities.
            Assert.All(new[] { 201, 202, 203, 205, 206, 207 }.Select(Alive), entity => Assert.True(entity.Electrocuted));
            List<EntityItem> items = World.Entities.list.OfType<EntityItem>().ToList();
            // Twelve stacks for six entities, each a single thrownTimedCharge.
            Assert.Equal(12, items.Count);
            Assert.All(items, item => Assert.Equal("thrownTimedCharge", item.itemStack.itemValue.ToString()));
            Assert.All(items, item => Assert.Equal(1, item.itemStack.count));
        }
    }
}
