// Stands in for the game's world, terrain and game manager; this is not the game's code.
// An in-memory world: a flat terrain with a height per column, blocks set on top of it,
// and entities kept in lists. What would go to clients is written to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public struct Vector3i : IEquatable<Vector3i>
{
    public int x;
    public int y;
    public int z;

    public Vector3i(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public Vector3i(float x, float y, float z)
        : this(Utils.Fastfloor(x), Utils.Fastfloor(y), Utils.Fastfloor(z))
    {
    }

    public Vector3i(Vector3 position)
        : this(position.x, position.y, position.z)
    {
    }

    public string ToStringNoBlanks()
    {
        return x + "," + y + "," + z;
    }

    public Vector3 ToVector3()
    {
        return new Vector3(x, y, z);
    }

    public static explicit operator Vector3(Vector3i position)
    {
        return position.ToVector3();
    }

    public bool Equals(Vector3i other)
    {
        return x == other.x && y == other.y && z == other.z;
    }

    public override bool Equals(object obj)
    {
        return obj is Vector3i other && Equals(other);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(x, y, z);
    }

    public override string ToString()
    {
        return ToStringNoBlanks();
    }
}

public static class Utils
{
    public static int Fastfloor(float value)
    {
        return (int)Math.Floor(value);
    }
}

public class BlockChangeInfo
{
    public Vector3i pos;
    public BlockValue blockValue;

    public BlockChangeInfo(Vector3i pos, BlockValue blockValue, bool updateLight, bool notify)
    {
        this.pos = pos;
        this.blockValue = blockValue;
    }
}

/// <summary>
/// A list and a dictionary by key of the same items, kept together.
/// </summary>
public class DictionaryList<TKey, TValue>
{
    public readonly List<TValue> list = new List<TValue>();
    public readonly Dictionary<TKey, TValue> dict = new Dictionary<TKey, TValue>();

    internal void Add(TKey key, TValue value)
    {
        Remove(key);
        dict[key] = value;
        list.Add(value);
    }

    internal void Remove(TKey key)
    {
        if (dict.TryGetValue(key, out TValue value))
        {
            dict.Remove(key);
            list.Remove(value);
        }
    }
}

public class Chunk
{
    private readonly World world;
    private readonly int originX;
    private readonly int originZ;

    internal Chunk(World world, int originX, int originZ)
    {
        this.world = world;
        this.originX = originX;
        this.originZ = originZ;
    }

    public void SetTerrainHeight(int localX, int localZ, byte height)
    {
        world.terrainHeights[(originX + localX, originZ + localZ)] = height;
    }
}

public class ChunkCluster
{
    private readonly World world;

    internal ChunkCluster(World world)
    {
        this.world = world;
    }

    public void SetBlock(Vector3i position, BlockValue blockValue, bool notify, bool updateLight)
    {
        world.SetBlock(position, blockValue);
    }
}

public class World
{
    public readonly DictionaryList<int, EntityPlayer> Players = new DictionaryList<int, EntityPlayer>();
    public readonly DictionaryList<int, Entity> Entities = new DictionaryList<int, Entity>();
    public readonly List<ChunkCluster> ChunkClusters = new List<ChunkCluster>();

    internal readonly Dictionary<(int, int), int> terrainHeights = new Dictionary<(int, int), int>();
    private readonly Dictionary<Vector3i, BlockValue> blocks = new Dictionary<Vector3i, BlockValue>();
    internal readonly List<(Vector3i min, Vector3i max)> traderAreas = new List<(Vector3i, Vector3i)>();
    internal int terrainHeight;
    internal int size;
    internal BlockValue ground;

    /// <summary>
    /// A square world from -size to +size on x and z, flat at the given height, its terrain made
    /// of the given block.
    /// </summary>
    internal World(int size, int terrainHeight, BlockValue ground)
    {
        this.size = size;
        this.terrainHeight = terrainHeight;
        this.ground = ground;
        ChunkClusters.Add(new ChunkCluster(this));
    }

    public Entity GetEntity(int entityId)
    {
        Entities.dict.TryGetValue(entityId, out Entity entity);
        return entity;
    }

    public void SpawnEntityInWorld(Entity entity)
    {
        Entities.Add(entity.entityId, entity);
        if (entity is EntityPlayer player)
        {
            Players.Add(player.entityId, player);
        }
    }

    public void RemoveEntity(int entityId, EnumRemoveEntityReason reason)
    {
        Entities.Remove(entityId);
        Players.Remove(entityId);
    }

    public int GetTerrainHeight(int x, int z)
    {
        return terrainHeights.TryGetValue((x, z), out int height) ? height : terrainHeight;
    }

    /// <summary>
    /// The height of the highest block that is not air in the column, terrain included.
    /// </summary>
    public int GetHeight(int x, int z)
    {
        int height = GetTerrainHeight(x, z);
        foreach (KeyValuePair<Vector3i, BlockValue> entry in blocks)
        {
            if (entry.Key.x == x && entry.Key.z == z && entry.Key.y > height && entry.Value.type != BlockValue.Air.type)
            {
                height = entry.Key.y;
            }
        }
        return height;
    }

    public BlockValue GetBlock(int x, int y, int z)
    {
        return GetBlock(new Vector3i(x, y, z));
    }

    public BlockValue GetBlock(Vector3i position)
    {
        if (blocks.TryGetValue(position, out BlockValue blockValue))
        {
            return blockValue;
        }
        return position.y <= GetTerrainHeight(position.x, position.z) ? ground : BlockValue.Air;
    }

    /// <summary>
    /// Sets one cell. A multi-block parent takes its child cells above it with it, placed or
    /// cleared.
    /// </summary>
    internal void SetBlock(Vector3i position, BlockValue blockValue)
    {
        BlockValue old = GetBlock(position);
        if (old.Block.isMultiBlock && !old.ischild)
        {
            for (int dy = 1; dy < old.Block.multiBlockPos.height; dy++)
            {
                Vector3i child = new Vector3i(position.x, position.y + dy, position.z);
                BlockValue childValue = GetBlock(child);
                if (childValue.ischild && childValue.type == old.type)
                {
                    blocks[child] = BlockValue.Air;
                }
            }
        }

        blocks[position] = blockValue;
        if (blockValue.Block.isMultiBlock && !blockValue.ischild)
        {
            for (int dy = 1; dy < blockValue.Block.multiBlockPos.height; dy++)
            {
                BlockValue childValue = blockValue;
                childValue.ischild = true;
                blocks[new Vector3i(position.x, position.y + dy, position.z)] = childValue;
            }
        }
    }

    public void SetBlockRPC(int clusterIndex, Vector3i position, BlockValue blockValue)
    {
        SetBlock(position, blockValue);
    }

    public void SetBlocksRPC(List<BlockChangeInfo> changes)
    {
        foreach (BlockChangeInfo change in changes)
        {
            SetBlock(change.pos, change.blockValue);
        }
    }

    public Chunk GetChunkFromWorldPos(int x, int y, int z)
    {
        // This builds a new chunk on every call and never gives null, unlike the game, which
        // returns the loaded chunk or null where none is loaded. Here x & ~15 rounds down to the
        // origin of the 16-block chunk, so an x of -3 gives -16.
        return new Chunk(this, x & ~15, z & ~15);
    }

    public bool IsChunkAreaLoaded(Vector3 position)
    {
        // This is true for any position inside the world square, whether or not anything is loaded
        // there, whereas the game asks whether the chunks around the position are actually loaded.
        return Math.Abs(position.x) <= size && Math.Abs(position.z) <= size;
    }

    public bool IsWithinTraderArea(Vector3i position)
    {
        return traderAreas.Any(area =>
            position.x >= area.min.x && position.x <= area.max.x &&
            position.y >= area.min.y && position.y <= area.max.y &&
            position.z >= area.min.z && position.z <= area.max.z);
    }

    public static Vector3i worldToBlockPos(Vector3 position)
    {
        return new Vector3i(position);
    }
}

public class GameManager
{
    public static GameManager Instance;

    public World World;
    public PersistentPlayerList persistentPlayers = new PersistentPlayerList();

    internal GameManager(World world)
    {
        World = world;
    }

    public PersistentPlayerList GetPersistentPlayerList()
    {
        return persistentPlayers;
    }

    /// <summary>
    /// There are no clients: the message is written to the log with whom it goes to.
    /// </summary>
    public void ChatMessageServer(ClientInfo sender, EChatType chatType, int senderEntityId, string message, string senderName, bool localize, List<int> recipientEntityIds)
    {
        string recipients = recipientEntityIds == null
            ? "all"
            : string.Join(", ", recipientEntityIds.Select(ClientInfo.Describe));
        Log.Out("Chat ({0}) to {1}: {2}", chatType, recipients, message);
    }

    public void PlaySoundAtPositionServer(Vector3 position, string soundName, AudioRolloffMode rolloff, int range)
    {
        Log.Out("Sound {0} at {1} to all", soundName, position);
    }

    /// <summary>
    /// This only logs the explosion and, with removeBlock, clears the one cell at blockPosition. No
    /// other block in the radius is damaged and no entity is hurt, unlike an explosion in the game,
    /// which damages blocks and entities in range.
    /// </summary>
    public void ExplosionServer(int clusterIndex, Vector3 worldPosition, Vector3i blockPosition, Quaternion rotation, ExplosionData data, int entityId, float delay, bool removeBlock, ItemValue explosive)
    {
        Log.Out("Explosion at {0} (block {1}) to all: blast {2}, block damage {3} radius {4}, entity damage {5} radius {6}, particle {7}{8}",
            worldPosition, blockPosition.ToStringNoBlanks(), data.BlastPower, data.BlockDamage, data.BlockRadius,
            data.EntityDamage, data.EntityRadius, data.ParticleIndex,
            data.BuffActions == null ? "" : ", buffs " + string.Join(",", data.BuffActions));
        if (removeBlock)
        {
            World.SetBlock(blockPosition, BlockValue.Air);
        }
    }

    public void SetBlocksRPC(List<BlockChangeInfo> changes)
    {
        World.SetBlocksRPC(changes);
    }
}

public enum EChatType
{
    Global,
    Friends,
    Party,
    Whisper
}

public struct ExplosionData
{
    public string BlockTags;
    public int BlastPower;
    public float BlockDamage;
    public float BlockRadius;
    public float EntityDamage;
    public int EntityRadius;
    public int ParticleIndex;
    public List<string> BuffActions;
}
