// Stands in for the game's start-up and mod loading; this is not the game's code.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

public static class GameServer
{
    /// <summary>
    /// Starts afresh as the game's server does: the game's data, then each mod in the mods
    /// folder, then the world.
    /// </summary>
    public static void Start(string dataFolder, string modsFolder, string worldFile)
    {
        lock (Log.Lines)
        {
            Log.Lines.Clear();
        }
        SdtdConsole.Instance = new SdtdConsole();
        ModEvents.EntityKilled.Clear();
        GameData.Load(dataFolder);
        LoadMods(modsFolder);
        WorldFile.Load(worldFile);
    }

    /// <summary>
    /// Each folder with a ModInfo.xml is a mod: its Config goes on top of the game's data, its
    /// assemblies are loaded, every IModApi class in them is started and every console command
    /// registered.
    /// </summary>
    private static void LoadMods(string modsFolder)
    {
        foreach (string folder in Directory.GetDirectories(modsFolder).OrderBy(folder => folder))
        {
            string modInfo = Path.Combine(folder, "ModInfo.xml");
            if (!File.Exists(modInfo))
            {
                continue;
            }

            Mod mod = new Mod
            {
                Name = XDocument.Load(modInfo).Root.Element("Name")?.Attribute("value")?.Value ?? Path.GetFileName(folder),
                Path = folder
            };
            GameData.LoadConfig(Path.Combine(folder, "Config"));
            foreach (string assemblyFile in Directory.GetFiles(folder, "*.dll").OrderBy(file => file))
            {
                foreach (Type type in Assembly.LoadFrom(assemblyFile).GetTypes().Where(type => type.IsClass && !type.IsAbstract))
                {
                    if (typeof(IModApi).IsAssignableFrom(type))
                    {
                        ((IModApi)Activator.CreateInstance(type, true)).InitMod(mod);
                    }
                    else if (type.IsSubclassOf(typeof(ConsoleCmdAbstract)))
                    {
                        SdtdConsole.Instance.RegisterCommand((ConsoleCmdAbstract)Activator.CreateInstance(type, true));
                    }
                }
            }
            Log.Out("Loaded mod {0} from {1}", mod.Name, Path.GetFileName(folder));
        }
    }
}
