/*
 * Data for one interaction offered on a thing: its look, its description, its availability flag
 * and the action it runs.
 */
using Godot;
using System;

namespace HHH
{
	public partial class Interaction : Resource
	{
		public String Name { get; set; }
		public Color Color { get; set; }
		public Texture2D Icon { get; set; }
		public String Description { get; set; }
		public Boolean Condition { get; set; } = true;
		public Action Function { get; set; }

	}
}
