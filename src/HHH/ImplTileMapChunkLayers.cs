/*
 * Two tile map layers that fill a whole 32 by 32 chunk with one tile. One is a half-transparent
 * water layer on sea chunks; the other is a floor layer on every chunk, whose tile depends on the
 * chunk type.
 */
using Godot;

namespace HHH
{
  public class OceanTileMapChunkLayer : TileMapChunkLayer
  {
    private TileSet tileSet;
    private MapService map;

    public OceanTileMapChunkLayer(MapService _map)
    {
      tileSet = ResourceLoader.Load<TileSet>("res://assets/tilesets/water.tres");
      map = _map;
      LoadConditions = [(chunkCoord) => map.GetChunkTypeV(chunkCoord) == ChunkType.Sea];
    }

    protected override void PlaceTiles(TileMapLayer tilemap, Vector2I chunkCoord)
    {
      // Repeats the sea check from LoadConditions, so a direct call on a non-sea chunk leaves the
      // tilemap empty.
      if (map.GetChunkType(chunkCoord.X, chunkCoord.Y) != ChunkType.Sea) return;

      tilemap.TileSet = tileSet;
      tilemap.SelfModulate = new Color(1f, 1f, 1f, 0.5f);

      // Local cells 0..31 match the 32-tile chunk width used for the layer's position.
      for (int x = 0; x < 32; x++)
      {
        for (int y = 0; y < 32; y++)
        {
          tilemap.SetCell(new Vector2I(x, y), 0, new Vector2I(0, 0));
        }
      }
    }
  }

  public class SoilTileMapChunkLayer : TileMapChunkLayer
  {
    private TileSet tileSet;
    private MapService map;

    public SoilTileMapChunkLayer(MapService _map)
    {
      tileSet = ResourceLoader.Load<TileSet>("res://assets/tilesets/floors.tres");
      map = _map;
      // Always loads. The chunk type picks the atlas cell: land (0,1), coast (0,0), sea (3,1). Any
      // other type leaves the chunk without cells.
      LoadConditions = [(chunkCoord) => true];
    }

    protected override void PlaceTiles(TileMapLayer tilemap, Vector2I chunkCoord)
    {
      tilemap.TileSet = tileSet;

      for (int x = 0; x < 32; x++)
      {
        for (int y = 0; y < 32; y++)
        {
          if (map.GetChunkType(chunkCoord.X, chunkCoord.Y) == ChunkType.Land)
          {
            tilemap.SetCell(new Vector2I(x, y), 0, new Vector2I(0, 1));
          }
          else if (map.GetChunkType(chunkCoord.X, chunkCoord.Y) == ChunkType.Coast)
          {
            tilemap.SetCell(new Vector2I(x, y), 0, new Vector2I(0, 0));
          }
          else if (map.GetChunkType(chunkCoord.X, chunkCoord.Y) == ChunkType.Sea)
          {
            tilemap.SetCell(new Vector2I(x, y), 0, new Vector2I(3, 1));
          }
        }
      }
    }
  }
}
