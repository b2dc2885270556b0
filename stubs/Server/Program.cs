// Stands in for the game's dedicated server; this is not the game's code. It loads the game's
// sample data, the mods in its Mods folder and a world file (Data/world.xml, or the one named
// by the first argument), then runs console commands read from standard input, one a line,
// until the input ends.
using System;
using System.IO;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string home = AppContext.BaseDirectory;
            string worldFile = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(home, "Data", "world.xml");
            GameServer.Start(Path.Combine(home, "Data"), Path.Combine(home, "Mods"), worldFile);
            Console.WriteLine("Server ready with {0}: type a command, or help.", Path.GetFileName(worldFile));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                SdtdConsole.Instance.ExecuteLine(line);
            }
        }
    }
}
