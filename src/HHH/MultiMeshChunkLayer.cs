/*
 * Builds one MultiMeshInstance2D per chunk. The subclass fills it through PlaceMultimesh before it
 * is added under Parent, and the node is later found again by its name for removal.
 */
using Godot;
using System;
using System.Runtime.InteropServices.Marshalling;

namespace HHH
{
	public abstract class MultiMeshChunkLayer : IChunkLayer
	{
		public required Node2D Parent { get; set; }
		public required Predicate<Vector2I>[] LoadConditions { get; set; }
		public required Texture2D MeshTexture { get; set; }

		public void LoadChunk(Vector2I chunkCoord)
		{
			MultiMeshInstance2D multimeshInstance = new MultiMeshInstance2D
			{
				Name = $"{GetType().Name} ({chunkCoord.X}, {chunkCoord.Y})",
				Multimesh = new MultiMesh(),
				Texture = MeshTexture,
				YSortEnabled = true
			};

			PlaceMultimesh(multimeshInstance, chunkCoord);
			Parent.AddChild(multimeshInstance);
		}

		public void UnloadChunk(Vector2I chunkCoord)
		{
			// The name looked up here matches the one LoadChunk assigns, because Vector2I formats
			// as "(x, y)".
			Node node = Parent.GetNodeOrNull($"{GetType().Name} {chunkCoord}");
			if (node is not null)
			{
				// QueueFree removes the node only at the end of the frame. Renaming it first frees
				// the name, so a reload of the same chunk in that frame keeps its exact name and
				// can still be found later.
				node.Name += "removing";
				node.QueueFree();
			}
		}

		protected abstract void PlaceMultimesh(MultiMeshInstance2D multimeshInstance, Vector2I chunkCoord);
	}
}
