/*
 * Runs the mod's player commands through StandIn.Run and checks what they change on players 171
 * and 172. This covers active buff names, buff custom variables, and the network-package, chat and
 * sound lines written to the log. Tests that watch the log take a mark from Log.Lines.Count before
 * a command, then read only later lines through StandIn.Logged, so output from earlier commands
 * cannot match. Each test calls StandIn.Start first. Player and BuffNames read state back from
 * GameManager.Instance.World.
 */
using UnityEngine;
using Xunit;

namespace MischiefMaker.Tests
{
    public class PlayerCommandTests
    {
        private static EntityPlayer Player(int id)
        {
            return GameManager.Instance.World.Players.dict[id];
        }

        private static string[] BuffNames(int id)
        {
            // Sorted so that expected arrays can be written alphabetically, whatever order the
            // buffs were added in.
            return Player(id).Buffs.ActiveBuffs.Select(buff => buff.BuffClass.Name).OrderBy(name => name).ToArray();
        }

        [Fact]
        public void UpdatePlayerSetsTheNamedStateAndRemovesTheRest()
        {
            StandIn.Start();

            // mm-up prints nothing. me, b=5 and s=2 give the enabled, bounty and shaman buffs with
            // their variables, and sm3 gives the 3x multiplier. hungerGamesPoints reads 0 because
            // h was not given.
            Assert.Empty(StandIn.Run("mm-up 171:me,b=5,sm3,s=2;172:we"));
            Assert.Equal(new[] { "buffMMBounty", "buffMMEnabled", "buffMMShaman", "buffMMSpawnMultiplier3x" }, BuffNames(171));
            Assert.Equal(new[] { "buffMMWhitelistEnabled" }, BuffNames(172));
            Assert.Equal(5, Player(171).Buffs.customVars["bountyCredit"]);
            Assert.Equal(2, Player(171).Buffs.customVars["shamanCount"]);
            Assert.Equal(0, Player(171).Buffs.customVars["hungerGamesPoints"]);

            // After this update the enabled, bounty and shaman buffs are gone and bountyCredit is
            // 0, while buffMMSpawnMultiplier3x is still active.
            StandIn.Run("mm-up 171:mp,h=9");
            Assert.Equal(new[] { "buffMMDisabled", "buffMMHungerGames", "buffMMPaused", "buffMMSpawnMultiplier3x" }, BuffNames(171));
            Assert.Equal(0, Player(171).Buffs.customVars["bountyCredit"]);
            Assert.Equal(9, Player(171).Buffs.customVars["hungerGamesPoints"]);
        }

        [Fact]
        public void HordeArenaStartsUpdatesAndEnds()
        {
            StandIn.Start();

            // Unknown id 999 is reported, but 171 and 172 still get the buff.
            Assert.Equal(new[] { "MMLog: Horde Arena player buff update failed for unknown players (999)." }, StandIn.Run("mm-ha start 171,172,999 3"));
            StandIn.Run("mm-ha update 171 7");
            // end removes the buff from 172, leaving it with no buffs at all.
            StandIn.Run("mm-ha end 172");

            Assert.Equal(new[] { "buffMMHordeArena" }, BuffNames(171));
            Assert.Equal(7, Player(171).Buffs.customVars["hordeArenaStage"]);
            Assert.Empty(BuffNames(172));
            Assert.Equal(new[] { "MMLog: Horde Arena player buff update failed for unknown action (jump)." }, StandIn.Run("mm-ha jump 171"));
        }

        [Fact]
        public void ResurrectionStartsUpdatesAndEnds()
        {
            StandIn.Start();

            StandIn.Run("mm-br start 171,172");
            // The non-numeric id is reported as unknown, yet 171 is still updated to 4.
            Assert.Equal(new[] { "MMLog: Resurrection player buff update failed for unknown players (abc)." }, StandIn.Run("mm-br update 171,abc 4"));
            StandIn.Run("mm-br end 172");

            Assert.Equal(new[] { "buffMMResurrection" }, BuffNames(171));
            Assert.Equal(4, Player(171).Buffs.customVars["resurrectionCount"]);
            Assert.Empty(BuffNames(172));
            Assert.Equal(new[] { "MMLog: Resurrection player buff update failed for unknown action (nope)." }, StandIn.Run("mm-br nope 171"));
        }

