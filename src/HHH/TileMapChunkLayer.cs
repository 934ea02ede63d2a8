/*
 * Base for layers that draw a chunk as one TileMapLayer, placed at the chunk's origin, filled by
 * PlaceTiles and removed by name on unload.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Godot;

namespace HHH
{
  public abstract class TileMapChunkLayer : IChunkLayer
  {
    public required Node2D Parent { get; set; }
    public required Predicate<Vector2I>[] LoadConditions { get; set; }


    public TileMapChunkLayer() { }

    public void LoadChunk(Vector2I chunkCoord)
    {
      // The chunk origin is the chunk coordinate times TileSize times 32, so chunk (2,1) lands at
      // (2048,1024).
      var chunkContainer = new TileMapLayer
      {
        Name = $"{this.GetType().Name} ({chunkCoord.X}, {chunkCoord.Y})",
        Position = chunkCoord * Constants.TileSize * 32
      };

      PlaceTiles(chunkContainer, chunkCoord);

      Parent.AddChild(chunkContainer);
    }

    public void UnloadChunk(Vector2I chunkCoord)
    {
      Node c = Parent.GetNodeOrNull($"{this.GetType().Name} {chunkCoord}");
      if (c != null)
      {
        c.Name += "removing";
        c.QueueFree();
      }
    }

    protected abstract void PlaceTiles(TileMapLayer tilemap, Vector2I chunkCoord);
  }
}
