/*
 * Two layers that scatter sprite scenes over land chunks: food items and dead trees. Each picks
 * ThingAmount random tiles in the chunk, turns each tile into the pixel centre of that tile, and
 * lets the base class instantiate them one batch per frame.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace HHH
{
  public class FoodPlaceholderNode2DChunkLayer : Node2DChunkLayer
  {
    private MapService map;
    private PackedScene template;
    public FoodPlaceholderNode2DChunkLayer(MapService _map)
    {
      map = _map;
      // Only chunks whose map chunk type is Land get food.
      LoadConditions = new Predicate<Vector2I>[] { (chunkCoord) => map.GetChunkTypeV(chunkCoord) == ChunkType.Land };
      BatchSize = 1;
      // Twenty food items at one per frame take twenty frames to finish.
      ThingAmount = 20;

      template = ResourceLoader.Load<PackedScene>("res://scenes/plants/food_thing.tscn");
    }

    protected override void InstantiateThing(Vector2 spot, Node2D container)
    {
      // The scene root must be a Sprite2D, or Instantiate<Sprite2D> throws.
      var thing = template.Instantiate<Sprite2D>();
      thing.GlobalPosition = spot;
      container.AddChild(thing);
    }

    protected override Vector2[] GetPositions(Vector2I chunkCoord)
    {
      var thingPositions = new List<Vector2>();

      for (int i = 0; i < ThingAmount; i++)
      {
        var randomTile = Utils.GetRandomTileInChunk(chunkCoord);
        // Tile to pixel centre: tile (3,5) gives (3*32+16, 5*32+16) = (112,176).
        thingPositions.Add((Vector2)(randomTile * Constants.TileSize + new Vector2I(Constants.TileSize / 2, Constants.TileSize / 2)));
      }

      return thingPositions.ToArray();
    }
  }

  public class TreeNode2DChunkLayer : Node2DChunkLayer
  {
    private MapService map;
    private PackedScene template;
    public TreeNode2DChunkLayer(MapService _map)
    {
      map = _map;
      LoadConditions = new Predicate<Vector2I>[] { (chunkCoord) => map.GetChunkTypeV(chunkCoord) == ChunkType.Land };
      BatchSize = 2;
      // Six trees at two per frame finish in three frames.
      ThingAmount = 6;

      template = ResourceLoader.Load<PackedScene>("res://scenes/plants/dead_tree.tscn");
    }

    protected override void InstantiateThing(Vector2 spot, Node2D container)
    {
      var thing = template.Instantiate<Sprite2D>();
      thing.GlobalPosition = spot;
      container.AddChild(thing);
    }

    protected override Vector2[] GetPositions(Vector2I chunkCoord)
    {
      var thingPositions = new List<Vector2>();

      for (int i = 0; i < ThingAmount; i++)
      {
        var randomTile = Utils.GetRandomTileInChunk(chunkCoord);
        thingPositions.Add((Vector2)(randomTile * Constants.TileSize + new Vector2I(Constants.TileSize / 2, Constants.TileSize / 2)));
      }

      return thingPositions.ToArray();
    }
  }
}
