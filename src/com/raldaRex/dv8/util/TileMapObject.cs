using UnityEngine;
using System.Collections.Generic;

namespace com.raldaRex.dv8.util
{
	public class TileMapObject
	{
		public Dictionary<string,object> data;	// json object data
		public int rotation;		// Current rotation of object
		public string rotations = string.Empty;	// possible rotations
		public string coreId = string.Empty;	// used to look up full core data
		public string type = string.Empty;

		/// <summary>
		/// Kept apart from the other fields; set and read elsewhere.
		/// </summary>
		public int gid;			// Used to transform object from A -> B
	}
}
