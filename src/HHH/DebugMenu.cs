/*
 * A debug overlay that only works while visible. Each frame it rewrites a stats label with the
 * seed, FPS, avatar location, world time, needs and inventory, and applies the speed slider to the
 * avatar's walk speed. It also lets number keys set the engine time scale. Services are injected
 * in the constructor and child nodes are fetched in _Ready. UpdateMap caches the map's chunk
 * image, and each frame SetAvatarChunkOnMap marks the avatar's chunk on a copy of that cache.
 */
using Godot;
using System.ComponentModel;

namespace HHH
{
	/// The debug menu for the game.
	public partial class DebugMenu : Control, IMenu
	{
		WorldGenerator worldGen;
		Avatar avatar;
		Label debugStats;
		MapService map;
		WorldTime time;
		Sunlight sunlight;
		UI ui;
		Slider speedSlider;
		Slider mapSizeSlider;
		TextureRect mapObject;
		SpinBox resizeWorldXCoord;
		SpinBox resizeWorldYCoord;
		Image savedChunksImage;

		public DebugMenu() {
			worldGen = Program.Inject<WorldGenerator>();
			map = Program.Inject<MapService>();
			avatar = Program.Inject<Avatar>();
			time = Program.Inject<WorldTime>();
			sunlight = Program.Inject<Sunlight>();
		}

		public override void _Ready()
		{
			debugStats = GetNode<Label>("DebugStats");
			speedSlider = GetNode<Slider>("SpeedSlider");
			mapSizeSlider = GetNode<Slider>("MapSizeSlider");
			mapObject = GetNode<TextureRect>("Map");
			resizeWorldXCoord = GetNode<SpinBox>("RegenWorld_XSize");
			resizeWorldYCoord = GetNode<SpinBox>("RegenWorld_YSize");
		}

		public override void _Process(double delta)
		{
			if (Visible) {
				PrintDebugStats();
				// While the menu is visible, this replaces any other change to WalkSpeed on every
				// frame.
				if (avatar?.Subject is not null) avatar.Subject.WalkSpeed = (float) speedSlider.Value;
				UpdateMapLive();
				ProcessChangeGameSpeed();
			}
		}

		/// <summary>
		/// Keys map to 1x, 3x and 10x. If several keys are pressed in one frame, the last check
		/// wins. Engine.TimeScale is global, so the speed stays after the menu closes.
		/// </summary>
		void ProcessChangeGameSpeed() {
			if (Input.IsActionJustPressed("1")) {
				Engine.TimeScale = 1;
			}
			if (Input.IsActionJustPressed("2")) {
				Engine.TimeScale = 3;
			}
			if (Input.IsActionJustPressed("3")) {
				Engine.TimeScale = 10;
			}
		}

		void PrintDebugStats()
		{
			if (debugStats != null)
			{
				// The label is cleared and then rebuilt by appending, because each PrintDebugLine
				// adds a trailing newline.
				debugStats.Text = "";
				PrintDebugLine("Seed: " + worldGen.Seed);
				PrintDebugLine("FPS: " + Engine.GetFramesPerSecond());
				// The character's position, tile-spot, and chunk, once the avatar has one.
				if (avatar.Subject is not null) {
					PrintDebugLine("Avatar Position: " + avatar.Subject.Position);
					PrintDebugLine("Avatar Tile: " + Utils.PixelToTile(avatar.Subject.Position));
					PrintDebugLine("Avatar Chunk: " + Utils.TileToChunk(Utils.PixelToTile(avatar.Subject.Position)));
					PrintDebugLine("Mouse Tile: " + Utils.PixelToTile(avatar.Subject.GetGlobalMousePosition()));
				}
				// The time in the world.
				PrintDebugLine("\nTime:");
				PrintDebugLine("Game speed: " + Engine.TimeScale + "x");
				PrintDebugLine("Minute: " + time.Minute);
				PrintDebugLine("Hour: " + time.Hour);
				// Day is shown one-based by adding 1.
				PrintDebugLine("Day: " + (time.Day + 1));
				PrintDebugLine("Year: " + time.Year);
				PrintDebugLine("Day as percent " + (time.DayAsPercent() * 100).ToString("0.0") + "%");
				PrintDebugLine("Time in AM/PM: " + time.TimeAmPm());
				PrintDebugLine("Twilight level: " + sunlight.TwilightPhase);
				// The character's current needs and inventory.
				PrintDebugLine("\nAvatar Needs:");
				foreach (var need in avatar.Needs) {
					PrintDebugLine(need.Name + ": " + need.CurrentValue);
				}
				PrintDebugLine("\nAvatar Inventory:");
				if (avatar.Subject is not null)  foreach (var item in avatar.Inventory.ItemQuantities) {
					PrintDebugLine(item.Key.DisplayName + ": " + item.Value);
				}
			}
		}

		void PrintDebugLine(string text) {
			if (debugStats != null) debugStats.Text += text + "\n";
		}

		void UpdateMapLive()
		{
			if (mapObject != null) {
				// The slider value is truncated to an int, so a value of 2.7 scales the map by 2.
				mapObject.Scale = Vector2.One * (int)mapSizeSlider.Value;
				SetAvatarChunkOnMap();
			}
		}

		/// Sets the position on the map that the PC is located.
		void SetAvatarChunkOnMap() {
			if (avatar is not null &&  avatar.Subject is not null) {
				// Copying keeps the red marker out of the cache, so each frame starts from an
				// unmarked image. savedChunksImage must already be set by UpdateMap, which Open
				// calls.
				var image = (Image)savedChunksImage.Duplicate();
				var chunkPos = Utils.TileToChunk(Utils.PixelToTile(avatar.Subject.Position));

				// If on boundary, sets to edge of map.
				if (worldGen is not null) image.SetPixelv(
					chunkPos.Clamp(Vector2I.Zero, worldGen.SizeInChunks - Vector2I.One), Colors.Red
				);

				ImageTexture tex = new ImageTexture();
				tex.SetImage(image);

				// Update the map.
				mapObject.PivotOffset = new Vector2(tex.GetWidth(), tex.GetHeight());
				mapObject.Texture = tex;
			}
		}

		// Slider is handled in _Process.
		void UpdateMap() {
			if (mapObject != null) {
				// If the map has no chunks, the previously cached image is kept.
				if (map?.Chunks is not null) savedChunksImage = map.Chunks;

				ImageTexture tex = new ImageTexture();
				tex.SetImage(savedChunksImage);

				// Update the map.
				mapObject.PivotOffset = new Vector2(tex.GetWidth(), tex.GetHeight());
				mapObject.Texture = tex;
			}
		}

		// Connected to the world-size regenerate button.
		public void OnPress_RegenerateWorldButton() {
			// The new world size is the truncated spin box values, with a random seed. UpdateMap
			// then re-caches the regenerated chunks.
			worldGen?.ChangeWorld(
				new Vector2I(
					(int)resizeWorldXCoord.Value, (int)resizeWorldYCoord.Value
				),
				GD.Randi()
			);
			UpdateMap();
		}

		public void OnPress_SkipNightButton() {
			time?.SkipToMorning();
			avatar?.SatiateNeed("Sleepiness", 100);
		}

		public void Open(UIPayload data)
		{
			// The payload is ignored. Refreshing here fills the cache before _Process draws the
			// marker.
			Visible = true;
			UpdateMap();
		}

		public void Close()
		{
			Visible = false;
		}
	}
}
