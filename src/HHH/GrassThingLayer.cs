/*
 * Scatters grass sprites over grass chunks and adds them to a parent node a few per frame.
 * LoadLayerAtChunk stores the parent and scene tree in fields, builds random positions with
 * GeneratePositions, and starts LoadThingsInBatches. That loop hands each position to PlaceThing
 * and waits a frame after each batch. When all are placed, it raises OnLoadChunk and clears
 * IsBusyLoading.
 */
using Godot;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace HHH {
public class GrassThingLayer : IWorldThingLayer {
  public string Name { get; set; } = "Grass";
  public int BatchSize { get; set; }
  public float spawnChance = 0.2f;
  public bool IsBusyLoading { get; set; }
  public event VoidEventHandler OnLoadChunk;

  private MapService map;
  private Sprite2D grassObj;
  private Sprite2D tallGrassObj;
  private List<Vector2> thingPositions;

  private Node2D node;
  private SceneTree tree;

  public GrassThingLayer(MapService _map, WorldGenerator _worldGen) {
	map = _map;

	grassObj = GD.Load<PackedScene>("res://scenes/plants/grass.tscn")
		  .Instantiate<Sprite2D>();

	tallGrassObj =
		GD.Load<PackedScene>("res://scenes/plants/tall_grass.tscn")
			.Instantiate<Sprite2D>();

	BatchSize = 20;
  }

  /// <summary>
  /// Returns an empty list for any chunk that is not GRASS and for chunk (8,5), so nothing is
  /// placed there.
  /// </summary>
  private List<Vector2> GeneratePositions(Vector2I chunkCoord) {
	int chunkType = (int)map.GetChunkTypeV(chunkCoord);

	if (chunkType != (int)ChunkTypes.GRASS) {
	  return new List<Vector2>();
	}

	// camp
	if (chunkCoord == new Vector2I(8, 5)) {
	  return new List<Vector2>();
	}

	List<Vector2> positions = new List<Vector2>();

	// A chunk is 32 by 32 tiles, so chunk (1,2) covers tiles x 32 to 63 and y 64 to 95.
	int maxX = 32 + (chunkCoord.X * 32);
	int maxY = 32 + (chunkCoord.Y * 32);

	for (int i = chunkCoord.X * 32; i < maxX; i++) {
	  for (int j = chunkCoord.Y * 32; j < maxY; j++) {
		// Each tile gets a sprite with probability spawnChance, about one tile in five at 0.2.
		if (GD.Randf() > spawnChance) {
		  continue;
		}

		Vector2 offset = new Vector2(GD.Randi() % 16u,
									 GD.Randi() % 16u);

		// Tile (32,64) becomes (1024,2048) plus 16, plus an offset of 0 to 15, so x falls in 1040
		// to 1055.
		positions.Add(new Vector2(i, j) * 32f +
					  new Vector2(16f, 16f) +
					  offset);
	  }
	}

	return positions;
  }

  public void LoadLayerAtChunk(Node2D parent, Vector2I chunkCoord,
							   SceneTree _tree) {
	IsBusyLoading = true;

	node = parent;
	tree = _tree;

	thingPositions = GeneratePositions(chunkCoord);
	// Not awaited, so this returns at once while IsBusyLoading stays true until every batch is
	// placed.
	LoadThingsInBatches();
  }

  private async Task LoadThingsInBatches() {
	int total = thingPositions.Count;
	int loadedCount = 0;

	while (loadedCount < total) {
	  for (int i = 0; i < BatchSize && loadedCount < total; i++) {
		PlaceThing(thingPositions[loadedCount]);
		loadedCount++;
	  }

	  // Waiting for the next process_frame limits each frame to BatchSize new sprites (20 by
	  // default).
	  await node.ToSignal(tree, "process_frame");
	}

	OnLoadChunk();
	IsBusyLoading = false;
  }

  private void PlaceThing(Vector2 position) {
	// Each placement picks the short or tall grass template with equal odds.
	bool flip = GD.Randi() % 2 == 0;

	Sprite2D thingObj = flip ? grassObj.Duplicate() as Sprite2D
							 : tallGrassObj.Duplicate() as Sprite2D;

	// The random saturation is clamped to 0.1 to 0.2, so every sprite gets only a faint tint.
	thingObj.SelfModulate =
		Color.FromHsv(1f, Mathf.Clamp(GD.Randf(), 0.1f, 0.2f), 1f, 1f);

	thingObj.Position = position;
	node.AddChild(thingObj);
  }
}
}
