/*
 * A group bundles a list of entities with the chunk coordinate they share.
 */
using Godot;
using System.Collections.Generic;

namespace HHH
{
    public interface IGroup
    {
        public List<IEntity> Members { get; set; }
        public Vector2I Chunk { get; set; }
    }
}
