using Godot;
using System.Collections.Generic;
using HHH;

[GlobalClass]
public partial class Item : Resource, IItem
{
    // -------------------------------------
    // Interface Data Descriptions
    // -------------------------------------
    [Export] public bool Unique { get; set; }
    [Export] public string DisplayName { get; set; } = "Item"; // Default
    [Export] public float Encumbrance { get; set; } = 1.0f; //Default

    [Export] public Texture2D Texture { get; set; } = GD.Load<Texture2D>("res://assets/items/thing.png"); //Default
    [Export] public Color Color { get; set; } = Colors.White;
    
    // -------------------------------------
    // Interface Events
    // -------------------------------------
    public VoidEventHandler OnRemoveFromWorld { get; set; }
	public PixelEventHandler OnPlaceInWorld { get; set; }
    public List<Interaction> Interactions { get; }

    #region Extra Data

    // We also track the inventory if we're in a players inventory.
    // Pickup is offered only outside an inventory, Drop only inside one.
    private Inventory container = null;
    public Inventory Container
    {
        get => container;
        set { container = value; Interactions[0].Condition = value == null; Interactions[1].Condition = value != null; }
    }

    #endregion

    /// <summary>
    /// Each item gets its own Pickup and Drop closures bound to this instance.
    /// </summary>
    public Item()
    {
	    Interactions = new List<Interaction>
	    {
		    new()
		    {
			    Name = "Pickup",
			    Description = "Add this to your inventory.",
			    Color = Colors.LightBlue,
			    Icon = GD.Load<Texture2D>("res://assets/interactionIcons/pickupIcon.png"),
			    Condition = Container == null,
			    Function = () =>
			    {
				    // Container is assigned before AddItem, so the item already knows its
				    // inventory during the add. A missing Avatar leaves Container null.
				    Container = Program.Inject<Avatar>()?.Inventory;
				    Container?.AddItem(this);
				    OnRemoveFromWorld?.Invoke();
			    }
		    },
		    new()
		    {
			    Name = "Drop",
			    Description = "Remove this from your inventory and place it on the ground.",
			    Color = Colors.LightBlue,
			    Icon = GD.Load<Texture2D>("res://assets/interactionIcons/dropIcon.png"),
			    Condition = Container != null,
			    Function = () =>
			    {
				    // The inventory is cleared first, so the item is never both held and placed. It
				    // keeps its Container while more of its kind are held.
				    if (Container != null)
				    {
					    Container.RemoveItem(this);
					    if (!Container.ItemQuantities.ContainsKey(this)) Container = null;
				    }

				    // With no Avatar or no Subject, the item leaves the inventory but
				    // OnPlaceInWorld is not raised. It is placed at the Subject's Position.
				    var player = Program.Inject<Avatar>();
				    if (player?.Subject != null) OnPlaceInWorld?.Invoke(player.Subject.Position);
			    }
		    },
	    };
    }
}
