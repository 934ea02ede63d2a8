/*
 * Builds a per-chunk world map as a Godot image in which each pixel's color encodes a chunk type,
 * and answers type lookups by chunk coordinate. MapService fills the image in three passes in a
 * fixed order: noise marks sea, then land touching sea becomes coast, then the magenta pass. It
 * regenerates the whole image whenever the world generator's seed changes.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace HHH
{
    public class MapService
    {
        /// <summary>
        /// One pixel per chunk; it is replaced by a new image on every regeneration.
        /// </summary>
        public Image? Chunks;
        private WorldGenerator? worldGen;
        private readonly Dictionary<Color, ChunkType> chunkColorTypes = new()
        {
            {Colors.Black, ChunkType.Land },
            {Colors.Blue, ChunkType.Sea },
            {Colors.Orange, ChunkType.Coast },
            {Colors.Magenta, ChunkType.Null }
        };

        public MapService(WorldGenerator _worldGen)
        { 
            worldGen = _worldGen;
            // The map is built at construction and rebuilt on each seed change.
            GenerateMap();
            worldGen.OnSeedChanged += GenerateMap;
        }

        public void GenerateMap()
        {
            Chunks = new();
            var width = 1;
            var height = 1;
            if (worldGen != null)
            {
                width = worldGen.SizeInChunks.X;
                height = worldGen.SizeInChunks.Y;
            }
            // The buffer starts zeroed, so every pixel begins black, which maps to Land; a 4x3 map
            // needs 4*3*3 = 36 bytes.
            Chunks.SetData(width, height, false, Image.Format.Rgb8, new byte[width * height * 3]);
            Chunks.MapPass((x, y) => ContinentSeaPass(x, y));
            // The coast pass must run after the sea pass because it looks for Sea neighbours.
            Chunks.MapPass((x, y) => CoastPass(x, y));
            Chunks.MapPass((x, y) => NullPass(x, y));
        }

        public ChunkType GetChunkType(int x, int y)
        {
            // If Chunks is null, the lifted comparison is false, so the method returns Null.
            if (x < Chunks?.GetWidth() && x >= 0 && y < Chunks.GetHeight() && y >= 0)
            {
                var data = Chunks.GetPixel(x, y);
                return chunkColorTypes[data];
            }
            else return ChunkType.Null;
        }

        public ChunkType GetChunkTypeV(Vector2I chunkCoord)
        {
            if (chunkCoord.X < Chunks?.GetWidth() && 
                   chunkCoord.X >= 0 && 
                   chunkCoord.Y < Chunks.GetHeight() && 
                   chunkCoord.Y >= 0)
            {
                var data = Chunks.GetPixelv(chunkCoord);
                return chunkColorTypes[data];
            }
            else return ChunkType.Null;
        }

        public bool IsPixelOnMap(int x, int y)
        {
            // Returns true only when x is in [0, width) and y is in [0, height).
            if (x < 0 || y < 0 || x >= Chunks?.GetWidth() || y >= Chunks?.GetHeight()) return false;
            return true;
        }

        private void NullPass(int x, int y)
        {
            var curChunkType = GetChunkType(x, y);
            if (curChunkType == ChunkType.Null)
            {
                Chunks?.SetPixel(x, y, Colors.Magenta);
            }
        }

        private void ContinentSeaPass(int x, int y)
        {
            // Noise is sampled at integer chunk coordinates with the current seed. Negative values
            // become sea and all other pixels stay Land.
            var noise = new FastNoiseLite();
            if (worldGen != null)
                noise.Seed = (int)worldGen.Seed;
            var n = noise.GetNoise2D(x, y);
            if (n < 0f)
            {
                Chunks?.SetPixel(x, y, Colors.Blue);
            }
        }

        private void CoastPass(int x, int y)
        {
            var curChunkTy = GetChunkType(x, y);
            if (curChunkTy == ChunkType.Land)
            {
                // Pixels recolored orange are no longer Sea, so coasts never spread from other
                // coast pixels. The first Sea neighbour found ends the search.
                foreach (var dir in Constants.NineNeighborOffsets)
                {
                    if (!IsPixelOnMap(dir.X + x, dir.Y + y))
                    {
                        continue;
                    }
                    var chunkTy = GetChunkType(x + dir.X, y + dir.Y);
                    if (chunkTy == ChunkType.Sea)
                    {
                        Chunks?.SetPixel(x, y, Colors.Orange);
                        break;
                    }
                }
            }
        }

    }

    public static class MapExtensions
    {
        public static void MapPass(this Image pixels, Action<int, int> pass)
        {
            var xMax = pixels.GetWidth();
            var yMax = pixels.GetHeight();
            // The image is visited column by column, calling the pass once per pixel.
            for (int x = 0; x < xMax; x++)
            {
                for (int y = 0; y < yMax; y++)
                {
                    pass(x, y);
                }
            }
        }
    }
}
