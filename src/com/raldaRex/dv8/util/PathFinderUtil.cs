/*
 * Wraps one shared path finder built from a byte grid by SetMap. FindPath turns the finder's node
 * list into PathData, and StringToList parses "col|row,col|row" text, as made by
 * PathData.GetPathString, back into positions.
 */
using UnityEngine;
using System.Collections.Generic;

using com.raldaRex.dv8.game;


namespace com.raldaRex.dv8.util
{
	public static class PathFinderUtil
	{
		public static Algorithms.IPathFinder pathfinder;
		
		static PathFinderUtil()
		{

		}

		public static void SetMap( byte[,] map )
		{
			pathfinder = new Algorithms.PathFinderFast(map);
		}

		public static List<Vector4> StringToList( string pathData )
		{
			List<Vector4> path = new List<Vector4>();
			string[] pathChunks = pathData.Split(',');
			foreach ( string pathChunk in pathChunks )
			{
				string[] colRowStrings = pathChunk.Split('|');

				// Convert.ToInt16 limits each value to the short range. "3|4,5|6" gives two
				// positions, and an empty pathData throws FormatException.
				int col = System.Convert.ToInt16(colRowStrings[0]);
				int row = System.Convert.ToInt16(colRowStrings[1]);

				var colRow = new ColumnRow(col,row);
				path.Add( colRow.ToVec4() );
			}

			return path;
		}

		public static PathData FindPath( Algorithms.PathFinderPoint start, Algorithms.PathFinderPoint end, Vector2 offset )
		{
			var pathNodes = pathfinder.FindPath( start, end );
			return new PathData( pathNodes, offset );
		}

		public static PathData FindPath( Algorithms.PathFinderPoint start, Algorithms.PathFinderPoint end )
		{
			// Returns null instead of searching when SetMap has not been called.
			if (pathfinder == null) return null;
			
			var pathNodes = pathfinder.FindPath( start, end );
			return new PathData( pathNodes );
		}
	}
}
