// Stands in for the game's persistent player data; this is not the game's code.
using System.Collections.Generic;

public class PersistentPlayerData
{
    public int EntityId;
    internal Vector3i? bedroll;

    public bool HasBedrollPos
    {
        get { return bedroll.HasValue; }
    }

    public Vector3i BedrollPos
    {
        get { return bedroll.GetValueOrDefault(); }
    }

    public void ClearBedroll()
    {
        bedroll = null;
    }
}

public class PersistentPlayerList
{
    /// <summary>
    /// Land claim block positions and their owners.
    /// </summary>
    public readonly Dictionary<Vector3i, PersistentPlayerData> m_lpBlockMap = new Dictionary<Vector3i, PersistentPlayerData>();
    internal readonly Dictionary<int, PersistentPlayerData> players = new Dictionary<int, PersistentPlayerData>();

    public PersistentPlayerData GetPlayerDataFromEntityID(int entityId)
    {
        players.TryGetValue(entityId, out PersistentPlayerData data);
        return data;
    }

    public void RemoveLandProtectionBlock(Vector3i position)
    {
        m_lpBlockMap.Remove(position);
    }
}
