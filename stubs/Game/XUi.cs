/*
 * Stand-in for the game's XUi window controllers that the mod uses. It is not the game's code:
 * controllers find their children by id, labels hold text, and the methods that the mod patches
 * are declared (as overrides) on the class that each patch names.
 */
using System.Collections.Generic;

public class XUi
{
    public VehicleUI Vehicle = new VehicleUI();
    public PlayerUI playerUI = new PlayerUI();
}

public class VehicleUI
{
    public EntityVehicle CurrentVehicle;
}

public class PlayerUI
{
    public EntityPlayerLocal entityPlayer;
}

public class XUiView
{
}

public class XUiV_Label : XUiView
{
    public string Text = "";
}

public class XUiWindowGroup
{
    public XUiController Controller;
}

public class XUiController
{
    public string Id;
    public XUi xui;
    public XUiView ViewComponent;
    public XUiWindowGroup WindowGroup;
    public readonly List<XUiController> Children = new List<XUiController>();

    /// <summary>
    /// The first controller with that id below this one, searched depth first, or null.
    /// </summary>
    public XUiController GetChildById(string id)
    {
        foreach (XUiController child in Children)
        {
            if (child.Id == id) return child;
            XUiController found = child.GetChildById(id);
            if (found != null) return found;
        }
        return null;
    }

    public virtual void Update(float _dt)
    {
    }

    public virtual bool GetBindingValueInternal(ref string value, string bindingName)
    {
        return false;
    }
}

public class XUiC_VehicleStats : XUiController
{
    public override void Update(float _dt)
    {
    }

    public override bool GetBindingValueInternal(ref string value, string bindingName)
    {
        return false;
    }
}

public class XUiC_BagStorageWindowGroup : XUiController
{
    public Entity Entity;
}

public class XUiC_BagContainer : XUiController
{
    public Bag Bag;

    public override void Update(float _dt)
    {
    }

    public override bool GetBindingValueInternal(ref string _value, string _bindingName)
    {
        return false;
    }
}

public class XUiC_ItemStack : XUiController
{
    public ItemStack ItemStack;
    public bool AttributeLock;
}

public class XUiC_Backpack : XUiController
{
    /// <summary>
    /// Slots from this index on are locked, as the game's slot encumbrance does.
    /// </summary>
    public int UnlockedSlots = int.MaxValue;
    private XUiC_ItemStack[] itemStackControllers = new XUiC_ItemStack[0];

    public virtual void SetStacks(ItemStack[] stacks)
    {
        itemStackControllers = new XUiC_ItemStack[stacks.Length];
        for (int i = 0; i < stacks.Length; i++)
        {
            itemStackControllers[i] = new XUiC_ItemStack { ItemStack = stacks[i], AttributeLock = i >= UnlockedSlots };
        }
    }

    public XUiC_ItemStack[] GetItemStackControllers()
    {
        return itemStackControllers;
    }
}

public class XUiC_BackpackWindow : XUiController
{
    public override void Update(float _dt)
    {
    }

    public override bool GetBindingValueInternal(ref string value, string bindingName)
    {
        return false;
    }
}

public class XUiC_ItemInfoWindow : XUiController
{
    public ItemStack itemStack;

    /// <summary>
    /// Answers itemdescription with the localized name of the item shown.
    /// </summary>
    public override bool GetBindingValueInternal(ref string value, string bindingName)
    {
        if (bindingName != "itemdescription") return false;
        value = itemStack == null || itemStack.IsEmpty() ? "" : Localization.Get(itemStack.itemValue.ItemClass.GetItemName());
        return true;
    }
}
