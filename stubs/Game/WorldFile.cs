// Stands in for the game's saved world; this is not the game's code. Reads a world file of
// plain XML (see Data/world.xml) into a new in-memory world.
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public static class WorldFile
{
    public static void Load(string path)
    {
        XElement root = XDocument.Load(path).Root;
        World world = new World((int)GameData.Number(root, "size", 512), (int)GameData.Number(root, "terrain", 40), Block.GetBlockValue(GameData.Text(root, "ground")));
        GameManager.Instance = new GameManager(world);
        ConnectionManager.Instance = new ConnectionManager();
        PersistentPlayerList persistentPlayers = GameManager.Instance.persistentPlayers;

        foreach (XElement element in root.Elements("block"))
        {
            world.SetBlock(new Vector3i(Position(element, "pos")), Block.GetBlockValue(GameData.Text(element, "name")));
        }
        foreach (XElement element in root.Elements("traderarea"))
        {
            world.traderAreas.Add((new Vector3i(Position(element, "min")), new Vector3i(Position(element, "max"))));
        }

        foreach (XElement element in root.Elements().Where(element => element.Name == "player" || element.Name == "entity"))
        {
            bool isPlayer = element.Name == "player";
            int id = (int)GameData.Number(element, "id", 0);
            Entity entity = EntityFactory.CreateEntity(
                EntityClass.FromString(GameData.Text(element, "class") ?? "playerMale"), id,
                Position(element, "pos"), new Vector3(0, GameData.Number(element, "rot", 0), 0));
            entity.health = (int)GameData.Number(element, "health", entity.health);
            entity.motion = Position(element, "motion");

            if (entity is EntityAlive alive)
            {
                alive.IsSleeping = GameData.Flag(element, "sleeping");
                alive.Progression.Level = (int)GameData.Number(element, "level", 1);
                alive.gameStage = (int)GameData.Number(element, "gamestage", 1);
            }

            ItemStack[] items = element.Elements("item").Select(Item).ToArray();
            if (entity is EntityVehicle vehicle)
            {
                vehicle.bag.slots = items;
            }
            else if (entity is EntityLootContainer loot)
            {
                loot.content = items;
            }

            if (isPlayer)
            {
                EntityPlayer player = (EntityPlayer)entity;
                player.name = GameData.Text(element, "name");
                player.lastSpawnPosition.position = player.position;
                ConnectionManager.Instance.Clients.list.Add(new ClientInfo { entityId = id, playerName = player.name });

                PersistentPlayerData data = new PersistentPlayerData { EntityId = id };
                if (element.Attribute("bedroll") != null)
                {
                    data.bedroll = new Vector3i(Position(element, "bedroll"));
                }
                foreach (XElement claim in element.Elements("landclaim"))
                {
                    persistentPlayers.m_lpBlockMap[new Vector3i(Position(claim, "pos"))] = data;
                }
                persistentPlayers.players[id] = data;
            }
            world.SpawnEntityInWorld(entity);
        }

        // References between entities, once they are all there.
        foreach (XElement element in root.Elements())
        {
            Entity entity = world.GetEntity((int)GameData.Number(element, "id", 0));
            if (entity != null && element.Attribute("riding") != null)
            {
                entity.AttachedToEntity = world.GetEntity((int)GameData.Number(element, "riding", 0));
            }
            if (entity is EntityPlayer player && element.Attribute("damaged") != null)
            {
                player.damagedTarget = world.GetEntity((int)GameData.Number(element, "damaged", 0));
            }
        }

        EntityFactory.nextEntityID = world.Entities.list.Select(entity => entity.entityId).DefaultIfEmpty(0).Max() + 1;
    }

    private static ItemStack Item(XElement element)
    {
        ItemValue itemValue = ItemClass.GetItem(GameData.Text(element, "name"));
        if (element.Attribute("quality") != null)
        {
            itemValue.Quality = (int)GameData.Number(element, "quality", 1);
        }
        return new ItemStack(itemValue, (int)GameData.Number(element, "count", 1));
    }

    /// <summary>
    /// "x,y,z" as a position; no attribute gives zero.
    /// </summary>
    private static Vector3 Position(XElement element, string name)
    {
        string text = GameData.Text(element, name);
        if (text == null)
        {
            return new Vector3();
        }
        float[] values = text.Split(',').Select(value => float.Parse(value, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(values[0], values[1], values[2]);
    }
}
