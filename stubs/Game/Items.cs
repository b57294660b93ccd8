/*
 * Stand-in for the game's item, bag, localization and mod-loading types that the mod uses. It is
 * not the game's code: one item class and type number per item name, items and stacks that know
 * when they are empty, a bag of slots, and a settable localization table.
 */
using System.Collections.Generic;
using System.Globalization;

public interface IModApi
{
    void InitMod(Mod _modInstance);
}

/// <summary>
/// The handle the game passes to a mod's InitMod.
/// </summary>
public class Mod
{
}

public class ItemClass
{
    /// <summary>
    /// Classes by type number; type 0 is the empty item and has none.
    /// </summary>
    private static readonly List<ItemClass> list = new List<ItemClass> { null };
    private static readonly Dictionary<string, ItemClass> byName = new Dictionary<string, ItemClass>();

    public readonly int Id;
    private readonly string name;

    public bool Block;
    public int BlockWeight;
    public int? Weight;
    public ItemProperties Properties = new ItemProperties();
    public ItemEffects Effects = new ItemEffects();

    private ItemClass(string name, int id)
    {
        this.name = name;
        Id = id;
    }

    /// <summary>
    /// The one class of an item name, created with the next type number on first use.
    /// </summary>
    public static ItemClass GetItemClass(string name)
    {
        if (byName.TryGetValue(name, out ItemClass ic)) return ic;
        ic = new ItemClass(name, list.Count);
        list.Add(ic);
        byName[name] = ic;
        return ic;
    }

    public static ItemClass ForType(int type)
    {
        return type > 0 && type < list.Count ? list[type] : null;
    }

    public string GetItemName()
    {
        return name;
    }

    public bool IsBlock()
    {
        return Block;
    }

    public int GetWeight()
    {
        return BlockWeight;
    }
}

public class ItemProperties
{
    public Dictionary<string, string> Values = new Dictionary<string, string>();
}

public class ItemEffects
{
    public List<MinEffectGroup> EffectGroups = new List<MinEffectGroup>();
}

public class MinEffectGroup
{
    public List<PassiveEffect> PassiveEffects = new List<PassiveEffect>();
}

public enum PassiveEffects
{
    None,
    CarryCapacity
}

public class PassiveEffect
{
    public PassiveEffects Type;
    public float[] Values;
}

public class ItemValue
{
    public int type;
    public ItemValue[] Modifications = new ItemValue[0];
    /// <summary>
    /// Data that other mods keep on the item itself, by key.
    /// </summary>
    public Dictionary<string, object> Metadata = new Dictionary<string, object>();

    public ItemValue()
    {
    }

    public ItemValue(string itemName, params ItemValue[] modifications)
    {
        type = ItemClass.GetItemClass(itemName).Id;
        Modifications = modifications;
    }

    public ItemClass ItemClass
    {
        get { return ItemClass.ForType(type); }
    }

    public bool IsEmpty()
    {
        return type == 0;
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

    public bool IsEmpty()
    {
        return itemValue == null || itemValue.IsEmpty() || count <= 0;
    }
}

public class Bag
{
    private readonly ItemStack[] slots;

    public Bag(params ItemStack[] slots)
    {
        this.slots = slots;
    }

    public ItemStack[] GetSlots()
    {
        return slots;
    }
}

public static class Localization
{
    public static Dictionary<string, string> Texts = new Dictionary<string, string>();
    public static string ActiveLanguage = "English";

    public static string Get(string key)
    {
        return Get(key, false);
    }

    /// <summary>
    /// The text of a key, or the key itself when the table has no text for it. The mod passes
    /// false for the flag, so the stand-in does not read it.
    /// </summary>
    public static string Get(string key, bool caseInsensitive)
    {
        return Texts.TryGetValue(key, out string text) ? text : key;
    }
}

public static class StringParsers
{
    public static bool TryParseFloat(string s, out float result)
    {
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
    }
}
