using Godot;

namespace HHH
{
	public static class Utils
	{
		/// Returns a string that indicates the cardinal direction a vector 
		/// is pointing towards, from Center to North, Northeast, etc.
		public static string GetCardinalDirection(Vector2 direction) {
			// Y grows downward, as on screen, so positive Y counts as south.
			float x = direction.X;
			float y = direction.Y;
			// Base stuff.
			if (x == 0 && y == 0) return "Center";
			else if (x > 0 && y == 0) return "East";
			else if (x > 0 && y > 0) return "Southeast";
			else if (x == 0 && y > 0) return "South";
			// Quadrations.
			else if (x < 0 && y > 0) return "Southwest";
			else if (x < 0 && y == 0) return "West";
			else if (x < 0 && y < 0) return "Northwest";
			else if (x == 0 && y < 0) return "North";
			else if (x > 0 && y < 0) return "Northeast";
			// What?
			else return "Unknown";
		}

		/// Gets a random position in a given chunk.
		public static Vector2I GetRandomTileInChunk(Vector2I chunkCoord) {
			// Chunks are 32 tiles wide; chunk (2, 1) yields a tile from (64, 32) to (95, 63).
			var randomTilePos = chunkCoord * 32 + 
				new Vector2I( 
					(int) (GD.Randf() * 32), (int) (GD.Randf() * 32) 
			);
			return randomTilePos;
		}

		/// Converts a given pixel position to a tile position (/the tile size).
		public static Vector2I PixelToTile(Vector2 position) {
			// The casts truncate toward zero, so negative positions between -31 and -1 pixels fall
			// in tile 0 along with 0 to 31.
			return new Vector2I( (int) position.X / Constants.TileSize, (int) position.Y / Constants.TileSize );
		}

		/// Converts a given tile position to a chunk position.
		public static Vector2I TileToChunk(Vector2I tile) {
			// Integer division truncates toward zero, so tiles -31 to 31 all map to chunk 0; for
			// example tile (40, -5) gives chunk (1, 0).
			return new Vector2I( tile.X / 32, tile.Y / 32 );
		}
	}
}
