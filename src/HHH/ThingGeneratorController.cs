/*
 * Streams per-chunk things into the scene around a tile. RenderAround loads chunks within the
 * render distance and unloads the rest; LoadChunk creates one container node per layer under the
 * sibling Things node and queues a work entry, and _Process works the queue front first, starting
 * the layer's load for the head entry and dequeuing it once its OnLoadChunk event marks it
 * completed. A seed change reloads every loaded chunk. loadedChunks records chunks as soon as
 * their work is queued, not when things exist.
 */
using Godot;
using System;
using System.Linq;
using System.Collections.Generic;

namespace HHH {
  public partial class ThingGeneratorController : Node2D
  { 
    private IWorldThingLayer[] worldThingLayers;
    private Queue<WorldThingLayerChunk> thingQueue;

    WorldGenerator worldGen;
    HashSet<Vector2I> loadedChunks;

    /// <summary>
    /// Starts at int.MinValue so the first RenderAround call sees a changed chunk.
    /// </summary>
    private Vector2I lastRenderChunk;

    public ThingGeneratorController() {
      worldGen = Program.Inject<WorldGenerator>();
      loadedChunks = new HashSet<Vector2I>();
      lastRenderChunk = new Vector2I(int.MinValue, int.MinValue);
      thingQueue = new Queue<WorldThingLayerChunk>();

      if (worldGen != null) // hack to avoid nullref errors in testing this
        worldGen.OnSeedChanged += RefreshLoadedChunks;

      this.worldThingLayers = new IWorldThingLayer[] {
          Program.Inject<GrassThingLayer>(),
        };
    }

    public override void _Process(double delta)
    {
      // Only the head entry is examined each frame, so an entry waits until every earlier one is
      // completed.
      if (this.thingQueue.Count > 0) {
        WorldThingLayerChunk nextChunk = this.thingQueue.Peek();

        // is done generating
        if (nextChunk.Completed) {
            this.thingQueue.Dequeue();
        }
        else if (nextChunk.Layer.IsBusyLoading == false) {
          // The handler removes itself once it has run, so each start leaves none behind.
          VoidEventHandler onLoaded = null;
          onLoaded = () => {
            nextChunk.Completed = true;
            nextChunk.Layer.OnLoadChunk -= onLoaded;
          };
          nextChunk.Layer.OnLoadChunk += onLoaded;
          nextChunk.Layer.LoadLayerAtChunk(nextChunk.Parent, nextChunk.Chunk, this.GetTree());
        }

        // Has the player already left the chunk?
        if (!this.loadedChunks.Contains(nextChunk.Chunk)) {
          // Frees the layer and marks the entry completed so the next frame dequeues it, even when
          // a load was just started.
          nextChunk.Layer.IsBusyLoading = false;
          nextChunk.Completed = true;
        }
      }
    }

    public void RefreshLoadedChunks() {
      // Copies the set first because UnloadChunk and LoadChunk change loadedChunks inside the
      // loop.
      var loadedChunks = new List<Vector2I>();
      foreach (var chunk in this.loadedChunks) loadedChunks.Add(chunk);

      foreach (var chunk in loadedChunks) {
        // Each chunk is unloaded first, so LoadChunk builds it again for the new seed.
        UnloadChunk(chunk);
        LoadChunk(chunk);
      }
    }

    public void LoadChunk(Vector2I chunkCoord) {
      // Coordinates outside the world grid are ignored without a log; with a world 10 chunks wide,
      // X of -1 or 10 returns here.
      if (chunkCoord.Y < 0 || chunkCoord.Y >= worldGen.SizeInChunks.Y) return;
      if (chunkCoord.X < 0 || chunkCoord.X >= worldGen.SizeInChunks.X) return;

      if (!this.loadedChunks.Contains(chunkCoord)) {
        foreach (var layer in this.worldThingLayers) {
          // Setup Node for chunk
          Node2D chunkContainerNode = new Node2D {
            Name = $"{layer.Name} ({chunkCoord.X}, {chunkCoord.Y})",
            YSortEnabled = true
          };

          // The container name holds the layer name and the coordinates in the same (x, y) form
          // Vector2I prints, which UnloadChunk matches by text.
          var root = GetNode<Node2D>("../Things");
          root.AddChild(chunkContainerNode, false, Node.InternalMode.Disabled);

          this.thingQueue.Enqueue(new WorldThingLayerChunk() {
            Layer = layer,
            Chunk = chunkCoord,
            Parent = chunkContainerNode
          });

        }

        // Marked loaded once work is queued, before any thing is generated.
        this.loadedChunks.Add(chunkCoord);
      }
      else {
        GD.PrintErr($"Trying to load things in chunk {chunkCoord}, but they are already loaded.");
        return;
      }
    }

    public void UnloadChunk(Vector2I chunkCoord) {
      if (this.loadedChunks.Contains(chunkCoord)) {
        foreach (Node2D child in GetNode<Node2D>("../Things").GetChildren().Where(x => x.Name.ToString().Contains(chunkCoord.ToString()))) {
          if (child != null) {
            // Renaming at once frees the name while QueueFree waits for frame end, so a container
            // re-created for this chunk in the same frame can keep its name.
            child.Name = child.Name.ToString() + "removing";
            child.QueueFree();
            // The chunk leaves loadedChunks only when at least one container matched.
            this.loadedChunks.Remove(chunkCoord);
          }
        }
      }
      else {
        GD.PrintErr($"Trying to unload chunk {chunkCoord}, but it is not loaded.");
      }
    }

    /// <summary>
    /// Does nothing while the tile stays in the chunk of the last call. With renderDistance 1 at
    /// chunk (4, 4), chunks (3..5, 3..5) are kept, nine in all, and every other loaded chunk is
    /// unloaded.
    /// </summary>
    public void RenderAround(Vector2I tile, int renderDistance) {
      var tileChunk = Constants.TileToChunk(tile);
      if (tileChunk != lastRenderChunk)
      {
        if (!this.loadedChunks.Contains(tileChunk)) {
          LoadChunk(tileChunk);
        }

        lastRenderChunk = tileChunk;
        // The center chunk is listed here and again when i and j are both 0; the duplicate does
        // not affect the Contains checks.
        var chunksRefreshed = new List<Vector2I>() {
          tileChunk
        };

        for (int i = -renderDistance; i <= renderDistance; i++) {
          for (int j = -renderDistance; j <= renderDistance; j++) {
            var chunk = tileChunk + new Vector2I(i, j);
            chunksRefreshed.Add(chunk);

            if (!this.loadedChunks.Contains(chunk)) {
              LoadChunk(chunk);
            }
          }
        }

        // ToList snapshots the matches because UnloadChunk removes from loadedChunks during the
        // loop.
        foreach (var chunk in this.loadedChunks.Where(x => !chunksRefreshed.Contains(x)).ToList()) {
          UnloadChunk(chunk); 
        }

        // Publishes the loaded set to the generator, including chunks whose things are still
        // queued.
        worldGen.ActiveChunks = this.loadedChunks.ToList();
      }
    }
  }

  /// <summary>
  /// Queue entry pairing a layer and chunk with the container node its things go into; Completed
  /// tells _Process to dequeue it.
  /// </summary>
  public class WorldThingLayerChunk {
    public IWorldThingLayer Layer { get; set; }
    public Vector2I Chunk { get; set; }
    public bool Completed { get; set; }
    public Node2D Parent { get; set; }
  }
}
