/*
 * Declares two callback shapes, one taking a pixel position and one taking nothing, and the item
 * contract. An item has a uniqueness flag, an encumbrance, a texture, a tint colour, its owning
 * inventory, and callbacks for removal from the world and for placement at a pixel position.
 */
using Godot;

namespace HHH
{
    public delegate void PixelEventHandler(Vector2 pixelPosition);
    public delegate void VoidEventHandler();

    public interface IItem : IThing
    {
        public bool Unique { get; set; }
        public float Encumbrance { get; set; }
        public Texture2D Texture { get; set; }

        public Color Color { get; set; }
        public Inventory Container { get; set; }
        public VoidEventHandler OnRemoveFromWorld { get; set; }
        public PixelEventHandler OnPlaceInWorld { get; set; }
    }
}
