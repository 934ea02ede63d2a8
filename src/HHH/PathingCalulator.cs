/*
 * Keeps an AStarGrid2D of 32x32 cells that allows diagonal moves. Its region follows the world
 * generator's active chunk bounds through the OnChunksChanged event, and the grid is rebuilt on
 * each change.
 */
using Godot;
using System;

namespace HHH
{
	public class PathingCalulator
	{
		private AStarGrid2D pathingGrid;

		private WorldGenerator worldGen;

		public PathingCalulator(WorldGenerator _worldGen)
		{
			worldGen = _worldGen;
			pathingGrid = new AStarGrid2D();
			pathingGrid.CellSize = new Vector2I(32, 32);
			pathingGrid.DiagonalMode = AStarGrid2D.DiagonalModeEnum.Always;
			worldGen.OnChunksChanged += UpdatePathingGrid;
		}

		public bool IsInBounds(Vector2 position)
		{
			// The position is truncated to integers before it is tested against the grid region.
			return pathingGrid.Region.HasPoint(new Vector2I((int)position.X, (int)position.Y));
		}

		private void UpdatePathingGrid()
		{
			if (worldGen.ActiveChunks != null) pathingGrid.Region = worldGen.GetActiveChunkBounds();
			// AStarGrid2D must be updated after its region changes before paths can be queried. If
			// ActiveChunks is null, the old region is kept.
			pathingGrid.Update();
		}

		public Godot.Collections.Array<Vector2I> GetPathBetweenTiles(Vector2I start, Vector2I end)
		{
			// Returns grid cell ids, not world positions.
			return pathingGrid.GetIdPath(start, end);
		}
	}
}
