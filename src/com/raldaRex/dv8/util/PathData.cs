using UnityEngine;
using System.Collections.Generic;

using Algorithms;

namespace com.raldaRex.dv8.util
{
	/// <summary>
	/// Each path entry is x, 0, y, step cost; the start node is left out, so a 3-node path gives 2
	/// entries.
	/// </summary>
	public class PathData
	{
		public List<Vector4> path;
		public float totalCost;

		public PathData( List<PathFinderNode> pathnodes ) : this( pathnodes, Vector2.zero )
		{

		}

		public PathData( List<PathFinderNode> pathnodes, Vector2 offset )
		{
			path = new List<Vector4>();
			totalCost = 0;
			ProcessPath( pathnodes, offset );
		}

		/// <summary>
		/// Builds "col|row" pairs joined by commas, e.g. two steps give "3|4,4|5"; an empty path
		/// gives an empty string.
		/// </summary>
		public string GetPathString()
		{
			string newPathData = string.Empty;

			int index = 0;
			int count = path.Count;
			foreach( Vector4 pos in path )
			{
				ColumnRow colRow = GameUtil.ToColRow(pos);
				index++;

				if ( index == count )
					newPathData += colRow.column + "|" + colRow.row;
				else
					newPathData += colRow.column + "|" + colRow.row + ",";
			}

			return newPathData;
		}

		/// <summary>
		/// Fewer than two nodes leaves the path empty and totalCost at 0. Reverse changes the
		/// caller's list in place.
		/// </summary>
		void ProcessPath( List<PathFinderNode> pathnodes, Vector2 offset )
		{
			// We have no path
			if ( pathnodes == null || pathnodes.Count < 2 )
			{
				return;
			}

			// Reverse the data we where given since it is in reverse order
			pathnodes.Reverse();

			// Record path and total cost. This is just sum of the tiles we cross
			PathFinderNode startNode;
			PathFinderNode endNode;
			float cost;
			for( int i = 0; i < pathnodes.Count - 1; i++ )
			{
				startNode = pathnodes[i];
				endNode = pathnodes[i+1];
				cost = GetCost( startNode, endNode );

				// Add to cost
				totalCost += cost;

				// Add to path
				path.Add( new Vector4(offset.x + endNode.X,0f,offset.y + endNode.Y,cost) );
			}
		}
		
		/// <summary>
		/// Diagonal steps cost 1.5 and straight ones 1, so a straight then a diagonal step totals
		/// 2.5.
		/// </summary>
		float GetCost( PathFinderNode startNode, PathFinderNode endNode )
		{
			// This is a diagonal movement. Handle Fun!
			if ( startNode.X != endNode.X && startNode.Y != endNode.Y )
			{
				return 1.5f;
			}
			
			return 1f;
		} 
	}
}
