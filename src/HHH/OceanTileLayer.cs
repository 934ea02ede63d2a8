using Godot;










namespace HHH{
    /// <summary>
    /// 
    /// generates a layer of water tiles for an ENTIRE chunk
    /// 
    /// </summary>
    public class OceanTileLayer : IWorldTileLayer
    {

        public string type;

        MapService map;
        TileMapLayer currentLayer;
        Vector2I currentChunk;



        public Vector2I floorUV = new Vector2I(0, 0);

        public OceanTileLayer(MapService _map)
        {
            map = _map;
        }

        /// <summary>
        /// generates a tilemap for this chunk
        /// </summary>
        public TileMapLayer GenerateTiles(Vector2I chunkCoord)
        {

            // SelfModulate alpha 0.5 keeps the water half see-through, so whatever is drawn behind
            // it still shows.
            TileMapLayer layer = new TileMapLayer()
            {
                    Name = "Ocean"
                ,
                    TileSet = GD.Load<TileSet>("res://assets/tilesets/water.tres")
                ,
                    SelfModulate = new Color(1, 1, 1, 0.5f)
            };


            // PlaceWater reads these fields, so they must be set before ChunkPass; each call
            // overwrites them.
            currentChunk = chunkCoord;
            currentLayer = layer;

            TileMapExtensions.ChunkPass( currentLayer, new Vector2I(chunkCoord.X, chunkCoord.Y)

            ,
                (x, y) =>
                {
                    PlaceWater(x, y);
                    return;
                }
             );

             return layer;

        }


        /// <summary>
        /// places a water tile at this cell if the chunk is sea
        /// </summary>
        public void PlaceWater(int x, int y)
        {
            // Type is per chunk, so every cell gets the same result: sea chunks fill completely,
            // others stay empty.
            if (map.GetChunkType(currentChunk.X, currentChunk.Y) == ChunkType.Sea)
            {
                currentLayer.SetCell(new Vector2I(x, y), 0, new Vector2I(0, 0));

            }
        }
    }
}
