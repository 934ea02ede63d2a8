/*
 * Minimal IHumanoid implementation whose read-only ID is set to zero in its constructor and never
 * changed.
 */
using Godot;
using Godot.Collections;

namespace HHH {
  public class DebugHumanoid : IHumanoid
  {
    private uint id;
    public uint ID { get { return this.id; } }

    public DebugHumanoid() {
      this.id = 0;
    }
  }
}
