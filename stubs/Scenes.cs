// Stand-in for the game's scene files (.tscn), which are not in the repository: each builder makes
// the node tree that one scene holds, with just the nodes that the game's scripts look up, bind or
// need placed, made from the game's own classes. Buttons are wired to their OnPress_ handlers, and
// menus start hidden.
using System;
using Godot;
using HHH;

namespace Play
{
	public static class Scenes
	{
		public static void Register()
		{
			PackedScene.Register("res://scenes/Game.tscn", Game);
			PackedScene.Register("res://scenes/avatar.tscn", () => New<AvatarController>("Avatar"));
			PackedScene.Register("res://scenes/humanoid.tscn", () => New<HumanoidController>("Humanoid",
				New<AnimationPlayer>("LowerBodyAnimator"), New<InteractionSpaceController>("InteractionSpace")));
			PackedScene.Register("res://scenes/plants/food_thing.tscn", () => New<FoodController>("FoodThing",
				New<InteractionSpaceController>("InteractionSpace")));
			PackedScene.Register("res://scenes/plants/dead_tree.tscn", () => New<Sprite2D>("DeadTree"));
			PackedScene.Register("res://scenes/interaction_button.tscn", () => New<TextureButton>("InteractionButton",
				New<TextureRect>("InteractionIcon")));
			PackedScene.Register("res://scenes/ui/inventory_slot.tscn", () => New<InventorySlotController>("InventorySlot",
				New<Label>("Quantity"), New<TextureRect>("Texture"), New<TextureProgressBar>("EncumbranceRatio")));
			PackedScene.Register("res://scenes/thought_box.tscn", () => New<Control>("ThoughtBox"));
		}

		private static Node Game()
		{
			var world = New<WorldGeneratorController>("World",
				New<ChunkGeneratorController>("Ground"),
				New<Node2D>("Things", New<Node2D>("Entities")),
				With(New<FireAutoPlay>("Campfire"), fire => fire.Position = new Vector2(8.5f, 5.5f) * 32 * 32),
				New<SunlightController>("Sunlight"),
				With(New<ShadowsController>("Shadows"), shadows => shadows.Material = new ShaderMaterial()));
			world.RenderDistance = 1;

			var mainMenu = Menu<MainMenu>("MainMenu");
			mainMenu.AddChild(Button("DebugWorldButton", "Debug World", mainMenu.OnPress_DebugWorldButton));
			mainMenu.AddChild(Button("QuitGameButton", "Quit Game", mainMenu.OnPress_QuitGameButton));

			var debugMenu = Menu<DebugMenu>("DebugMenu", New<Label>("DebugStats"),
				Value(New<HSlider>("SpeedSlider"), 3), Value(New<HSlider>("MapSizeSlider"), 1), New<TextureRect>("Map"),
				Value(New<SpinBox>("RegenWorld_XSize"), 64), Value(New<SpinBox>("RegenWorld_YSize"), 64));
			debugMenu.AddChild(Button("RegenerateWorldButton", "Regenerate World", debugMenu.OnPress_RegenerateWorldButton));
			debugMenu.AddChild(Button("SkipNightButton", "Skip Night", debugMenu.OnPress_SkipNightButton));

			var ui = New<UIController>("UI",
				Menu<HUDMenu>("HUD", With(New<NinePatchRect>("Thoughts",
					New<ThoughtContainerController>("ThoughtContainer"), New<Label>("Description")), tab => tab.Size = new Vector2(120, 64))),
				mainMenu,
				debugMenu,
				Menu<InteractionMenu>("InteractionMenu",
					New<NinePatchRect>("InteractionButtonsContainerBackground", New<HFlowContainer>("InteractionButtonsContainer")),
					New<NinePatchRect>("InteractionInfoBackground", New<Label>("InteractionInfo")),
					New<NinePatchRect>("InfoBackground", New<Label>("Info"))),
				Menu<AvatarMenu>("AvatarMenu",
					New<AvatarPageSelectController>("PageSelect", With(New<Label>("Inventory"), label => label.Text = "Inventory")),
					With(New<InventoryPageController>("InventoryPage",
						New<ProgressBar>("TotalEncumbrance"),
						New<NinePatchRect>("InteractionInfoBackground", New<Label>("InteractionInfo")),
						New<NinePatchRect>("InteractionButtonsContainerBackground", New<HFlowContainer>("InteractionButtonsContainer")),
						New<HFlowContainer>("InventorySlotsContainer")), page => page.Visible = false)));

			return New<Node2D>("Root", world, ui);
		}

		/// <summary>Creates a node the way the engine does, through its constructor even when it is not public.</summary>
		private static T New<T>(string name, params Node[] children) where T : Node
		{
			var node = (T)Activator.CreateInstance(typeof(T), true);
			node.Name = name;
			foreach (var child in children) node.AddChild(child);
			return node;
		}

		private static T With<T>(T node, Action<T> set)
		{
			set(node);
			return node;
		}

		private static T Menu<T>(string name, params Node[] children) where T : Control =>
			With(New<T>(name, children), menu => menu.Visible = false);

		private static T Value<T>(T range, double value) where T : Godot.Range => With(range, r => r.Value = value);

		private static Button Button(string name, string text, Action onPress)
		{
			var button = New<Button>(name);
			button.Text = text;
			button.Pressed += onPress;
			return button;
		}
	}
}
