/*
 * Checks that the server loads the mod: help must list exactly the mod's commands plus help
 * itself, and mm-check must answer. A kill by a player must be written to the log.
 */
using Xunit;

namespace MischiefMaker.Tests
{
    public class ServerTests
    {
        [Fact]
        public void ServerLoadsTheModAndRunsItsCommands()
        {
            StandIn.Start();

            // In help, each line with " => " starts with the command's names, separated by spaces,
            // so each alias is taken from before the arrow.
            IEnumerable<string> names = StandIn.Run("help")
                .Where(line => line.Contains(" => "))
                .SelectMany(line => line.Substring(0, line.IndexOf(" => ")).Split(' '));
            string[] expected =
            {
                "help", "mm-autopull", "mm-bp", "mm-br", "mm-cb", "mm-check", "mm-de", "mm-death", "mm-despawnrabbits",
                "mm-dv", "mm-gi", "mm-giveitem", "mm-ha", "mm-killall", "mm-landclaim", "mm-le", "mm-pb", "mm-pba",
                "mm-ps", "mm-pull", "mm-query", "mm-rbb", "mm-rd", "mm-re", "mm-rebirth", "mm-res", "mm-ring", "mm-rl",
                "mm-rp", "mm-rv", "mm-say", "mm-se", "mm-set", "mm-sf", "mm-shock", "mm-spawnscouts", "mm-test",
                "mm-throttle", "mm-tp", "mm-up", "mm-verify"
            };
            // Ordinal ordering keeps the comparison independent of culture.
            Assert.Equal(expected, names.OrderBy(name => name, StringComparer.Ordinal));

            Assert.Equal(new[] { "MMCheck: 171:0.5,41.0,0.5:12:34;172:60.5,41.0,20.5:7:18" }, StandIn.Run("mm-check 171,172"));
        }

        [Fact]
        public void ModLogsEveryKill()
        {
            StandIn.Start();

            // 1000 damage with source id 171 kills 201, which must produce the kill line naming
            // both.
            GameManager.Instance.World.GetEntity(201).DamageEntity(new DamageSource(EnumDamageSource.External, EnumDamageTypes.None, 171), 1000, false, 1f);

            Assert.Contains("Entity zombieBoe 201 killed by Alice 171", Log.Lines);
        }
    }
}
