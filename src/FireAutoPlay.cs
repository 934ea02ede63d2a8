/*
 * Makes a fire sprite play its default animation and flicker by picking a random opacity of at
 * least 0.6 each frame.
 */
using Godot;

public partial class FireAutoPlay : AnimatedSprite2D
{
  public override void _Ready()
  {
    Autoplay = "default";
  }

  public override void _Process(double delta)
  {
    SelfModulate = new Color(1, 1, 1, Mathf.Clamp(GD.Randf(), 0.6f, 1f));
  }
}
