// Stands in for the game's items and item stacks; this is not the game's code. The items
// themselves come from the sample data (items.xml).
using System;
using System.Collections.Generic;
using System.Linq;

public class ItemClass
{
    /// <summary>
    /// By item type; type 0 is no item.
    /// </summary>
    public static ItemClass[] list = new ItemClass[1];
    public static List<string> ItemNames = new List<string>();

    internal string name;
    internal bool hasQuality;
    internal string[] subItems = new string[0];

    public bool HasQuality
    {
        get { return hasQuality; }
    }

    public bool HasSubItems
    {
        get { return subItems.Length > 0; }
    }

    public string GetLocalizedItemName()
    {
        return Localization.Get(name);
    }

    public static ItemClass GetItemClass(string itemName, bool caseInsensitive = false)
    {
        StringComparison comparison = caseInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        return list.FirstOrDefault(itemClass => itemClass != null && string.Equals(itemClass.name, itemName, comparison));
    }

    /// <summary>
    /// ItemValue.None for an unknown name.
    /// </summary>
    public static ItemValue GetItem(string itemName, bool caseInsensitive = false)
    {
        ItemClass itemClass = GetItemClass(itemName, caseInsensitive);
        return itemClass == null ? ItemValue.None : new ItemValue(Array.IndexOf(list, itemClass));
    }
}

public class ItemValue
{
    public static readonly ItemValue None = new ItemValue();

    public int type;
    public int Quality;
    public ItemValue[] Modifications = new ItemValue[0];

    public ItemValue()
    {
    }

    /// <summary>
    /// An item of the type at the lowest quality, with one modification for each of its
    /// sub-items.
    /// </summary>
    public ItemValue(int type, bool createDefault = false)
    {
        this.type = type;
        ItemClass itemClass = ItemClass.list[type];
        Quality = itemClass.HasQuality ? 1 : 0;
        Modifications = itemClass.subItems.Select(subItem => new ItemValue(ItemClass.GetItem(subItem).type, createDefault)).ToArray();
    }

    public override string ToString()
    {
        string text = type == 0 ? "none" : ItemClass.list[type].name;
        if (Quality > 0)
        {
            text += " quality " + Quality;
        }
        if (Modifications.Length > 0)
        {
            text += " [" + string.Join(", ", Modifications.Select(mod => mod.ToString())) + "]";
        }
        return text;
    }
}

public class ItemStack
{
    public ItemValue itemValue;
    public int count;

    public ItemStack(ItemValue itemValue, int count)
    {
        this.itemValue = itemValue;
        this.count = count;
    }

    public static ItemStack[] Clone(ItemStack[] stacks)
    {
        return stacks.Select(stack => new ItemStack(stack.itemValue, stack.count)).ToArray();
    }

    public override string ToString()
    {
        return count + "x " + itemValue;
    }
}