        [Fact]
        public void BuffPlayerSendsTheBuffCommandToEachClientAfterTheDelay()
        {
            StandIn.Start();

            // 171 by id and 172 by name both get the buff; only the unknown name is reported.
            Assert.Equal(new[] { "MMLog: Buff player failed for players not found: Carol" }, StandIn.Run("mm-bp 171,Bob,Carol buffHealing"));
            Assert.Equal(
                new[] { "NetPackageConsoleCmdClient to Alice (171): command 'buff buffHealing'", "NetPackageConsoleCmdClient to Bob (172): command 'buff buffHealing'" },
                StandIn.Logged("NetPackageConsoleCmdClient"));

            // The mark keeps the two packages above out of the checks below.
            int mark = Log.Lines.Count;
            // The delay 0.3 still parses under de-DE, and the send is deferred, so nothing is
            // logged right after the command.
            StandIn.RunIn("de-DE", "mm-bp 171 buffCoffee 0.3");
            Assert.Empty(StandIn.Logged("NetPackageConsoleCmdClient", mark));
            // Polls at most 20 times at 100 ms, two seconds in all, and stops as soon as the
            // package appears.
            for (int wait = 0; wait < 20 && StandIn.Logged("NetPackageConsoleCmdClient", mark).Count == 0; wait++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(new[] { "NetPackageConsoleCmdClient to Alice (171): command 'buff buffCoffee'" }, StandIn.Logged("NetPackageConsoleCmdClient", mark));
        }

        [Fact]
        public void TeleportSendsThePlayerToEachKindOfDestination()
        {
            StandIn.Start();
            const string ToAlice = "NetPackageTeleportPlayer to Alice (171): position ";

            // A coordinate destination needs four values after the player, so three are refused.
            Assert.Equal(new[] { "MMLog: Teleport player failed. Invalid number of arguments." }, StandIn.Run("mm-tp 171 10 50"));
            StandIn.Run("mm-tp 171 10 50 -20 45");
            StandIn.Run("mm-tp 171 bedroll");
            StandIn.Run("mm-tp 171 enemy");
            StandIn.Run("mm-tp 171 player");
            List<string> sent = StandIn.Logged("NetPackageTeleportPlayer");
            // 10 50 -20 45 lands at the centre of block (10, 50, -20), with 0.5 added to x and z
            // and a yaw of 45.
            Assert.Equal(ToAlice + "(10.5, 50.0, -19.5), rotation (0.0, 45.0, 0.0)", sent[0]);
            Assert.StartsWith(ToAlice + "(-4.0, 41.0, 2.0)", sent[1]);
            // The enemy destination is 201's position, and 201 is then set to target the player.
            Assert.StartsWith(ToAlice + "(10.5, 41.0, 10.5)", sent[2]);
            // The player destination is 172's position.
            Assert.StartsWith(ToAlice + "(60.5, 41.0, 20.5)", sent[3]);
            Assert.Same(Player(171), ((EntityAlive)GameManager.Instance.World.GetEntity(201)).attackTarget);

            int mark = Log.Lines.Count;
            StandIn.Run("mm-tp Bob Alice");
            // A rider is detached from minibike 301 before the teleport. It is then placed at
            // (0.5, 42.0, 1.5), one above and one along z from 171 at (0.5, 41, 0.5).
            Assert.Equal("Detach Bob (172) from vehicleMinibike (301) to all", Log.Lines[mark]);
            Assert.StartsWith("NetPackageTeleportPlayer to Bob (172): position (0.5, 42.0, 1.5)", Log.Lines[mark + 1]);
            Assert.Null(Player(172).AttachedToEntity);

            // 1000 damage kills 171, after which teleporting that player is refused.
            Player(171).DamageEntity(new DamageSource(EnumDamageSource.External, EnumDamageTypes.None), 1000, false, 1f);
            Assert.Equal(new[] { "MMLog: Teleport player failed. Player (171) is not alive." }, StandIn.Run("mm-tp 171 player"));
        }

        [Fact]
        public void RotatePlayerTurnsAndMovesOutOfTraderAreasOntoAir()
        {
            StandIn.Start();
            StandIn.Run("mm-rp 171 90");
            // With no distance argument, position stays at (0.5, 41, 0.5) and only the yaw is set.
            Assert.Equal("NetPackageTeleportPlayer to Alice (171): position (0.5, 41.0, 0.5), rotation (0.0, 90.0, 0.0)", Log.Lines.Last());

            // Facing east, ten ahead is inside the trader area: he is stepped out of it, and up
            // onto the block that stands there.
            Player(171).position = new Vector3(185.5f, 41, 200.5f);
            Player(171).rotation = new Vector3(0, 90, 0);
            GameManager.Instance.World.SetBlockRPC(0, new Vector3i(211, 41, 199), Block.GetBlockValue("woodBlock"));
            StandIn.Run("mm-rp 171 90 10");
            // The result is at y 42, one above the block placed at y 41, and the yaw goes from 90
            // to 180.
            Assert.Equal("NetPackageTeleportPlayer to Alice (171): position (212.0, 42.0, 199.2), rotation (0.0, 180.0, 0.0)", Log.Lines.Last());
        }

        [Fact]
        public void GiveItemHandsEachStackToThePlayer()
        {
            StandIn.Start();
            // Before mm-up the player is refused with 1001, as with mm-se.
            Assert.Equal(new[] { "MMError: g0 1001 Invalid parameters" }, StandIn.Run("mm-gi 171 gunPistol g0"));
            StandIn.Run("mm-up 171:me");

            // Entries are code:count:quality. gunKitBundle::5 has no count and becomes one bundle
            // whose two mods both carry quality 5.
            Assert.Equal(new[] { "MMGive: g1" }, StandIn.Run("mm-giveitem Alice gunPistol:1:4,resourceWood:20,gunKitBundle::5 g1"));
            Assert.Equal(
                new[]
                {
                    "NetPackageEntityCollect to Alice (171): entity 403 (1x gunPistol quality 4) for player 171",
                    "NetPackageEntityCollect to Alice (171): entity 404 (20x resourceWood) for player 171",
                    "NetPackageEntityCollect to Alice (171): entity 405 (1x gunKitBundle [modGunScope quality 5, modGunBarrel quality 5]) for player 171"
                },
                StandIn.Logged("NetPackageEntityCollect"));
            // The three item entities 403 to 405 are not left in the world, matching the 13 of the
            // spawn refusal test.
            Assert.Equal(13, GameManager.Instance.World.Entities.list.Count);

            // Every unknown name is reported, comma-separated, with '+' shown as a space.
            Assert.Equal(new[] { "MMError: g2 1003 noSuchThing,other thing" }, StandIn.Run("mm-gi 171 resourceWood,noSuchThing,other+thing g2"));
        }

        [Fact]
        public void SayChatsToAllOrWhispersToThePlayers()
        {
            StandIn.Start();

            // 0 sends global chat in the given colour. A list of ids sends one whisper to all of
            // them, and FFFFFF is used when no colour is given.
            StandIn.Run("mm-say 0 \"Hello all\" FF0000");
            StandIn.Run("mm-say 171,172 \"Psst, you two\"");

            Assert.Equal(
                new[] { "Chat (Global) to all: [FF0000]MM: Hello all[-]", "Chat (Whisper) to Alice (171), Bob (172): [FFFFFF]MM: Psst, you two[-]" },
                StandIn.Logged("Chat"));
        }

        [Fact]
        public void PlaySoundWhereThePlayerWillBeInASecond()
        {
            StandIn.Start();

            // Rider 172 is at x 60.5 moving 4 a second along x, so the sound plays one second
            // ahead at 64.5. zombie+growl is played as "zombie growl".
            StandIn.Run("mm-ps 172 zombie+growl");

            Assert.Equal(new[] { "Sound zombie growl at (64.5, 41.0, 20.5) to all" }, StandIn.Logged("Sound"));
        }

        [Fact]
        public void SetGameStatSetsItAndSyncsEachClientButRefusesBadInput()
        {
            StandIn.Start();

            // The lower-case stat name still sets DayNightLength.
            Assert.Equal(new[] { "MMLog: DayNightLength set to 90" }, StandIn.Run("mm-set daynightlength 90"));
            Assert.Equal(90, GameStats.Instance.values[EnumGameStats.DayNightLength]);
            List<string> sent = StandIn.Logged("NetPackageGameStats");
            // One package goes to each client, and the second goes to 172.
            Assert.Equal(2, sent.Count);
            Assert.StartsWith("NetPackageGameStats to Bob (172): DayNightLength=90,", sent[1]);

            // A bad value, an unknown param and a non-boolean for a boolean stat are each refused.
            // The asserts below show that no stat changed and no further package was sent.
            Assert.Equal(new[] { "MMLog: Set game stat failed. Error parsing value (abc)." }, StandIn.Run("mm-set DayNightLength abc"));
            Assert.Equal(new[] { "MMLog: Set game stat failed. Error parsing param (99)." }, StandIn.Run("mm-set 99 1"));
            Assert.Equal(new[] { "MMLog: Set game stat failed. Error parsing value (yes)." }, StandIn.Run("mm-set AirDropMarker yes"));
            Assert.Equal(90, GameStats.Instance.values[EnumGameStats.DayNightLength]);
            Assert.Equal(true, GameStats.Instance.values[EnumGameStats.AirDropMarker]);
            Assert.Equal(2, StandIn.Logged("NetPackageGameStats").Count);
        }

        [Fact]
        public void QueryListsEscapedNamesAndVerifyGivesOnlyTheUnknown()
        {
            StandIn.Start();

            // Display names use '+' for spaces.
            Assert.Equal(
                "MMQuery: item gunPistol:Pistol,meleeToolAxe:Axe,resourceWood:Wood,drinkJarBoiledWater:Boiled+Water,thrownTimedCharge:Timed+Charge,modGunScope:Scope,modGunBarrel:Barrel+Extender,gunKitBundle:Gun+Kit%2+Scope+%1+Barrel%3+Deluxe",
                Assert.Single(StandIn.Run("mm-query item")));
            string buffs = Assert.Single(StandIn.Run("mm-query buffs"));
            Assert.StartsWith("MMQuery: buff buffHealing:Healing,buffCoffee:Coffee%3+Black,buffMMEnabled:buffMMEnabled,", buffs);
            // buffStatusCheck is left out of the buff list.
            Assert.DoesNotContain("buffStatusCheck", buffs);
            Assert.Equal(new[] { "MMQuery: entity zombieBoe:Boe,zombieJoe:Joe,zombieArlene:Arlene,animalBear:Bear" }, StandIn.Run("mm-query entity"));

            Assert.Equal(new[] { "MMVerify: item Gun+Pistol,nothing+here" }, StandIn.Run("mm-verify item gunPistol,Gun+Pistol,resourceWood,nothing+here"));
            // Buff names are matched without regard to case, as BUFFHEALING shows.
            Assert.Equal(new[] { "MMVerify: buff buffNope" }, StandIn.Run("mm-verify buff BUFFHEALING,buffMMEnabled,buffNope"));
            // MMVehicleBackpack counts as a known entity.
            Assert.Equal(new[] { "MMVerify: entity zombieNope" }, StandIn.Run("mm-verify entity zombieBoe,MMVehicleBackpack,zombieNope"));
            // When no name is unknown, a log line with the count replaces the list.
            Assert.Equal(new[] { "MMLog: All items (2) registered." }, StandIn.Run("mm-verify items gunPistol,resourceWood"));
        }
    }
}
