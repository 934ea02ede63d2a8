using Godot;
using System.Collections.Generic;
using HHH;

[GlobalClass]
public partial class Food : Resource, IFood
{
	[Export] public bool Unique { get; set; }
	[Export] public string DisplayName { get; set; } = "Food";
	[Export] public float Encumbrance { get; set; } = 1f;
	[Export] public Texture2D Texture { get; set; } = GD.Load<Texture2D>("res://assets/items/thing.png");
	[Export] public Color Color { get; set; } = Colors.LightGreen;


	public VoidEventHandler OnRemoveFromWorld { get; set; }
	public PixelEventHandler OnPlaceInWorld { get; set; }
	public List<Interaction> Interactions { get; set; }
	[Export] public float Nutrition { get; set; } = 5f;
	private Inventory container = null;
	// Pickup is offered only while the food is not in an inventory.
	public Inventory Container
	{
		get => container;
		set { container = value; Interactions[0].Condition = value == null; }
	}
		
	/// <summary>
	/// Every instance builds its own interaction list, and each closure captures this particular
	/// food.
	/// </summary>
	public Food()
	{
		Interactions = new List<Interaction>{
			new Interaction{
				Name = "Pickup",
				Description = "Add this to your inventory.",
				Color = Colors.LightBlue,
				Icon = GD.Load<Texture2D>("res://assets/interactionIcons/pickupIcon.png"),
				Condition = Container == null,
				Function = () => {
					// If no Avatar can be injected, Container stays null, nothing is added, and
					// the removal event still fires below.
					Container = Program.Inject<Avatar>()?.Inventory;
					Container?.AddItem(this);
					OnRemoveFromWorld?.Invoke();
				}
			},
			new()
			{
				Name = "Eat",
				Description = "Take this and eat of it.",
				Color = Colors.LightGreen,
				Icon = GD.Load<Texture2D>("res://assets/interactionIcons/eatIcon.png"),
				Function = () => {
					GD.Print("nom");
					Program.Inject<Avatar>()?.SatiateNeed("Hunger", 10f);
					// Eating works whether the food is held or lying in the world. Held food
					// leaves its inventory, and loses its Container link once none of its kind is
					// left there, before the world is told to remove it.
					if (Container != null)
					{
						Container.RemoveItem(this);
						if (!Container.ItemQuantities.ContainsKey(this)) Container = null;
					}
					OnRemoveFromWorld?.Invoke();
				}
			},
		};
	}
}
