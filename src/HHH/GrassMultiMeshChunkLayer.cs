/*
 * Covers land chunks with a randomly tinted, wind-swayed grass multimesh. Each chunk gets 1 to 5
 * layers, and each layer holds one jittered grass quad per tile of a 32×32 tile chunk.
 */
using Godot;
using System.Collections.Generic;

namespace HHH
{
	public class GrassMultiMeshChunkLayer : MultiMeshChunkLayer
	{
		private MapService map;

		public int Layers {get; set;} = 5;

		public GrassMultiMeshChunkLayer(MapService _map)
		{
			map = _map;
			// A chunk loads only when both predicates hold: it is land, and it is not chunk (8,
			// 5).
			LoadConditions = [
				(Vector2I chunkCoord) => map.GetChunkTypeV(chunkCoord) == ChunkType.Land,
				(Vector2I chunkCoord) => chunkCoord != new Vector2I(8, 5)
			];

			MeshTexture = GD.Load<Texture2D>("res://assets/plants/grass.png");
		}

		protected override void PlaceMultimesh(MultiMeshInstance2D multimeshInstance, Vector2I chunkCoord)
		{
			multimeshInstance.Material = new ShaderMaterial
			{
				Shader = GD.Load<Shader>("res://assets/shaders/windSway.gdshader"),
			};
			// Randf lies in [0, 1], so after clamping the saturation is 0.2 about 80% of the time
			// and never drops below 0.1, which gives a pale tint.
			multimeshInstance.SelfModulate = Color.FromHsv(1, Mathf.Clamp(GD.Randf(), 0.1f, 0.2f), 1);
			// Layers must be set before CalculatePositions runs, because that method reads it to
			// size the list. RandRange on ints is inclusive, so each chunk gets 1024 to 5120
			// instances.
			Layers = GD.RandRange(1, 5);
			var positions = CalculatePositions(chunkCoord);
			var mm = multimeshInstance.Multimesh;
			multimeshInstance.Multimesh.Mesh = new QuadMesh()
			{
				Size = new Vector2I(32, 32)
			};
			// This matches the number of positions CalculatePositions creates (Layers × 32 × 32),
			// so every index i has a position.
			mm.InstanceCount = 32 * 32 * Layers;
			for (int i = 0; i < mm.InstanceCount; i++)
			{
				Vector2 pos = positions[i];
				var xform = new Transform2D(0, pos) * Transform2D.FlipY;
				mm.SetInstanceTransform2D(i, xform);
			}
		}

		private List<Vector2> CalculatePositions(Vector2I chunkCoord)
		{
			var positions = new List<Vector2>();

			int chunkMaxXPos = 32 + (chunkCoord.X * 32);
			int chunkMaxYPos = 32 + (chunkCoord.Y * 32);

			for (int i = 0; i < Layers; i++)
			{
				for (int x = chunkCoord.X * 32; x < chunkMaxXPos; x++)
				{
					for (int y = chunkCoord.Y * 32; y < chunkMaxYPos; y++)
					{
						var pos = new Vector2((int)(GD.Randi() % 16), (int)(GD.Randi() % 16));
						// Each tile is 32 px wide. For chunk (1, 0) and x = 32, the x position is
						// 1024 + 16 + (0 to 15), so it lands between 1040 and 1055, inside the
						// tile's right half.
						positions.Add(new Vector2(x, y) * 32 + new Vector2(16, 16) + pos);
					}
				}
			}

			return positions;
		}
	}
}
