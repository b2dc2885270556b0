// Stands in for the game's entities, entity classes and factory; this is not the game's code.
// An entity is dead when its health is 0, and stays in the world until it is removed.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum EnumDamageSource
{
    Internal,
    External
}

public enum EnumDamageTypes
{
    None,
    Suicide,
    VehicleInside
}

public enum EnumRemoveEntityReason
{
    Killed,
    Despawned,
    Unloaded
}

public enum EnumSpawnerSource
{
    Unknown,
    StaticSpawner,
    Dynamic
}

public class DamageSource
{
    internal readonly int attackerId;

    /// <summary>
    /// The attacker, where there is one, is named by entity id.
    /// </summary>
    public DamageSource(EnumDamageSource source, EnumDamageTypes damageType, int attackerId = -1)
    {
        // Only the attacker id is kept in this stub; the source and damage type passed in are
        // dropped, unlike the game's damage source, which keeps both.
        this.attackerId = attackerId;
    }
}

public class Entity
{
    public int entityId;
    public int entityClass;
    public string name;
    public Vector3 position;
    public Vector3 rotation;
    public Entity AttachedToEntity;
    public string spawnByName;
    public int spawnById;
    public bool spawnByAllowShare;
    public Transform RootTransform = new Transform();

    internal int health = 1;
    internal Vector3 motion;
    internal EnumSpawnerSource spawnerSource;

    public Quaternion qrotation
    {
        get
        {
            double half = rotation.y * Math.PI / 360;
            return new Quaternion(0, (float)Math.Sin(half), 0, (float)Math.Cos(half));
        }
    }

    public Vector3 GetPosition()
    {
        return position;
    }

    public Vector3i GetBlockPosition()
    {
        return World.worldToBlockPos(position);
    }

    public void SetPosition(Vector3 pos, bool notifyPhysics = true)
    {
        position = pos;
    }

    public void SetRotation(Vector3 rot)
    {
        rotation = rot;
    }

    /// <summary>
    /// How far the entity moves in one second.
    /// </summary>
    public Vector3 GetVelocityPerSecond()
    {
        return motion;
    }

    public bool IsAlive()
    {
        return !IsDead();
    }

    public bool IsDead()
    {
        return health <= 0;
    }

    public string GetDebugName()
    {
        return name;
    }

    public void SetSpawnerSource(EnumSpawnerSource source)
    {
        spawnerSource = source;
    }

    /// <summary>
    /// Takes the damage from the health. At 0 the entity is dead and the kill event is raised,
    /// with the attacker that the damage source names, if any.
    /// </summary>
    public int DamageEntity(DamageSource source, int strength, bool critical, float impulse)
    {
        if (IsDead())
        {
            return 0;
        }

        int dealt = Math.Min(strength, health);
        health -= dealt;
        Entity attacker = source == null ? null : GameManager.Instance.World.GetEntity(source.attackerId);
        if (attacker is EntityPlayer player)
        {
            player.damagedTarget = this;
        }
        if (health == 0)
        {
            ModEvents.EntityKilled.Invoke(this, attacker);
        }
        return dealt;
    }

    public override string ToString()
    {
        return GetType().Name + " " + name;
    }
}

public class Progression
{
    public int Level;
}

public class EntityAlive : Entity
{
    public bool IsSleeping;
    public bool Electrocuted;
    public int count;
    public int gameStage;
    public readonly EntityBuffs Buffs = new EntityBuffs();
    public readonly Progression Progression = new Progression();

    internal EntityAlive attackTarget;
    internal Vector3? investigatePosition;

    public string EntityName
    {
        get { return name; }
    }

    public int Health
    {
        get { return health; }
    }

    public void SetAttackTarget(EntityAlive target, int ticks)
    {
        // The ticks are ignored in this stub, so the target stays until it is set again, unlike
        // the game, which keeps it only for that many ticks.
        attackTarget = target;
    }

    public void SetInvestigatePosition(Vector3 pos, int ticks, bool run)
    {
        // The ticks and the run flag are ignored in this stub, so only the position is kept,
        // unlike the game, which uses both for how long and how the entity goes there.
        investigatePosition = pos;
    }
}

public struct SpawnPosition
{
    public Vector3 position;

    public Vector3i ToBlockPos()
    {
        return World.worldToBlockPos(position);
    }
}

/// <summary>
/// A player's spawn points: the bedroll kept in the player's persistent data.
/// </summary>
public class SpawnPointList
{
    private readonly PersistentPlayerData data;

    internal SpawnPointList(PersistentPlayerData data)
    {
        this.data = data;
    }

    public int Count
    {
        get { return data != null && data.HasBedrollPos ? 1 : 0; }
    }

    public Vector3i GetPos()
    {
        return data.BedrollPos;
    }
}

public class EntityPlayer : EntityAlive
{
    public SpawnPosition lastSpawnPosition;
    internal Entity damagedTarget;

