/*
 * Base for layers that fill each loaded chunk with scene nodes. LoadChunk makes a Y-sorted
 * container named after the layer type and chunk, then fills it from GetPositions through
 * InstantiateThing, one batch per frame. UnloadChunk finds the container by that name and frees
 * it.
 */
using Godot;
using System;
using System.Threading.Tasks;

namespace HHH
{
  public abstract class Node2DChunkLayer : IChunkLayer
  {
    public required Node2D Parent { get; set; }
    public required Predicate<Vector2I>[] LoadConditions { get; set; }
    public int BatchSize { get; set; }
    public int ThingAmount { get; set; }

    public void LoadChunk(Vector2I chunkCoord)
    {
      var chunkContainer = new Node2D()
      {
        Name = $"{this.GetType().Name} ({chunkCoord.X}, {chunkCoord.Y})",
        YSortEnabled = true
      };
      // Runs without awaiting: the first batch is made now, before the container joins Parent, and
      // later batches follow one per frame.
      LoadThingsInBatches(GetPositions(chunkCoord), chunkContainer);

      Parent.AddChild(chunkContainer);
    }

    public void UnloadChunk(Vector2I chunkCoord)
    {
      Node c = Parent.GetNodeOrNull($"{this.GetType().Name} {chunkCoord}");
      if (c != null)
      {
        // Renaming frees the name, so a container for the same chunk loaded before the queued free
        // runs keeps its exact name.
        c.Name += "removing";
        c.QueueFree();
      }
    }

    private async Task LoadThingsInBatches(Vector2[] thingPositions, Node2D chunkContainer)
    {
      int total = thingPositions.Length;
      int loadedCount = 0;

      // Loading stops once the chunk is unloaded and its container freed.
      while (loadedCount < total && GodotObject.IsInstanceValid(chunkContainer))
      {
        for (int i = 0; i < BatchSize && loadedCount < total; i++)
        {
          InstantiateThing(thingPositions[loadedCount], chunkContainer);
          loadedCount++;
        }

        // Wait one frame to allow game to breathe
        await Parent.ToSignal(Parent.GetTree(), "process_frame");
      }
    }

    protected abstract Vector2[] GetPositions(Vector2I chunkCoord);
    protected abstract void InstantiateThing(Vector2 spot, Node2D chunkContainer);
  }
}
