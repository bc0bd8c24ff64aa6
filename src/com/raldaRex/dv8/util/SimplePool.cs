/*
 * Keeps two separate object pools. In the first, Setup, Spawn, Despawn and HardDestroy keep
 * per-name sets of spawned and despawned instances of a prefab. It instantiates a new one only
 * when no despawned instance is left, and tags each with SimplePoolData so Despawn can find its
 * pool. In the second, Add, Destroy and Fetch record which pool each registered object belongs to
 * and hold deactivated objects ready to fetch. Both send SimplePoolSpawn and SimplePoolDestroy so
 * components can reset themselves.
 */
using UnityEngine;
using System.Collections.Generic;

namespace com.raldaRex.dv8.util
{
	public static class SimplePool
	{
		public class SimplePoolList
		{
			public HashSet<GameObject> spawned;
			public HashSet<GameObject> despawned;
			public GameObject prefab;
		}

		/// <summary>
		/// Holds the objects parked by Destroy and waiting for Fetch, per pool name.
		/// </summary>
		private static Dictionary<string,HashSet<GameObject>> poolToObjectList;
		/// <summary>
		/// Maps each object passed to Add to its pool name; no code here removes entries.
		/// </summary>
		private static Dictionary<GameObject,string> objectToPoolList;
		private static Dictionary<string,SimplePoolList> poolLists;

		static SimplePool()
		{
			poolToObjectList = new Dictionary<string,HashSet<GameObject>>();
			objectToPoolList = new Dictionary<GameObject,string>();
			poolLists = new Dictionary<string,SimplePoolList>();			
		}

		public static void Setup( string poolName, GameObject prefab )
		{
			SimplePoolList poolList = null;
			// A second Setup with the same name keeps the first prefab.
			if ( !poolLists.ContainsKey(poolName) )
			{
				poolList = new SimplePoolList();
				poolList.prefab = prefab;
				poolList.spawned = new HashSet<GameObject>();
				poolList.despawned = new HashSet<GameObject>();
				poolLists[poolName] = poolList;
			}
		}

		/// <summary>
		/// Only removes the object from its pool's sets; the GameObject itself is left alone.
		/// </summary>
		public static void HardDestroy( GameObject go, SimplePoolData poolData )
		{
			string key = poolData.poolName;
			var list = poolLists.ContainsKey(key) ? poolLists[key] : null;
			if ( list == null )
			{
				return;
			}

			if ( list.spawned.Contains(go) )
			{
				list.spawned.Remove(go);
			}

			if ( list.despawned.Contains(go) )
			{
				list.despawned.Remove(go);
			}
		}

		public static void Despawn( GameObject go, string poolName=null )
		{
			if ( go == null )
			{
				DBG.Warning( "SimplePool::Despawn", "Cannot despawn a destroyed GameObject!" );
				return;
			}

			// Without an explicit name, the pool is read from the SimplePoolData tag that Spawn
			// adds.
			if ( string.IsNullOrEmpty(poolName) )
			{
				var poolData = go.GetComponent<SimplePoolData>();
				if ( poolData != null )
				{
					poolName = poolData.poolName;
				}
			}

			if ( string.IsNullOrEmpty(poolName) )
			{
				DBG.Error( "SimplePool::Despawn", "Trying to despawn an object with no SimplePoolData!" );
				return;
			}

			if ( poolLists.ContainsKey(poolName) )
			{
				var poolList = poolLists[poolName];
				// Objects not marked as spawned are ignored, so a second Despawn of the same
				// object does nothing.
				if ( poolList.spawned.Contains(go) )
				{
					poolList.spawned.Remove(go);
					poolList.despawned.Add(go);
					
					// Clean up
					go.transform.parent = null;
					go.BroadcastMessage("SimplePoolDestroy",SendMessageOptions.DontRequireReceiver);
					go.SetActive(false);
				}
			}
		}

		public static GameObject Spawn( string poolName, GameObject parent=null )
		{
			if ( poolLists.ContainsKey(poolName) )
			{
				var poolList = poolLists[poolName];
				GameObject dGO = null;
				
				// Find a despawned object
				foreach ( GameObject go in poolList.despawned )
				{
					// Takes whichever despawned object the HashSet enumerates first; the order is
					// not defined.
					dGO = go;
					break;
				}

				// No despawned object found, lets create a new object
				if ( dGO == null )
				{
					// Fresh instances get the tag that Despawn relies on.
					dGO = GameObject.Instantiate( poolList.prefab );
					dGO.AddComponent<SimplePoolData>().poolName = poolName;
				}
				else
				{
					poolList.despawned.Remove(dGO);
				}

				poolList.spawned.Add(dGO);
				if ( parent != null )
				{
					dGO.transform.parent = parent.transform;
				}

				// Activate it
				dGO.SetActive( true );
				dGO.BroadcastMessage("SimplePoolSpawn",SendMessageOptions.DontRequireReceiver);
				
				return dGO;
			}

			// Unknown pool names return null, so Setup must run first.
			return null;
		}

		public static GameObject Add( string pool, GameObject go )
		{
			if ( !poolToObjectList.ContainsKey(pool) )
			{
				poolToObjectList[pool] = new HashSet<GameObject>();
			}

			var objectList = poolToObjectList[pool];
			// An object that is already parked is rejected with null.
			if ( objectList.Contains(go) )
			{
				return null;
			}

			// Dictionary.Add throws for an object already registered by an earlier Add.
			objectToPoolList.Add(go,pool);
			// Unlike Spawn, this uses SendMessage, so only components on the object itself receive
			// it, and it goes out before activation.
			go.SendMessage("SimplePoolSpawn",SendMessageOptions.DontRequireReceiver);
			go.SetActive(true);
			return go;
		}

		public static bool Destroy( GameObject go )
		{
			if ( !objectToPoolList.ContainsKey(go) )
			{
				return false;
			}

			var pool = objectToPoolList[go];
			if ( !poolToObjectList.ContainsKey(pool) )
			{
				return false;
			}

			var objectList = poolToObjectList[pool];

			// Clean up
			go.transform.position = Vector2.one * 100f;
			go.transform.parent = null;
			go.SendMessage("SimplePoolDestroy",SendMessageOptions.DontRequireReceiver);
			go.SetActive(false);

			// Parking the same object twice adds no second entry, since the set ignores
			// duplicates.
			objectList.Add(go);
			return true;
		}

		public static GameObject Fetch( string pool, GameObject parent=null )
		{
			if ( !poolToObjectList.ContainsKey(pool) )
			{
				return null;
			}
			
			var objectList = poolToObjectList[pool];
			if ( objectList.Count == 0 )
			{
				return null;
			}

			// Get our GameObject
			GameObject go = null;
			foreach( var g in objectList )
			{
				go = g;
				break;
			}

			// Object was destroyed but still in the pool. Skip it and try again
			if ( go == null )
			{
				// A destroyed Unity object compares equal to null. Removing it and retrying drops
				// each such entry until a live one turns up or the set is empty.
				objectList.Remove(go);
				return Fetch( pool, parent );
			}

			// Attach to parent or not
			if ( parent != null )
			{
				go.transform.parent = parent.transform;
			}

			// Active it
			go.SendMessage("SimplePoolSpawn",SendMessageOptions.DontRequireReceiver);
			go.SetActive(true);
			
			// Removed from the parked set so the next Fetch returns a different object.
			objectList.Remove(go);			
			return go;
		}
	}
}
