/*
 * Xunit tests for world generation and chunk streaming: the seeded chunk map of land, sea and
 * coast, the exported seed, and the per-chunk layers of soil, ocean, grass, food and trees. Chunks
 * load in a 3x3 window around the avatar, filled in over several frames. Walking into a new chunk
 * moves that window, along with the shadow and pathing bounds.
 */
using System.Linq;
using Godot;
using Play;
using Xunit;
using static HHH.Tests.Start;

namespace HHH.Tests
{
	public class WorldTests
	{
		/// <summary>
		/// Reads all 64x64 chunk types in row-major order. Index i maps to x = i % 64 and y = i /
		/// 64, so 65 is chunk (1, 1).
		/// </summary>
		private static ChunkType[] Map()
		{
			var map = Inject<MapService>();
			return Enumerable.Range(0, 64 * 64).Select(i => map.GetChunkType(i % 64, i / 64)).ToArray();
		}

		[Fact]
		public void Map_paints_land_sea_and_coast_from_the_seed()
		{
			Game(29);
			var map = Inject<MapService>();
			var worldGen = Inject<WorldGenerator>();
			var types = Map();

			Assert.Contains(ChunkType.Land, types);
			Assert.Contains(ChunkType.Sea, types);
			Assert.Contains(ChunkType.Coast, types);
			for (int i = 0; i < types.Length; i++)
			{
				// Land never touches sea, and coast always does. Lookups outside the map return
				// Null, as checked below, so the map edge never counts as sea.
				bool nextToSea = Constants.NineNeighborOffsets.Any(o => map.GetChunkType(i % 64 + o.X, i / 64 + o.Y) == ChunkType.Sea);
				if (types[i] == ChunkType.Land) Assert.False(nextToSea);
				if (types[i] == ChunkType.Coast) Assert.True(nextToSea);
			}
			Assert.Equal(ChunkType.Null, map.GetChunkType(-1, 0));
			Assert.Equal(ChunkType.Null, map.GetChunkTypeV(new Vector2I(3, 64)));

			// The same seed rebuilds an identical map, and a different seed changes it.
			worldGen.ChangeWorld(new Vector2I(64, 64), 29);
			Assert.Equal(types, Map());
			worldGen.ChangeWorld(new Vector2I(64, 64), 30);
			Assert.NotEqual(types, Map());
		}

		[Fact]
		public void Exported_seed_reseeds_the_world()
		{
			Game();
			var scene = GD.Load<PackedScene>("res://scenes/Game.tscn").Instantiate();
			// The seed is set on the controller before it enters a tree. Adding it to a fresh
			// SceneTree is enough to reseed the shared WorldGenerator.
			scene.GetNode<WorldGeneratorController>("World").Seed = 4242;

			new SceneTree().Root.AddChild(scene);

			Assert.Equal(4242u, Inject<WorldGenerator>().Seed);
		}

		[Fact]
		public void Land_chunks_around_the_avatar_load_soil_grass_food_and_trees_in_batches()
		{
			// Two frames in, only the camp chunk has begun to fill.
			var game = DebugWorld(frames: 2);
			var ground = game.Node<Node>("World/Ground");
			var things = game.Node<Node>("World/Things");

			// One food thing and two dead trees a frame.
			Assert.Equal(2, things.GetNode("FoodPlaceholderNode2DChunkLayer (8, 5)").GetChildren().Count);
			Assert.Equal(4, things.GetNode("TreeNode2DChunkLayer (8, 5)").GetChildren().Count);

			// After 25 more frames, every chunk in the 3x3 window around (8, 5) is complete, with
			// 32x32 soil tiles, 20 food things and 6 trees each.
			game.Frames(25);
			Assert.Equal(9, ground.GetChildren().Count);
			for (int x = 7; x <= 9; x++)
				for (int y = 4; y <= 6; y++)
				{
					var soil = ground.GetNode<TileMapLayer>($"SoilTileMapChunkLayer ({x}, {y})");
					Assert.Equal(32 * 32, soil.GetUsedCells().Count);
					Assert.Equal(new Vector2I(0, 1), soil.GetCellAtlasCoords(new Vector2I(31, 31)));
					Assert.Equal(20, things.GetNode($"FoodPlaceholderNode2DChunkLayer ({x}, {y})").GetChildren().Count);
					Assert.Equal(6, things.GetNode($"TreeNode2DChunkLayer ({x}, {y})").GetChildren().Count);
					// Every chunk in the window gets grass except the camp chunk (8, 5).
					Assert.Equal((x, y) != (8, 5), things.GetNodeOrNull($"GrassMultiMeshChunkLayer ({x}, {y})") != null);
				}
			// A tribe of one is the avatar alone.
			Assert.Single(game.Node<Node>("World/Things/Entities").GetChildren());
		}

