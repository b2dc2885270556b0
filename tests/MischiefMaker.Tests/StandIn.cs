using Xunit;

// The stand-in's game state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MischiefMaker.Tests
{
    internal static class StandIn
    {
        /// <summary>
        /// The sample data and an empty flat world, terrain at height 40.
        /// </summary>
        public static World FlatWorld()
        {
            GameData.Load(Path.Combine(AppContext.BaseDirectory, "Data"));
            World world = new World(100, 40, Block.GetBlockValue("terrDirt"));
            GameManager.Instance = new GameManager(world);
            return world;
        }
    }
}
