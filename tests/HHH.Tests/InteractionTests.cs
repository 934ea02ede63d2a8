/*
 * Checks interactions in the game: right-clicking a thing's interaction space opens the
 * interaction menu with its buttons and slowed time, a double click runs the first interaction
 * only while its condition holds, food is eaten or picked up from the world and eaten or dropped
 * from the inventory, and a tribe member ordered to move walks a straight line of tiles and drops
 * out of the tree and the active entities once moved far away. Food finds things under the layer
 * node of chunk (8, 5), and Click gives the path that rightclick and doubleclick aim at.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;
using Play;
using Xunit;
using static HHH.Tests.Start;

namespace HHH.Tests
{
	public class InteractionTests
	{
		private static FoodController Food(Game game, string name) =>
			game.Node<FoodController>("World/Things/FoodPlaceholderNode2DChunkLayer (8, 5)/" + name);

		private static string Click(FoodController food) => food.GetNode("InteractionSpace").GetPath();

		[Fact]
		public void Right_click_opens_the_interactions_of_a_thing_and_a_double_click_runs_the_first()
		{
			var game = DebugWorld(frames: 25);
			var ui = Inject<UI>();
			var food = Food(game, "FoodThing");

			game.Run("rightclick " + Click(food));
			Assert.IsType<InteractionMenu>(ui.GetMenu());
			Assert.Equal(Constants.SlowTimeScale, Engine.TimeScale, 6);
			// The info label holds the thing's display name and a newline.
			Assert.Equal(food.Data.DisplayName + "\n", game.Node<Label>("UI/InteractionMenu/InfoBackground/Info").Text);
			Assert.Equal(["Pickup", "Eat"], game.Buttons(MenuButtons));
			game.Run("E");
			Assert.IsType<HUDMenu>(ui.GetMenu());
			Assert.Equal(1, Engine.TimeScale);

			// A payload handed to OpenMenu is the one the menu shows.
			var stone = new global::Item { DisplayName = "Stone" };
			ui.OpenMenu<InteractionMenu>(new InteractionUIPayload { Interactee = stone, Interactions = stone.Interactions.ToArray() });
			game.Frames(1);
			Assert.Equal("Stone\n", game.Node<Label>("UI/InteractionMenu/InfoBackground/Info").Text);
			game.Run("E");

			// A double click runs nothing while the first interaction's condition fails.
			food.Data.Interactions[0].Condition = false;
			game.Run("doubleclick " + Click(food));
			Assert.True(food.IsInsideTree());
			food.Data.Interactions[0].Condition = true;
			game.Run("doubleclick " + Click(food));
			Assert.False(food.IsInsideTree());
			// The double click ran Pickup, the first of Pickup and Eat: the thing left the tree
			// and one sits in the inventory.
			Assert.Equal(1, Inject<Avatar>().Inventory.ItemQuantities[food.Data]);
		}

		[Fact]
		public void Food_is_a_fruit_that_can_be_picked_up_eaten_from_the_world_or_the_inventory()
		{
			var game = DebugWorld(frames: 25);
			var avatar = Inject<Avatar>();
			var hunger = avatar.Needs.Single(n => n.Name == "Hunger");
			var food = Food(game, "FoodThing");
			// Assert.Subset checks that each of the 200 drawn names is one of the four fruits, not
			// that all four turn up.
			var names = Enumerable.Range(0, 200).Select(_ => Inject<FruitService>().GetRandomFruit().DisplayName).ToHashSet();

			Assert.Subset(names, new HashSet<string> { "Sunberry", "Moonplum", "Emberfig", "Tidepear" });
			Assert.IsType<global::Food>(food.Data);
			Assert.Equal((food.Data.Texture, food.Data.Color), (food.Texture, food.SelfModulate));

			hunger.CurrentValue = 50;
			game.Run("rightclick " + Click(food));
			game.PressInteraction(MenuButtons, "Eat");
			// Eating adds 10 to hunger, 50 to 60, removes the thing and returns to the HUD.
			Assert.Equal(60, hunger.CurrentValue);
			Assert.False(food.IsInsideTree());
			Assert.IsType<HUDMenu>(Inject<UI>().GetMenu());

			game.Run("P");
			food = Food(game, "FoodThing2");
			game.Run("rightclick " + Click(food));
			game.PressInteraction(MenuButtons, "Pickup");
			Assert.False(food.IsInsideTree());
			Assert.Equal(1, avatar.Inventory.ItemQuantities[food.Data]);

			// The food moves up to the first slot once the debug item is out, and leaves the second.
			game.Run("E");
			game.Run("E");
			game.Run("O");
			game.Run("E");
			// With only the food left, the second slot's quantity label is empty.
			Assert.Equal("", game.Node<Label>(Page + "/InventorySlotsContainer/InventorySlot2/Quantity").Text);
			game.Run("press " + FirstSlot);
			Assert.Equal(["Eat"], game.Buttons(PageButtons));
			hunger.CurrentValue = 60;
			game.PressInteraction(PageButtons, "Eat");
			Assert.Equal(70, hunger.CurrentValue);
			Assert.Empty(avatar.Inventory.ItemQuantities);
			Assert.Empty(game.Buttons(PageButtons));
		}

		[Fact]
		public void Drop_is_offered_for_a_held_item_and_places_a_food_thing_at_the_avatar()
		{
			var game = DebugWorld();
			var inventory = Inject<Avatar>().Inventory;
			var things = game.Node<Node>("World/Things");

			game.Run("P");
			game.Run("P");
			game.Run("E");
			game.Run("press " + FirstSlot);
			Assert.Equal(["Drop"], game.Buttons(PageButtons));
			Assert.Equal(2, inventory.ItemQuantities.Single().Value);

			game.PressInteraction(PageButtons, "Drop");
			// Two presses of P stacked 2; Drop takes one out and Drop is still offered for the one
			// left.
			Assert.Equal(1, inventory.ItemQuantities.Single().Value);
			game.Run("press " + FirstSlot);
			Assert.Equal(["Drop"], game.Buttons(PageButtons));
			var dropped = things.GetChildren().OfType<FoodController>().Single();
			// The dropped item appears as the only FoodController under World/Things, at the
			// avatar's position.
			Assert.Equal(Subject.Position, dropped.GlobalPosition);
		}

		[Fact]
		public void A_tribe_member_ordered_to_move_right_walks_six_tiles_along_the_path_and_stops()
		{
			var game = Game();
			var worldGen = Inject<WorldGenerator>();
			game.Tree.Root.GetNode(DebugWorldButton).EmitSignal("pressed");
			var model = new HumanoidGenerator().GenerateRandomHumanoid();
			Inject<Avatar>().Tribe.AddMember(model);
			game.Frames(3);
			var entities = game.Node<Node>("World/Things/Entities");
			var member = entities.GetChildren().OfType<HumanoidController>().Single(h => h.Model == model);
			Assert.Equal(new Vector2I(8, 5), Chunk(member.Position));

			// A reload of the chunk does not spawn an active member twice.
			worldGen.ChangeWorld(worldGen.SizeInChunks, worldGen.Seed);
			game.Frames(2);
			// ChangeWorld with the same size and seed reloads the chunk; Entities still holds two
			// children.
			Assert.Equal(2, entities.GetChildren().Count);

			game.Run("rightclick " + member.GetNode("InteractionSpace").GetPath());
			Assert.Equal(["Chat", "Move Up", "Move Right", "Offer Help"], game.Buttons(MenuButtons));
			Assert.StartsWith(model.Aliases[0] + " " + model.ID + "\n", game.Node<Label>("UI/InteractionMenu/InfoBackground/Info").Text);
			var start = Utils.PixelToTile(member.Position);
			game.PressInteraction(MenuButtons, "Move Right");
			game.Run("E");
			var tiles = new List<Vector2I> { start };
			for (int i = 0; i < 240; i++)
			{
				game.Frames(1);
				tiles.Add(Utils.PixelToTile(member.Position));
			}

			// Distinct keeps tiles in first-visit order, so the member must pass the start and the
			// next six tiles to the right, in that order, with no other tile: seven in all.
			Assert.Equal(Enumerable.Range(0, 7).Select(x => start + new Vector2I(x, 0)), tiles.Distinct());
			Assert.Equal(Vector2.Zero, member.Velocity);
			Assert.Equal("", member.CurrentBehavior);

			member.Position = new Vector2(100, 100);
			game.Frames(1);
			// Pixel (100, 100) lies in chunk (0, 0), far from the avatar's chunk (8, 5); one frame
			// later the member is out of the tree and of ActiveEntities.
			Assert.False(member.IsInsideTree());
			Assert.DoesNotContain(model, worldGen.ActiveEntities);
		}
	}
}
