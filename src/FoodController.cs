using System.Collections.Generic;
using Godot;
using HHH;

// I want all food scenes to be identical, so the 
// "random" food determined by FruitService.
	public partial class FoodController : Sprite2D, IInteractable<IItem> {
		UI? ui;
        Avatar? avatar;
        FruitService? fruitService;
 
		public IItem Data { get; set; } = default!;
		/// <summary>
		/// Data is always null at this point because the property initializer sets it to default!.
		/// So the red placeholder is always assigned first.
		/// </summary>
		private FoodController() {
            avatar = Program.Inject<Avatar>();
			// called by Godot when the scene is created. We can set
			// default values if the scene is started directly, but we
			// make test items in _Ready().
            if (Data == null) {
                Data = new Item() { DisplayName = "Red food", Encumbrance = 1f, Color = Colors.Red, Texture = GD.Load<Texture2D>("res://assets/items/foodPlaceholder.png")};
            }
			// Get fruit service.
            fruitService = Program.Inject<FruitService>();
        }

		/// <summary>
		/// If fruitService was injected, the random fruit replaces the placeholder.
		/// </summary>
		public override void _Ready() {
			// Get UI service.
            ui = Program.Inject<UI>();
			
			// Get a randomised fruit item.
            if (fruitService != null)
                Data = fruitService.GetRandomFruit();

			// Set elements to values from the item data.
            if(Data != null) {
                Texture = Data.Texture;
                SelfModulate = Data.Color;
				// Unsubscribed again in the handler. This prevents a removed item from calling
				// back into a freed node.
				Data.OnRemoveFromWorld += CloseInteractionMenuAndRemoveFromWorld;
            }

			// Slight random rotation.
			RotationDegrees = GD.Randf() * 360;
		}

		// When the item is removed from the world for some reason
		// this is called.
		private void CloseInteractionMenuAndRemoveFromWorld() {
			GD.Print("on remove from world fired");
			// close menu if its open for this food.
			if(ui?.GetMenu()?.GetType() == typeof(InteractionMenu)){
                ui?.CloseMenu();
            }
			// unsubscribe funcs
			if(Data != null)
				Data.OnRemoveFromWorld -= CloseInteractionMenuAndRemoveFromWorld;
			// remove from world
			QueueFree();
		}

		private IItem GetRandomItem(){
			List<IItem> testItems = new List<IItem>();
			// Always divides by a zero count here, because the list is never filled.
			return testItems[(int)(GD.Randi() % testItems.Count)];
		}
	}
