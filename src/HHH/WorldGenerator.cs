/*
 * Holds world-level settings (seed, size in chunks and a circumnavigation flag), the list of
 * loaded chunk coordinates and the set of active entities. Assigning a new list through
 * ActiveChunks raises OnChunksChanged, and ChangeWorld raises OnSeedChanged. GetActiveChunkBounds
 * converts the loaded chunks into a tile rectangle.
 */
using Godot;
using HHH;
using System.Collections.Generic;

namespace HHH
{
    public enum ChunkType { Land, Sea, Coast, Null }
	
	public class WorldGenerator
	{
        // CHUNK MANAGEMENT
        private List<Vector2I> loadedChunks;
        public Vector2I ChunkSizeInTiles { get; set; }
        public List<Vector2I> ActiveChunks
        {
            get => loadedChunks;
            set
            {
                // A null value logs an error, keeps the old list and raises no event; changing the
                // returned list in place raises no event either.
                if (value != null)
                {
                    loadedChunks = value;
                    OnChunksChanged?.Invoke();
                }
                else
                {
                    GD.PrintErr("Error: Setting 'Loaded Chunks' to null.");
                }
            }
        }

        // ENTITY MANAGEMENT
        public HashSet<IEntity> ActiveEntities { get; set; }

        // WORLD MANAGEMENT
        public event VoidEventHandler OnSeedChanged;
        public event VoidEventHandler OnChunksChanged;
        public uint Seed { get; private set; }
        public Vector2I SizeInChunks { get; private set; }
        public bool PreventCirumnavigation { get; set; } = false;
        public WorldGenerator()
        {
            Seed = GD.Randi();
            SizeInChunks = new Vector2I(64, 64);

            // This overrides the property's false default, so new worlds start with the flag set.
            PreventCirumnavigation = true;

            loadedChunks = new List<Vector2I>();
            ActiveEntities = new HashSet<IEntity>();
        }
        public void ChangeWorld(Vector2I size, uint seed)
        {
            Seed = seed;            
            SizeInChunks = size;

            // Only OnSeedChanged fires, even when only the size changed; loaded chunks and
            // entities are left untouched.
            OnSeedChanged?.Invoke();
        }

        /// <summary>
        /// Returns a rectangle that represents the smallest area containing all active chunks.
        /// </summary>
        public Rect2I GetActiveChunkBounds()
        {
            if (ActiveChunks != null && ActiveChunks.Count > 0)
            {
                // The corners are the smallest and largest chunk coordinates on each axis.
                Vector2I minBounds = ActiveChunks[0], maxBounds = ActiveChunks[0];
                foreach (var currentChunk in ActiveChunks)
                {
                    // Min and Max work per component, so the corners can come from different
                    // chunks; for example, (1,3) and (3,2) give min (1,2) and max (3,3).
                    minBounds = minBounds.Min(currentChunk);
                    maxBounds = maxBounds.Max(currentChunk);
                }
                var tilePos = minBounds * 32;
                // Chunks are taken as 32 tiles wide. For chunks (1,2) and (3,3) this gives
                // position (32,64) and size (96,64).
                var tileSize = (maxBounds * 32 + new Vector2I(32, 32)) - tilePos;
                return new Rect2I(tilePos, tileSize);
            }
            GD.PrintErr("Error: There are no active chunks yet.");
            // With no chunks, this falls back to the single chunk at the origin, 32 by 32 tiles.
            return new Rect2I(0, 0, 32, 32);
        }
    }
}
