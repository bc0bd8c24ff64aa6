/*
 * A static registry that maps atlas names to paths; looking up an unregistered name returns an
 * empty string.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class TPAtlasesData
{
		public static Dictionary<string, string> registerAtlases = null;
		
		public static void AddAtlasInfo (string atlas, string path)
		{
				// Dictionary.Add throws if the name is already registered.
				registerAtlases.Add (atlas, path);
		}

		public static string getAtlasPath(string AtlasName){
				if (registerAtlases.ContainsKey (AtlasName)) {
						return registerAtlases [AtlasName];
				}
				return string.Empty;
		}
}
