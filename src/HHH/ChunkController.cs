/*
 * Node that holds a per-chunk tile count of 32 and has no behavior of its own.
 */
using Godot;

namespace HHH {
  public partial class ChunkController : Node2D {
    private int tilesPerChunk = 32;
  }
}
