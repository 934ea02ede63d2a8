/*
 * Contract for something that moves, with a velocity, a walk speed and a per-frame step given
 * elapsed time.
 */
using Godot;

namespace HHH
{
    public interface ILocomotive
    {
        public Vector2 Velocity { get; set; }
        public float WalkSpeed { get; set; }
        public void _ProcessLocomotion(double delta);
    }
}
