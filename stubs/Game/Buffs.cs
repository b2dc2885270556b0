// Stands in for the game's buffs, localized text and game stats; this is not the game's code.
// Their definitions come from the sample data and from a mod's Config.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class BuffClass
{
    public string Name;
    public bool Hidden;

    public string LocalizedName
    {
        get { return Localization.Get(Name); }
    }
}

public static class BuffManager
{
    public static Dictionary<string, BuffClass> Buffs = new Dictionary<string, BuffClass>();

    public static BuffClass GetBuff(string name)
    {
        Buffs.TryGetValue(name, out BuffClass buff);
        return buff;
    }
}

public class BuffValue
{
    public BuffClass BuffClass;
}

public class EntityBuffs
{
    public readonly List<BuffValue> ActiveBuffs = new List<BuffValue>();
    internal readonly Dictionary<string, float> customVars = new Dictionary<string, float>();

    /// <summary>
    /// A buff that no config defines is not added, nor one that is already active.
    /// </summary>
    public bool AddBuff(string name, int instigatorId = -1, bool netSync = true, bool intrinsic = false, bool fromOther = false, float duration = -1)
    {
        BuffClass buff = BuffManager.GetBuff(name);
        if (buff == null || HasBuff(name))
        {
            return false;
        }
        ActiveBuffs.Add(new BuffValue { BuffClass = buff });
        return true;
    }

    public void RemoveBuff(string name, bool netSync = true)
    {
        ActiveBuffs.RemoveAll(buff => buff.BuffClass.Name == name);
    }

    public void SetCustomVar(string name, float value, bool netSync = true)
    {
        customVars[name] = value;
    }

    internal bool HasBuff(string name)
    {
        return ActiveBuffs.Any(buff => buff.BuffClass.Name == name);
    }
}

public static class Localization
{
    internal static readonly Dictionary<string, string> texts = new Dictionary<string, string>();

    /// <summary>
    /// The key itself where there is no text for it.
    /// </summary>
    public static string Get(string key)
    {
        return texts.TryGetValue(key, out string text) ? text : key;
    }
}

public enum EnumGameStats
{
    DayNightLength,
    BloodMoonEnemyCount,
    LootAbundance,
    XPMultiplier,
    AirDropMarker,
    EnemySpawnMode
}

public class GameStats
{
    public static GameStats Instance = new GameStats();

    internal readonly Dictionary<EnumGameStats, object> values = new Dictionary<EnumGameStats, object>();

    /// <summary>
    /// Reads the text as the stat's type: int, float or bool. Throws on a value of another form.
    /// </summary>
    public static object Parse(EnumGameStats stat, string text)
    {
        object current = Instance.values[stat];
        if (current is int)
        {
            return int.Parse(text, CultureInfo.InvariantCulture);
        }
        if (current is float)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
        return bool.Parse(text);
    }

    public static void SetObject(EnumGameStats stat, object value)
    {
        Instance.values[stat] = value;
    }

    public override string ToString()
    {
        return string.Join(", ", values.Select(entry => entry.Key + "=" + Convert.ToString(entry.Value, CultureInfo.InvariantCulture)));
    }
}

public static class EnumUtils
{
    /// <summary>
    /// Throws for a name, or a number, that the enum doesn't define.
    /// </summary>
    public static T Parse<T>(string text, bool ignoreCase = false) where T : struct, Enum
    {
        T value = Enum.Parse<T>(text, ignoreCase);
        if (!Enum.IsDefined(value))
        {
            throw new ArgumentException("Undefined value " + text);
        }
        return value;
    }

    public static string ToStringCached<T>(T value) where T : struct, Enum
    {
        return value.ToString();
    }
}
