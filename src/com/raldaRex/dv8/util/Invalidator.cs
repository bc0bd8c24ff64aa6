/*
 * Tracks keyed values and runs a callback only after one of them has changed since the last
 * Invalidate, so callers can set values freely and react at most once per Invalidate.
 */
using UnityEngine;
using System.Collections.Generic;

namespace com.raldaRex.dv8.util
{
	public class Invalidator
	{
		public delegate void OnInvalidate( Invalidator invalidator );
		OnInvalidate onInvalidate;

		Dictionary<string,object> values;

		bool shouldInvalidate; 

		public Invalidator( OnInvalidate callback )
		{
			this.onInvalidate = callback;
			this.values = new Dictionary<string, object>();
		}

		public Invalidator()
		{
			this.values = new Dictionary<string, object>();
		}

		public void Value( string key, object value )
		{
			// Uses object.Equals, so setting 5 and then 5 again raises no flag, while a new key
			// always raises it, even with a null value.
			if ( !values.ContainsKey(key) || !object.Equals(values[key], value) )
			{
				shouldInvalidate = true;
				values[key] = value;
			}
		}

		public T Get<T>( string key )
		{
			if ( !values.ContainsKey(key) )
			{
				return default(T);
			}

			// Throws InvalidCastException if the stored type does not match T.
			return (T)values[key];
		}

		public void Invalidate()
		{
			// With no callback, the flag stays set.
			if ( shouldInvalidate && onInvalidate != null )
			{
				shouldInvalidate = false;
				onInvalidate(this);
			}
		}
	}
}