    public SpawnPointList SpawnPoints
    {
        get { return new SpawnPointList(GameManager.Instance.persistentPlayers.GetPlayerDataFromEntityID(entityId)); }
    }

    public Entity GetDamagedTarget()
    {
        return damagedTarget;
    }

    /// <summary>
    /// Tells every client that the player gets off what he rides.
    /// </summary>
    public void SendDetach()
    {
        Log.Out("Detach {0} from {1} to all", ClientInfo.Describe(entityId), AttachedToEntity == null ? "nothing" : AttachedToEntity.name + " (" + AttachedToEntity.entityId + ")");
    }
}

public class EntityEnemy : EntityAlive
{
}

public class EntityZombie : EntityEnemy
{
}

public class EntityEnemyAnimal : EntityEnemy
{
}

public class EntityAnimal : EntityAlive
{
}

public class EntityAnimalRabbit : EntityAnimal
{
}

public class Vehicle
{
    internal bool hasEngine;
    internal float maxFuel;
    internal float fuel;

    public bool HasEnginePart()
    {
        return hasEngine;
    }

    public float GetMaxFuelLevel()
    {
        return maxFuel;
    }

    public void SetFuelLevel(float level)
    {
        fuel = level;
    }
}

public class Bag
{
    internal ItemStack[] slots = new ItemStack[0];

    public ItemStack[] GetSlots()
    {
        return slots;
    }
}

public class EntityVehicle : EntityAlive
{
    public Bag bag = new Bag();
    internal readonly Vehicle vehicle = new Vehicle();

    public Vehicle GetVehicle()
    {
        return vehicle;
    }
}

public class EntitySupplyCrate : Entity
{
}

public class EntityLootContainer : Entity
{
    internal ItemStack[] content = new ItemStack[0];

    public void SetContent(ItemStack[] stacks)
    {
        content = stacks;
    }
}

public class EntityBackpack : EntityLootContainer
{
}

public class EntityItem : Entity
{
    internal ItemStack itemStack;
    internal int belongsPlayerId = -1;
}

public class EntityCreationData
{
    public int entityClass;
    public int id;
    public ItemStack itemStack;
    public Vector3 pos;
    public float lifetime;
    public int belongsPlayerId = -1;
}

public class EntityClassList
{
    public readonly Dictionary<int, EntityClass> Dict = new Dictionary<int, EntityClass>();
}

public class EntityClass
{
    public static EntityClassList list = new EntityClassList();

    public string entityClassName;
    public Type classname;
    internal int health = 100;
    internal bool hasEngine;
    internal float maxFuel;

    public static int FromString(string name)
    {
        return name.GetHashCode();
    }
}

public static class EntityFactory
{
    public static int nextEntityID = 1;

    public static Entity CreateEntity(int classId, Vector3 pos, Vector3 rot = default(Vector3))
    {
        return CreateEntity(classId, nextEntityID++, pos, rot);
    }

    /// <summary>
    /// A new entity of the class, not yet in the world; null for an unknown class.
    /// </summary>
    public static Entity CreateEntity(int classId, int id, Vector3 pos, Vector3 rot)
    {
        if (!EntityClass.list.Dict.TryGetValue(classId, out EntityClass entityClass))
        {
            return null;
        }

        Entity entity = (Entity)Activator.CreateInstance(entityClass.classname);
        entity.entityId = id;
        entity.entityClass = classId;
        entity.name = entityClass.entityClassName;
        entity.RootTransform.name = entityClass.entityClassName;
        entity.position = pos;
        entity.rotation = rot;
        entity.health = entityClass.health;
        if (entity is EntityVehicle vehicle)
        {
            vehicle.vehicle.hasEngine = entityClass.hasEngine;
            vehicle.vehicle.maxFuel = entityClass.maxFuel;
            vehicle.vehicle.fuel = entityClass.maxFuel;
        }
        return entity;
    }

    public static Entity CreateEntity(EntityCreationData data)
    {
        Entity entity = CreateEntity(data.entityClass, data.id, data.pos, new Vector3());
        if (entity is EntityItem item)
        {
            item.itemStack = data.itemStack;
            item.belongsPlayerId = data.belongsPlayerId;
        }
        return entity;
    }
}

public static class EntityGroups
{
    internal static readonly Dictionary<string, List<int>> groups = new Dictionary<string, List<int>>();
    private static readonly Dictionary<string, int> turns = new Dictionary<string, int>();

    /// <summary>
    /// The group's classes are handed out in turn, so that the same calls give the same classes.
    /// 0 for an unknown or empty group.
    /// </summary>
    public static int GetRandomFromGroup(string groupName, ref int lastClassId)
    {
        if (groupName == null || !groups.TryGetValue(groupName, out List<int> members) || members.Count == 0)
        {
            return 0;
        }

        turns.TryGetValue(groupName, out int turn);
        turns[groupName] = turn + 1;
        lastClassId = members[turn % members.Count];
        return lastClassId;
    }

    internal static void Clear()
    {
        groups.Clear();
        turns.Clear();
    }
}
