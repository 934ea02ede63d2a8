/*
 * Keeps a square of chunks around a tile loaded across every layer in the injected ChunkLayers.
 * RenderAround picks the square. RenderChunk and UnrenderChunk load or unload one chunk on all
 * layers and keep renderedChunks in step. RefreshLoadedChunks reloads the whole set when the seed
 * changes, and each move into a new chunk hands the set to the WorldGenerator as its active
 * chunks.
 */
using Godot;
using System.Collections.Generic;
using System.Linq;

namespace HHH
{
  public partial class ChunkGeneratorController : Node2D
  {
    private HashSet<Vector2I> renderedChunks;
    private Vector2I lastRenderChunk;
    WorldGenerator worldGen;
    ChunkLayers chunkLayers;

    public ChunkGeneratorController()
    {
      worldGen = Program.Inject<WorldGenerator>();
      chunkLayers = Program.Inject<ChunkLayers>();
      this.renderedChunks = [];
      // Starting at int.MinValue on both axes makes the first RenderAround call load chunks,
      // unless the tile maps to that very chunk.
      this.lastRenderChunk = new Vector2I(int.MinValue, int.MinValue);
      if (worldGen != null) worldGen.OnSeedChanged += RefreshLoadedChunks;
    }

    public override void _Ready()
    {
      // Ground layers attach under this node, floor layers under the sibling Things node and
      // entity layers under Things/Entities.
      if (chunkLayers != null)
      {
        foreach (var layer in chunkLayers.GroundLayers)
          layer.Parent = this;
        foreach (var layer in chunkLayers.FloorLayers)
          layer.Parent = GetNode<Node2D>("../Things");
        foreach (var layer in chunkLayers.EntityLayers)
          layer.Parent = GetNode<Node2D>("../Things/Entities");
      }
    }

    /// <summary>
    /// Walks a copy of the set and keeps each chunk to render again, since UnrenderChunk removes
    /// entries from the set.
    /// </summary>
    public void RefreshLoadedChunks()
    {
      var contents = renderedChunks.ToList();
      foreach (var chunk in contents)
      {
        UnrenderChunk(chunk);
      }
      foreach (var chunk in contents)
      {
        RenderChunk(chunk);
      }
    }

    public void RenderAround(Vector2I tile, int renderDistance)
    {
      Vector2I rootChunk = Utils.TileToChunk(tile);
      // Check whether we actually moved chunks
      if (rootChunk != lastRenderChunk)
      {
        // Render the chunk we are standing in
        if (!renderedChunks.Contains(rootChunk))
          RenderChunk(rootChunk);

        lastRenderChunk = rootChunk;

        // These are the chunks to keep. With renderDistance 1 and root (5,5) that is (4,4) through
        // (6,6), nine chunks, with the root listed twice.
        var chunksRefreshed = new List<Vector2I>{rootChunk};
        for (int x = -renderDistance; x <= renderDistance; x++)
        {
          for (int y = -renderDistance; y <= renderDistance; y++)
          {
            Vector2I candidateChunk = rootChunk + new Vector2I(x, y);
            chunksRefreshed.Add(candidateChunk);
            if (!renderedChunks.Contains(candidateChunk))
            {
              RenderChunk(candidateChunk);
            }
          }
        }

        // A copy, since UnrenderChunk removes from the set.
        var chunksOutOfRange = renderedChunks.Where(x => !chunksRefreshed.Contains(x)).ToList();
        foreach (var chunk in chunksOutOfRange)
        {
          UnrenderChunk(chunk);
        }

        if (worldGen != null) worldGen.ActiveChunks = renderedChunks.ToList();
      }
    }

    public void UnrenderChunk(Vector2I chunkCoord)
    {
      if (renderedChunks.Contains(chunkCoord) && chunkLayers != null)
      {
        foreach (var layer in chunkLayers.AllLayers)
          layer.UnloadChunk(chunkCoord);

        renderedChunks.Remove(chunkCoord);
      }
      else GD.PrintErr($"Trying to unload chunk {chunkCoord}, but it is not loaded.");
    }
    /// <summary>
    /// Out-of-range chunks return before joining the set. With worldGen null the upper checks are
    /// false, so only negative coordinates are rejected.
    /// </summary>
    public void RenderChunk(Vector2I chunkCoord)
    {
      // Ignore if out of bounds
      if (chunkCoord.Y < 0 || chunkCoord.Y >= worldGen?.SizeInChunks.Y || chunkCoord.X < 0 || chunkCoord.X >= worldGen?.SizeInChunks.X)
        return;

      if (!renderedChunks.Contains(chunkCoord) && chunkLayers != null)
      {
        foreach (var layer in chunkLayers.AllLayers)
        {
          // A layer loads only if all its conditions hold, yet the chunk joins the set even when
          // no layer loads.
          if (layer.LoadConditions.All(loadCondition => loadCondition(chunkCoord)))
            layer.LoadChunk(chunkCoord);
        }

        renderedChunks.Add(chunkCoord);
      }
      else GD.PrintErr($"Trying to load chunk {chunkCoord}, but it is already loaded.");
    }

  }
}
