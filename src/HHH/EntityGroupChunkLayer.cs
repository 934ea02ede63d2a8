/*
 * Spawns a group's entities for a chunk a few at a time, so that a large group does not stall a
 * single frame. A subclass supplies the spawn spots and the instantiation for each entity. The
 * base class runs them in batches of BatchSize, waiting one process frame after each batch.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace HHH
{
	public struct EntitySpawnSpot(Humanoid _entity, Vector2 _position)
	{
		public Humanoid Entity { get; set; } = _entity;
		public Vector2 Position { get; set; } = _position;
	}

	public abstract class EntityGroupChunkLayer : IChunkLayer
	{
		public required Node2D Parent { get; set; }
		public required Predicate<Vector2I>[] LoadConditions { get; set; }
		public int BatchSize { get; set; }
		public required IGroup Group { get; set; }

		public void LoadChunk(Vector2I chunkCoord)
		{
			// The returned task is discarded, so LoadChunk returns at once while spawning carries
			// on over later frames.
			_ = LoadEntitiesInBatches(GetGroupPositions(Group, chunkCoord));
		}

		public void UnloadChunk(Vector2I chunkCoord)
		{
		}

		protected abstract List<EntitySpawnSpot> GetGroupPositions(IGroup group, Vector2I chunkCoord);

		private async Task LoadEntitiesInBatches(List<EntitySpawnSpot> entityPositions)
		{
			int total = entityPositions.Count;
			int loadedCount = 0;

			while (loadedCount < total)
			{
				for (int i = 0; i < BatchSize && loadedCount < total; i++)
				{
					InstantiateEntity(entityPositions[loadedCount].Entity, entityPositions[loadedCount].Position);
					loadedCount++;
				}

				// The wait also runs after the final batch. With 5 spots and BatchSize 2, the
				// batches are 2, 2 and 1 across three frames.
				await Parent.ToSignal(Parent.GetTree(), "process_frame");
			}
		}

		protected abstract void InstantiateEntity(Humanoid model, Vector2 spot);
	}
}
