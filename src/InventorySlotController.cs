using Godot;

public partial class InventorySlotController : Button
{
    private HHH.Avatar avatar;
    public HHH.IItem Item { get; private set; } // we can call item but we're not allowed to edit it
    public int AmountOfItem { get; set; } // editing amount of item is allowed ó.O
    private TextureProgressBar totalEncumbranceBar;

    public override void _Ready()
    {
        avatar = HHH.Program.Inject<HHH.Avatar>();
        totalEncumbranceBar = GetNodeOrNull<TextureProgressBar>("EncumbranceRatio"); // try to get reference to bar
        // This only applies when Item was set before the node entered the tree. SetItem attaches
        // its own handler.
        if(Item != null)
        {
            GD.Print("so yea");
            Item.OnRemoveFromWorld += () =>
            {
                GD.Print("reduced item in inventory");
                AmountOfItem--;
            };
        }
    }

    public override void _Process(double delta)
    {
        if(this.Visible)
        {
            // A slot with no item, or with a zero count, shows as empty.
            if (Item != null && AmountOfItem > 0)
            {
                GetNode<Label>("Quantity").Text = AmountOfItem.ToString();
                GetNode<TextureRect>("Texture").Texture = Item.Texture;
                GetNode<TextureRect>("Texture").Modulate = Item.Color;
            }
            else
            {
                GetNode<Label>("Quantity").Text = "";
                GetNode<TextureRect>("Texture").Texture = null;
            }

            if (avatar != null && Item != null && totalEncumbranceBar != null)
            {
                // This is the stack's share of the carry limit on a 0–100 scale: weight × count ÷
                // limit × 100.
                var percentOfTotalInvWeightThisItemIs = Item.Encumbrance * AmountOfItem / avatar.Inventory.MaxEncumbrance * 100; // get the percent
                totalEncumbranceBar.Value = percentOfTotalInvWeightThisItemIs;
            }
        }
    }

    public void SetItem(HHH.IItem item)
    {
        // The slot keeps one handler, on the item it shows; before the slot is ready, _Ready
        // attaches its own handler instead. A null item empties the slot.
        if (Item != null) Item.OnRemoveFromWorld -= ItemRemoved;
        Item = item;
        if (item != null && IsNodeReady()) item.OnRemoveFromWorld += ItemRemoved;
    }

    private void ItemRemoved()
    {
        GD.Print("reduced item in inventory");
        DecreaseByOne();
    }

    public void DecreaseByOne()
    {
        // The count stops at zero. Only a call made when it is already zero clears Item, so going
        // from 1 to 0 keeps the item.
        if(AmountOfItem > 0)
        {
            AmountOfItem--;
        }
        else
        {
            Item = null;
        }
    }
}
