// Stands in for the game's block types; this is not the game's code. The blocks themselves
// come from the sample data (blocks.xml), air first.
using System;
using System.Collections.Generic;

public enum BlockTags
{
    None,
    StructureSupport
}

public class BlockShape
{
    public bool IsSolidSpace;
}

public class MultiBlockArray
{
    internal int height;

    /// <summary>
    /// The nearest cell below the child that holds the same block as a parent.
    /// </summary>
    public Vector3i GetParentPos(Vector3i childPos, BlockValue blockValue)
    {
        for (int dy = 1; dy < height; dy++)
        {
            Vector3i below = new Vector3i(childPos.x, childPos.y - dy, childPos.z);
            BlockValue belowValue = GameManager.Instance.World.GetBlock(below);
            if (belowValue.type == blockValue.type && !belowValue.ischild)
            {
                return below;
            }
        }
        return childPos;
    }
}

public class Block
{
    public static Block[] list = new Block[0];
    internal static readonly Dictionary<string, int> ids = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

    internal string blockName;
    public bool IsCollideMovement = true;
    public BlockShape shape = new BlockShape { IsSolidSpace = true };
    public BlockTags BlockTag;
    public string IndexName;
    public bool isMultiBlock;
    public MultiBlockArray multiBlockPos;

    /// <summary>
    /// An unknown name gives air.
    /// </summary>
    public static BlockValue GetBlockValue(string blockName, bool caseInsensitive = false)
    {
        if (ids.TryGetValue(blockName, out int type) && (caseInsensitive || list[type].blockName == blockName))
        {
            return new BlockValue { type = type };
        }
        return BlockValue.Air;
    }
}

public class BlockDoor : Block
{
}

public class BlockDoorSecure : Block
{
}

public struct BlockValue
{
    public static readonly BlockValue Air = new BlockValue();

    public int type;
    public byte rotation;
    public bool ischild;

    public Block Block
    {
        get { return Block.list[type]; }
    }

    public bool Equals(BlockValue other)
    {
        return type == other.type && rotation == other.rotation && ischild == other.ischild;
    }

    public override bool Equals(object obj)
    {
        return obj is BlockValue other && Equals(other);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(type, rotation, ischild);
    }
}
