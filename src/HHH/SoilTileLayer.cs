/*
 * Builds a "Soil" tile layer for one chunk, filling each cell visited by the chunk pass with a
 * floor tile chosen by the chunk's type from the map service. GenerateTiles records the chunk and
 * new layer in fields that PlaceSoil reads, so PlaceSoil relies on GenerateTiles having run first.
 */
using Godot;







namespace HHH{
    public class SoilTileLayer : IWorldTileLayer
    {


        public string type;

        MapService map;
        TileMapLayer currentLayer;
        Vector2I currentChunk;

        public Vector2I floorUV = new Vector2I(0, 1);

        public SoilTileLayer(MapService _map)
        {
            map = _map;
        }

        public TileMapLayer GenerateTiles(Vector2I chunkCoord)
        {

            TileMapLayer layer = new TileMapLayer()
            {
                Name = "Soil",
                TileSet = GD.Load<TileSet>("res://assets/tilesets/floors.tres")
            };


            // These must be set before the pass, since the per-cell callback reads them.
            currentChunk = chunkCoord;
            currentLayer = layer;

            TileMapExtensions.ChunkPass( currentLayer, new Vector2I(chunkCoord.X, chunkCoord.Y) 
                
                ,
                (x, y) =>
                {
                    PlaceSoil(x, y);
                    return;
                }
             );

             return layer;

        }

        public void PlaceSoil(int x, int y)
        {


            // The same chunk type decides every cell, so the whole chunk gets one tile; any other
            // type leaves cells empty.
            if (map.GetChunkType(currentChunk.X, currentChunk.Y) == ChunkType.Earth)
            {
                currentLayer.SetCell(new Vector2I(x, y), 0, new Vector2I(0, 1));
            }
            else if (map.GetChunkType(currentChunk.X, currentChunk.Y) == ChunkType.Coast)
            {
                currentLayer.SetCell(new Vector2I(x,y), 0, new Vector2I(0, 0));
            }
            else if (map.GetChunkType(currentChunk.X, currentChunk.Y) == ChunkType.Sea)
            {
                currentLayer.SetCell(new Vector2I(x,y), 0, new Vector2I(3, 1));
            }

               
            
          
        }

        
    }

    
}
