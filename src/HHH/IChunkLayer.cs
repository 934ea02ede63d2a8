/*
 * Contract for a layer that loads and unloads content per chunk coordinate under a parent node,
 * guarded by predicates.
 */
using Godot;
using System;

namespace HHH
{
    public interface IChunkLayer
    {
        public Node2D Parent { get; set; }
        public Predicate<Vector2I>[] LoadConditions { get; set; }
        public void LoadChunk(Vector2I chunkCoord);
        public void UnloadChunk(Vector2I chunkCoord);
    }
}