		[Fact]
		public void Sea_chunks_get_water_and_only_land_chunks_get_things()
		{
			// Under seed 29, the camp chunk (8, 5) is coast and its corner neighbour (7, 4) is
			// sea.
			var game = DebugWorld(29, frames: 25);
			var map = Inject<MapService>();
			var ground = game.Node<Node>("World/Ground");
			var things = game.Node<Node>("World/Things");

			Assert.Equal(ChunkType.Sea, map.GetChunkType(7, 4));
			Assert.Equal(ChunkType.Coast, map.GetChunkType(8, 5));
			Assert.Equal(32 * 32, ground.GetNode<TileMapLayer>("OceanTileMapChunkLayer (7, 4)").GetUsedCells().Count);
			// A sea chunk still gets a soil layer, with atlas tile (3, 1), while the coast chunk
			// uses (0, 0).
			Assert.Equal(new Vector2I(3, 1), ground.GetNode<TileMapLayer>("SoilTileMapChunkLayer (7, 4)").GetCellAtlasCoords(Vector2I.Zero));
			Assert.Equal(new Vector2I(0, 0), ground.GetNode<TileMapLayer>("SoilTileMapChunkLayer (8, 5)").GetCellAtlasCoords(Vector2I.Zero));
			Assert.Null(ground.GetNodeOrNull("OceanTileMapChunkLayer (8, 5)"));
			Assert.Null(things.GetNodeOrNull("FoodPlaceholderNode2DChunkLayer (8, 5)"));
			Assert.Null(things.GetNodeOrNull("TreeNode2DChunkLayer (7, 4)"));
			Assert.Equal(20, things.GetNode("FoodPlaceholderNode2DChunkLayer (7, 6)").GetChildren().Count);
		}

		[Fact]
		public void Walking_into_another_chunk_loads_it_unloads_the_far_ones_and_publishes_them()
		{
			var game = DebugWorld();
			var ground = game.Node<Node>("World/Ground");
			var worldGen = Inject<WorldGenerator>();

			// The avatar ends one chunk to the right, at (9, 5). The window now spans x 8 to 10,
			// so column 10 loads and column 7 unloads, leaving nine layers.
			game.Run("hold right 650");

			Assert.Equal(new Vector2I(9, 5), Chunk(Subject.Position));
			Assert.NotNull(ground.GetNodeOrNull("SoilTileMapChunkLayer (10, 6)"));
			Assert.Null(ground.GetNodeOrNull("SoilTileMapChunkLayer (7, 5)"));
			Assert.Null(game.Node<Node>("World/Things").GetNodeOrNull("FoodPlaceholderNode2DChunkLayer (7, 5)"));
			Assert.Equal(9, ground.GetChildren().Count);

			var bounds = worldGen.GetActiveChunkBounds();
			// Bounds are in tiles, at 32 tiles a chunk. Chunk (8, 4) starts at (256, 128), and
			// three chunks span 96.
			Assert.Equal(new Rect2I(8 * 32, 4 * 32, 96, 96), bounds);
			var shadows = game.Node<ShadowsController>("World/Shadows");
			// The shadow quad sits on the bounds' centre, (304, 176), and spans their size, each
			// scaled by 32.
			Assert.Equal((Vector2)(bounds.GetCenter() * 32), shadows.Position);
			Assert.Equal((Vector2)(bounds.Size * 32), shadows.Scale);
			var pathing = Inject<PathingCalulator>();
			// These points are checked against the active bounds: x 330 lies inside 256 to 352,
			// and x 250 lies left of the left edge.
			Assert.True(pathing.IsInBounds(new Vector2(330, 150)));
			Assert.False(pathing.IsInBounds(new Vector2(250, 150)));
		}
	}
}
