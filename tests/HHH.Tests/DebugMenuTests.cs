/*
 * Opens the debug menu with M in a debug world, checks its stats text and chunk map, then drives
 * its speed slider, world size boxes, regenerate and skip-night buttons and the number keys for
 * time scale.
 */
using Godot;
using Play;
using Xunit;
using static HHH.Tests.Start;

namespace HHH.Tests
{
	public class DebugMenuTests
	{
		[Fact]
		public void Debug_menu_shows_stats_and_the_map_and_drives_speed_world_and_time()
		{
			var game = DebugWorld();
			var worldGen = Inject<WorldGenerator>();
			var time = Inject<WorldTime>();
			var sleepiness = Inject<Avatar>().Needs[1];
			var menu = game.Node<DebugMenu>("UI/DebugMenu");
			Image Map() => ((ImageTexture)game.Node<TextureRect>("UI/DebugMenu/Map").Texture).GetImage();

			game.Run("M");
			Assert.True(menu.Visible);
			var stats = game.Node<Label>("UI/DebugMenu/DebugStats").Text;
			Assert.Contains("Seed: 6\n", stats);
			Assert.Contains("Avatar Chunk: (8, 5)\n", stats);
			Assert.Contains("Hunger: 100\n", stats);
			// The map has one pixel per chunk: the avatar's chunk (8, 5) is red, the one below it
			// black.
			Assert.Equal(new Color(1, 0, 0), Map().GetPixel(8, 5));
			Assert.Equal(Colors.Black, Map().GetPixel(8, 6));

			game.Node<Slider>("UI/DebugMenu/SpeedSlider").Value = 5;
			game.Frames(1);
			Assert.Equal(5f, Subject.WalkSpeed);

			game.Node<SpinBox>("UI/DebugMenu/RegenWorld_XSize").Value = 32;
			game.Node<SpinBox>("UI/DebugMenu/RegenWorld_YSize").Value = 16;
			game.Run("press /root/Root/UI/DebugMenu/RegenerateWorldButton");
			Assert.Equal(new Vector2I(32, 16), worldGen.SizeInChunks);
			Assert.NotEqual(6u, worldGen.Seed);
			Assert.Equal((32, 16), (Map().GetWidth(), Map().GetHeight()));
			var camera = game.Node<AvatarController>("World/Avatar");
			Assert.Equal((32 * 1024, 16 * 1024), (camera.LimitRight, camera.LimitBottom));

			sleepiness.CurrentValue = 30;
			game.Run("press /root/Root/UI/DebugMenu/SkipNightButton");
			// Skip Night sets the clock to 7:00 and raises sleepiness from 30 to 100.
			Assert.Equal((7, 0), (time.Hour, time.Minute));
			Assert.Equal(100, sleepiness.CurrentValue);

			// Keys 1, 2 and 3 set time scale 1, 3 and 10.
			game.Run("2");
			Assert.Equal(3, Engine.TimeScale);
			game.Run("3");
			Assert.Equal(10, Engine.TimeScale);
			game.Run("1");
			Assert.Equal(1, Engine.TimeScale);

			game.Run("M");
			Assert.False(menu.Visible);
		}
	}
}
