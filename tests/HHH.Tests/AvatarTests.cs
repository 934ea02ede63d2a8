/*
 * Drives a debug world with simulated key presses, mouse commands and frames, checking the
 * avatar's walk and run distances, animations and facing, the camera that follows it within the
 * world's limits, scroll zoom that the avatar menu blocks, the P and O debug keys against an
 * encumbrance cap, and the avatar menu's inventory page and slowed time. Each test builds its own
 * game with DebugWorld and reaches the avatar through Subject and game objects through Inject.
 */
using System;
using System.IO;
using System.Linq;
using Godot;
using Play;
using Xunit;
using static HHH.Tests.Start;

namespace HHH.Tests
{
	public class AvatarTests
	{
		[Fact]
		public void Arrows_walk_shift_runs_and_the_camera_follows_inside_the_world()
		{
			var game = DebugWorld();
			var subject = Subject;
			var legs = subject.GetNode<AnimationPlayer>("LowerBodyAnimator");
			var camera = game.Node<AvatarController>("World/Avatar");
			var start = subject.Position;

			Input.ActionPress("right");
			game.Frames(60);
			Assert.Equal("walk", legs.CurrentAnimation);
			Input.ActionRelease("right");
			game.Frames(2);
			// Sixty frames holding right must add exactly 3 * 32 = 96 pixels to X, checked two
			// frames after the release.
			Assert.Equal(start.X + 3 * 32, subject.Position.X, 0.1);
			Assert.Equal("stand", legs.CurrentAnimation);
			Assert.True(subject.Transform.X.X > 0);

			Input.ActionPress("leftShift");
			Input.ActionPress("left");
			game.Frames(60);
			Assert.Equal("run", legs.CurrentAnimation);
			Input.ActionRelease("left");
			game.Frames(2);
			Input.ActionRelease("leftShift");
			// Running for the same sixty frames covers 2.25 times as far, 216 pixels, so X ends at
			// start + 96 - 216 = start - 120.
			Assert.Equal(start.X + 3 * 32 - 3 * 32 * 2.25f, subject.Position.X, 0.1);
			Assert.True(subject.Transform.X.X < 0);
			Assert.Equal(subject.Position, camera.Position);
			// The limits are the world in pixels: 64 chunks of 1024, so 65536 each way.
			Assert.Equal((64 * 1024, 64 * 1024), (camera.LimitRight, camera.LimitBottom));

			subject.Position = new Vector2(10, 5000);
			game.Run("hold left 30");
			// From X 10 the avatar stops at the left edge, 0.
			Assert.Equal(0, subject.Position.X);

			// At the right and bottom edges the avatar stays on the world's last tile, in the loaded area.
			subject.Position = new Vector2(64 * 1024 - 10, 64 * 1024 - 10);
			game.Run("hold right down 30");
			Assert.Equal(new Vector2(64 * 1024 - 1, 64 * 1024 - 1), subject.Position);
			Assert.True(subject.IsInsideTree());
		}

		[Fact]
		public void Scroll_zooms_except_while_the_avatar_menu_is_open()
		{
			var game = DebugWorld();
			var camera = game.Node<AvatarController>("World/Avatar");

			game.Run("scrollUp");
			Assert.Equal(1.5f, camera.Zoom.X);
			game.Run("scrollDown");
			// A scroll down from 1.5 gives 1.125, three quarters of it, so it does not undo a
			// scroll up.
			Assert.Equal(1.125f, camera.Zoom.X);
			game.Run("E");
			game.Run("scrollUp");
			Assert.Equal(1.125f, camera.Zoom.X);
		}

		[Fact]
		public void Debug_item_keys_put_in_and_take_out_up_to_the_encumbrance_limit()
		{
			var game = DebugWorld();
			var inventory = Inject<Avatar>().Inventory;
			var thoughts = game.Node<Node>("UI/HUD/Thoughts/ThoughtContainer");

			game.Run("P");
			Assert.Equal(1, inventory.ItemQuantities.Single(i => i.Key.DisplayName == "Debug Item").Value);
			// Another item of the same name counts with it, and comes out of it.
			var sameName = new global::Item { DisplayName = "Debug Item" };
			inventory.AddItem(sameName);
			inventory.RemoveItem(sameName);
			Assert.Equal(1, inventory.ItemQuantities.Single().Value);
			// Adding the debug item also puts up one thought, test thought, held as the thought
			// meta of the container's only child; O removes it again.
			Assert.Equal("test thought", thoughts.GetChildren().Single().GetMeta("thought").As<Thought>().Name);

			var output = new StringWriter();
			var console = Console.Out;
			Console.SetOut(output);
			game.Run("O");
			Console.SetOut(console);
			Assert.Empty(inventory.ItemQuantities);
			Assert.Contains("Inventory is empty", output.ToString());
			Assert.Empty(thoughts.GetChildren());

			for (int i = 0; i < 25; i++) game.Run("P");
			// Twenty-five presses stop at 20 items, the encumbrance limit this test expects.
			Assert.Equal(20, inventory.ItemQuantities.Single().Value);
		}

		[Fact]
		public void Avatar_menu_shows_the_inventory_and_slows_time_until_closed()
		{
			var game = DebugWorld();
			var ui = Inject<UI>();

			game.Run("P");
			game.Run("E");
			Assert.IsType<AvatarMenu>(ui.GetMenu());
			Assert.Equal(Constants.SlowTimeScale, Engine.TimeScale, 6);
			Assert.Equal("1", game.Node<Label>(Page + "/InventorySlotsContainer/InventorySlot/Quantity").Text);
			Assert.Equal(1, game.Node<ProgressBar>(Page + "/TotalEncumbrance").Value, 6);

			game.Run("press " + FirstSlot);
			Assert.Equal(["Drop"], game.Buttons(PageButtons));

			// A click on an interaction button, over the page, keeps the selection and the button.
			game.Run("hover /root/Root/" + Page);
			game.Run("hover " + game.Node<Node>(PageButtons).GetChildren().Single().GetPath());
			game.Run("leftClick");
			Assert.Equal(["Drop"], game.Buttons(PageButtons));

			game.Run("E");
			Assert.IsType<HUDMenu>(ui.GetMenu());
			Assert.Equal(1, Engine.TimeScale);

			// Right-clicking the avatar's own interaction space opens the avatar menu, and esc
			// closes it and restores time scale 1.
			game.Run("rightclick " + Subject.GetNode("InteractionSpace").GetPath());
			Assert.IsType<AvatarMenu>(ui.GetMenu());
			game.Run("esc");
			Assert.IsType<HUDMenu>(ui.GetMenu());
			Assert.Equal(1, Engine.TimeScale);
		}
	}
}
