/*
 * Keeps a shadow polygon over the active chunks and turns its shader angle with the time of day.
 */
using Godot;
using System;

namespace HHH
{
  public partial class ShadowsController : Polygon2D
  {
    WorldGenerator worldGen;
    Avatar avatar;
    WorldTime time;

    public ShadowsController()
    {
      worldGen = Program.Inject<WorldGenerator>();
      if (worldGen != null) worldGen.OnChunksChanged += UpdateShadowBoundaries;
      avatar = Program.Inject<Avatar>();
      time = Program.Inject<WorldTime>();
    }

    public override void _Process(double delta)
    {
      if (Material is ShaderMaterial smat && time != null)
      {
        // The angle is the day value from WorldTime scaled by 720.
        smat.SetShaderParameter("angle", time.DayAsPercent() * 360 * 2);
      }
    }

    public void UpdateShadowBoundaries()
    {
      if (avatar?.Subject != null)
      {
        // Throws when worldGen is null. Position and scale are the bounds' centre and size
        // multiplied by TileSize.
        var bounds = worldGen?.GetActiveChunkBounds() ?? throw new Exception("Cannot get world bounds.");
        Position = bounds.GetCenter() * Constants.TileSize;
        Scale = bounds.Size * Constants.TileSize;
      }
    }
  }
}
