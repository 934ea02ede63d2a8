/*
 * Shared tile size, its square vector, the eight offsets around a tile, and a slow time scale.
 */
using Godot;

namespace HHH
{
  public static class Constants
  {
    public const int TileSize = 32;
    public static Vector2 Tile = new(Constants.TileSize, Constants.TileSize);
    public static readonly Vector2I[] NineNeighborOffsets = [
      new(-1, 0), new(-1, -1), new(0, -1), new(1, -1),
      new(1, 0), new(1, 1), new(0, 1), new(-1, 1)
    ];
    public static float SlowTimeScale = 0.05f;
  }
}
