/*
 * Typed getters over loosely typed string-keyed data such as parsed JSON. A missing key yields
 * false, 0, null or an empty string instead of throwing. Link chains Add calls to build a
 * dictionary inline.
 */
using UnityEngine;
using System.Collections.Generic;

namespace com.raldaRex.dv8.util
{
	public class SimpleDict : Dictionary<string,object>
	{
		public SimpleDict()
		{

		}

		public bool GetBool( string key )
		{
			if ( ContainsKey(key) )
			{
				// Convert.ToBoolean gives false for a stored null and throws FormatException for
				// strings other than "true" or "false".
				return System.Convert.ToBoolean( this[key] );
			}

			return false;
		}

		public SimpleDict GetDict( string key )
		{
			if ( ContainsKey(key) )
			{
				// Gives null for a plain Dictionary value; From converts nested ones.
				return this[key] as SimpleDict;
			}

			return null;
		}

		public float GetFloat( string key )
		{
			if ( ContainsKey(key) )
			{
				return System.Convert.ToSingle( this[key] );
			}

			return 0F;
		}

		public int GetInt( string key )
		{
			if ( ContainsKey(key) )
			{
				// Convert.ToInt32 rounds a double to even, so 2.5 gives 2 and 3.5 gives 4.
				return System.Convert.ToInt32( this[key] );
			}

			return 0;
		}

		public string GetString( string key )
		{
			if ( ContainsKey(key) )
			{
				return System.Convert.ToString( this[key] );
			}

			return string.Empty;
		}

		public SimpleDict Link( string key, object data )
		{
			// Add throws on a duplicate key, unlike the indexer.
			Add( key, data );
			return this;
		}
		
		public static SimpleDict From( Dictionary<string,object> parent )
		{
			var dict = new SimpleDict();
			foreach ( var pair in parent )
			{
				// Converts nested dictionaries recursively, so GetDict works at every depth. Other
				// values, lists included, are stored as they are, so dictionaries inside lists
				// stay plain.
				var subDict = pair.Value as Dictionary<string,object>;
				if ( subDict != null )
				{
					dict.Add( pair.Key, From(subDict) );
				}
				else
				{
					dict.Add( pair.Key, pair.Value );
				}
			}
			return dict;
		}
	}
	
	public class SimpleStringDict : Dictionary<string,string>
	{
		public SimpleStringDict()
		{

		}

		public string GetString( string key )
		{
			if ( ContainsKey(key) )
			{
				return System.Convert.ToString( this[key] );
			}
			
			return string.Empty;
		}

		public SimpleStringDict Link( string key, string data )
		{
			Add( key, data );
			return this;
		}
	}
}
