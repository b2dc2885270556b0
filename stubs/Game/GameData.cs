// Stands in for the game's loading of its definitions; this is not the game's code. Reads the
// plain XML of the sample data, and a mod's Config on top of it, into the stand-in's lists.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

public static class GameData
{
    /// <summary>
    /// Forgets every definition, then loads those of the folder.
    /// </summary>
    public static void Load(string folder)
    {
        Block.list = new Block[0];
        Block.ids.Clear();
        ItemClass.list = new ItemClass[1];
        ItemClass.ItemNames.Clear();
        EntityClass.list = new EntityClassList();
        EntityGroups.Clear();
        BuffManager.Buffs.Clear();
        Localization.texts.Clear();
        GameStats.Instance = new GameStats();
        LoadConfig(folder);
    }

    /// <summary>
    /// Adds the definitions of the XML files in the folder; a name defined again replaces the
    /// earlier definition.
    /// </summary>
    public static void LoadConfig(string folder)
    {
        foreach (XElement element in Elements(folder, "blocks.xml"))
        {
            AddBlock(element);
        }
        foreach (XElement element in Elements(folder, "items.xml"))
        {
            AddItem(element);
        }
        foreach (XElement element in Elements(folder, "entityclasses.xml"))
        {
            string name = Text(element, "name");
            EntityClass.list.Dict[EntityClass.FromString(name)] = new EntityClass
            {
                entityClassName = name,
                classname = typeof(Entity).Assembly.GetType(Text(element, "class"), true),
                health = (int)Number(element, "health", 100),
                hasEngine = Flag(element, "engine"),
                maxFuel = Number(element, "fuel", 0)
            };
        }
        foreach (XElement element in Elements(folder, "entitygroups.xml"))
        {
            EntityGroups.groups[Text(element, "name")] = Text(element, "members").Split(',').Select(EntityClass.FromString).ToList();
        }
        foreach (XElement element in Elements(folder, "buffs.xml"))
        {
            string name = Text(element, "name");
            BuffManager.Buffs[name] = new BuffClass { Name = name, Hidden = Flag(element, "hidden") };
        }
        foreach (XElement element in Elements(folder, "localization.xml"))
        {
            Localization.texts[Text(element, "name")] = Text(element, "value");
        }
        foreach (XElement element in Elements(folder, "gamestats.xml"))
        {
            EnumGameStats stat = Enum.Parse<EnumGameStats>(Text(element, "name"));
            string value = Text(element, "value");
            switch (Text(element, "type"))
            {
                case "int":
                    GameStats.SetObject(stat, int.Parse(value, CultureInfo.InvariantCulture));
                    break;
                case "float":
                    GameStats.SetObject(stat, float.Parse(value, CultureInfo.InvariantCulture));
                    break;
                default:
                    GameStats.SetObject(stat, bool.Parse(value));
                    break;
            }
        }
    }

    private static void AddBlock(XElement element)
    {
        string name = Text(element, "name");
        Block block = (Block)Activator.CreateInstance(typeof(Block).Assembly.GetType(Text(element, "class") ?? "Block", true));
        block.blockName = name;
        block.IsCollideMovement = Flag(element, "collide", true);
        block.shape.IsSolidSpace = Flag(element, "solid", true);
        block.BlockTag = Enum.Parse<BlockTags>(Text(element, "tag") ?? "None");
        block.IndexName = Text(element, "indexname");
        int height = (int)Number(element, "height", 1);
        if (height > 1)
        {
            block.isMultiBlock = true;
            block.multiBlockPos = new MultiBlockArray { height = height };
        }

        if (Block.ids.TryGetValue(name, out int type))
        {
            Block.list[type] = block;
        }
        else
        {
            Block.ids[name] = Block.list.Length;
            Block.list = Block.list.Append(block).ToArray();
        }
    }

    private static void AddItem(XElement element)
    {
        ItemClass item = new ItemClass
        {
            name = Text(element, "name"),
            hasQuality = Flag(element, "quality"),
            subItems = Text(element, "subitems")?.Split(',') ?? new string[0]
        };

        int type = Array.FindIndex(ItemClass.list, existing => existing != null && existing.name == item.name);
        if (type > 0)
        {
            ItemClass.list[type] = item;
        }
        else
        {
            ItemClass.list = ItemClass.list.Append(item).ToArray();
            ItemClass.ItemNames.Add(item.name);
        }
    }

    private static IEnumerable<XElement> Elements(string folder, string fileName)
    {
        string path = Path.Combine(folder, fileName);
        return File.Exists(path) ? XDocument.Load(path).Root.Elements() : Enumerable.Empty<XElement>();
    }

    internal static string Text(XElement element, string name)
    {
        return element.Attribute(name)?.Value;
    }

    internal static bool Flag(XElement element, string name, bool defaultValue = false)
    {
        string text = Text(element, name);
        return text == null ? defaultValue : bool.Parse(text);
    }

    internal static float Number(XElement element, string name, float defaultValue)
    {
        string text = Text(element, name);
        return text == null ? defaultValue : float.Parse(text, CultureInfo.InvariantCulture);
    }
}
