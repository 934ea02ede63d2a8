/*
 * Xunit tests that start the game through the shared Start helpers, then check which menu UI
 * reports as open, which menu nodes are visible, and how buttons, signals and key presses move
 * between menus. The game is built either directly, through Game, or through DebugWorld, and each
 * assertion reads the live node tree or services fetched with Inject.
 */
using Godot;
using Play;
using Xunit;
using static HHH.Tests.Start;

namespace HHH.Tests
{
	public class MenuTests
	{
		[Fact]
		public void Start_opens_the_hud_then_the_main_menu_over_it()
		{
			// Constructed directly rather than through Start.Game, so no seed is set and no world
			// is regenerated before these checks.
			var game = new Play.Game();

			Assert.True(Play.Game.EntryPointResult);
			Assert.IsType<MainMenu>(Inject<UI>().GetMenu());
			Assert.True(game.Node<MainMenu>("UI/MainMenu").Visible);
			Assert.False(game.Node<HUDMenu>("UI/HUD").Visible);
			// The screen text shows each button as its node path in brackets, so this only passes
			// while DebugWorldButton matches the scene path.
			Assert.Contains($"[{DebugWorldButton}] Debug World", game.Screen());
		}

		[Fact]
		public void Debug_world_makes_a_tribe_at_the_camp_and_spawns_the_avatar()
		{
			// With the default of one frame, only the press has run here.
			var game = DebugWorld();
			var avatar = Inject<Avatar>();
			var time = Inject<WorldTime>();

			Assert.IsType<HUDMenu>(Inject<UI>().GetMenu());
			Assert.False(game.Node<MainMenu>("UI/MainMenu").Visible);
			Assert.Single(avatar.Tribe.Members);
			// (8, 5) is the camp chunk that Start's seed keeps on land.
			Assert.Equal(new Vector2I(8, 5), avatar.Tribe.Chunk);
			Assert.Same(avatar.Tribe.Leader, avatar.Subject.Model);
			Assert.IsType<AvatarController>(game.Node<Node>("World/Avatar"));
			Assert.Same(game.Node<Node>("World/Things/Entities"), avatar.Subject.GetParent());
			Assert.Equal(new Vector2I(8, 5), Chunk(avatar.Subject.Position));
			// One frame after the press, the clock reads 5:59.
			Assert.Equal((5, 59), (time.Hour, time.Minute));
		}

		[Fact]
		public void Quit_button_and_quit_signal_end_the_game()
		{
			var game = Game();
			game.Run("press /root/Root/UI/MainMenu/QuitGameButton");
			Assert.False(game.Running);

			game = Game();
			// Unlike the button press, the signal path needs a frame before Running turns false.
			game.Node<UIController>("UI").CloseGameFromSignal();
			game.Frames(1);
			Assert.False(game.Running);
		}

		[Fact]
		public void Escape_opens_the_main_menu_from_the_hud_and_goes_back_from_other_menus()
		{
			var game = DebugWorld();
			var ui = Inject<UI>();

			game.Run("esc");
			Assert.IsType<MainMenu>(ui.GetMenu());
			game.Run("esc");
			Assert.IsType<HUDMenu>(ui.GetMenu());
			Assert.True(game.Node<HUDMenu>("UI/HUD").Visible);

			game.Run("M");
			// Escape from a menu opened over the HUD returns to the HUD, not to the main menu, and
			// hides DebugMenu.
			game.Run("esc");
			Assert.IsType<HUDMenu>(ui.GetMenu());
			Assert.False(game.Node<DebugMenu>("UI/DebugMenu").Visible);
		}

		[Fact]
		public void Menus_open_only_from_their_parent_and_unregistered_menus_are_ignored()
		{
			var game = Game();
			var ui = Inject<UI>();

			// E opens the avatar menu from the HUD only.
			game.Run("E");
			Assert.IsType<MainMenu>(ui.GetMenu());
			Assert.False(game.Node<AvatarMenu>("UI/AvatarMenu").Visible);

			// DemoMenu is never registered, so asking for it leaves the main menu in place.
			ui.OpenMenu<DemoMenu>();
			Assert.IsType<MainMenu>(ui.GetMenu());
		}
	}
}
