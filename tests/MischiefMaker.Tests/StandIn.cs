using System.Globalization;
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

        /// <summary>
        /// Starts as the stand-in server does, with the mod installed in a Mods folder, on the
        /// default world or the named world file of the sample data.
        /// </summary>
        public static void Start(string worldFile = "world.xml")
        {
            string home = AppContext.BaseDirectory;
            string mod = Path.Combine(home, "Mods", "MischiefMaker");
            Directory.CreateDirectory(Path.Combine(mod, "Config"));
            foreach (string file in new[] { "MischiefMaker.dll", "ModInfo.xml", "Config/buffs.xml", "Config/entityclasses.xml" })
            {
                File.Copy(Path.Combine(home, file), Path.Combine(mod, file), true);
            }
            GameServer.Start(Path.Combine(home, "Data"), Path.Combine(home, "Mods"), Path.Combine(home, "Data", worldFile));
        }

        /// <summary>
        /// Runs a command line through the console; the lines it output.
        /// </summary>
        public static List<string> Run(string line)
        {
            return SdtdConsole.Instance.ExecuteLine(line);
        }

        /// <summary>
        /// Runs a command line as Run does, on a server set to the named culture.
        /// </summary>
        public static List<string> RunIn(string culture, string line)
        {
            CultureInfo current = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            try
            {
                return Run(line);
            }
            finally
            {
                CultureInfo.CurrentCulture = current;
            }
        }

        /// <summary>
        /// The log lines that start with the prefix, from the line numbered mark on.
        /// </summary>
        public static List<string> Logged(string prefix, int mark = 0)
        {
            lock (Log.Lines)
            {
                return Log.Lines.Skip(mark).Where(line => line.StartsWith(prefix)).ToList();
            }
        }
    }
}
