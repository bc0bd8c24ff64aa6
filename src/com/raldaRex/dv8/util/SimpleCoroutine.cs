/*
 * Lets code outside MonoBehaviours run Unity coroutines on one hidden host object. Initialize
 * creates the host lazily and keeps it across scene loads, and every entry point calls Initialize
 * first. Named starts keep at most one running coroutine per name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace com.raldaRex.dv8.util
{
	public class SimpleCoroutine : MonoBehaviour
	{
		private static SimpleCoroutine instance;
		/// <summary>
		/// Maps each name to its latest coroutine; only Stop(name) removes an entry, not the
		/// coroutine finishing.
		/// </summary>
		private static Dictionary<string,Coroutine> byNameList;

		public static void Stop( Coroutine coroutine )
		{
			Initialize();

			instance.StopCoroutine(coroutine);
		}

		public static void StopAll()
		{
			Initialize();

			instance.StopAllCoroutines();
		}

		public static Coroutine Start( IEnumerator routine )
		{
			Initialize();

			return instance.StartCoroutine( routine );
		}

		public static void Stop( string name )
		{
			Initialize();

			if ( byNameList.ContainsKey( name ) )
			{
				Stop( byNameList[name] );
				byNameList.Remove( name ); 
			}
		}

		public static Coroutine Start( string name, IEnumerator routine )
		{
			Initialize();
			// Starting "fade" twice leaves only the second one running.
			Stop( name ); // Stop a routine with this name if it already exists! We only want one per name

			var cor = instance.StartCoroutine( routine );
			byNameList[name] = cor;
			return cor;
		}

		public static void Initialize()
		{
			// A destroyed host compares equal to null in Unity, so a new host and an empty name
			// map get created.
			if ( instance != null )
			{
				return;
			}

			var gameObject = new GameObject("SimpleCoroutine");
			instance = gameObject.AddComponent<SimpleCoroutine>();
			byNameList = new Dictionary<string,Coroutine>();

			DontDestroyOnLoad(gameObject);
		}
	}
}
