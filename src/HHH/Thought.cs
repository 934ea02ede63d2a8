/*
 * A Godot object carrying a thought's name, Desription, color, tile count and hierarchical level.
 */
using Godot;

namespace HHH;

public partial class Thought : GodotObject
{
	public int HierarchicalLevel { get; set; }
	public required string Name { get; set; }
	public Color Color { get; set; }
	public int Tiles { get; set; }
    public required string Desription { get; set; }
}
