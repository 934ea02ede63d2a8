/*
 * Spawns the player's tribe members in the chunk that the tribe occupies. Group stays unset until
 * the avatar raises OnTribeLoad. From then on, loading that chunk creates one humanoid scene per
 * remaining member, one per frame, and records each model in the world generator's active set so
 * that later loads skip it.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HHH
{
	public class TribeEntityChunkLayer : EntityGroupChunkLayer
	{
		private MapService map;
		private PackedScene template;
		private Avatar avatar;
		private WorldGenerator worldGen;

		public TribeEntityChunkLayer(MapService _map, Avatar _avatar, WorldGenerator _worldGen)
		{
			map = _map;
			avatar = _avatar;
			worldGen = _worldGen;
			// A BatchSize of 1 spawns one member per process frame.
			BatchSize = 1;
			LoadConditions = [
				(Vector2I chunkCoord) => map.GetChunkTypeV(chunkCoord) == ChunkType.Land
			];

			avatar.OnTribeLoad += () =>
			{
				if (avatar.Tribe != null)
				{
					Group = avatar.Tribe;
				}
			};
			template = GD.Load<PackedScene>("res://scenes/humanoid.tscn");
		}

		protected override void InstantiateEntity(Humanoid model, Vector2 spot)
		{
			HumanoidController humanoid = template.Instantiate<HumanoidController>();
			humanoid.GlobalPosition = spot;
			humanoid.Model = model;
			// Adding the model here is what lets the Contains check in GetGroupPositions skip it
			// the next time this chunk loads.
			worldGen.ActiveEntities.Add(model);
			Parent.AddChild(humanoid);
		}

		protected override List<EntitySpawnSpot> GetGroupPositions(IGroup group, Vector2I chunkCoord)
		{
			List<EntitySpawnSpot> spawnSpots = new List<EntitySpawnSpot>();

			// Any other chunk, or a tribe that has not loaded yet, yields an empty list.
			if (group != null && chunkCoord == group.Chunk)
			{
				for (var i = 0; i < group.Members.Count; i++)
				{
					if (group.Members[i] == avatar?.Subject?.Model)
					{
						// Don't instantiate the avatar that the player is controlling.
						continue;
					}
					if (worldGen.ActiveEntities.Contains(group.Members[i]))
					{
						continue;
					}
					Vector2I tile = Utils.GetRandomTileInChunk(chunkCoord);
					if (group.Members[i] is Humanoid humanoid)
					{
						// Adding half a tile places the spot at the tile's centre. With a tile
						// size of 32, tile (3, 4) maps to (112, 144). Members that are not
						// Humanoid are skipped.
						EntitySpawnSpot spot = new EntitySpawnSpot(humanoid, tile * Constants.TileSize + new Vector2I(Constants.TileSize / 2, Constants.TileSize / 2));
						spawnSpots.Add(spot);
					}
				}
			}

			return spawnSpots;
		}
	}
}
