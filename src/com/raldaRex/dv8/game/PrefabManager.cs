/*
 * Loads Unity prefabs, textures and text from Resources using path prefixes from the shared
 * PathConfig in paths, which must be set before any path-based method runs. Each loaded asset is
 * cached by its full path so later requests skip the load. Most Load methods build a path, fetch
 * the prefab through GetCachedResource and return a new instance; a missing asset falls back to a
 * red-boxed placeholder or a default prefab, or returns null. Textures are released in two steps:
 * UncacheTexture moves an entry into unloadQueue, ClearUnloadQueue later unloads everything
 * queued, and a reload through GetCachedTexture takes its path back out of the queue. Named and
 * avatar caches keep one shared live instance per key, and pooled objects are spawned and
 * despawned through PoolManager pools looked up by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game
{
    /// <summary>
    /// Stores all the game prefabs
    /// </summary>
    public static class PrefabManager
    {
        //-------------
        //Fields
        //-------------

        public static PathConfig paths;
        /// <summary>
        /// Loaded textures keyed by the exact path passed to GetCachedTexture; a path whose load
        /// failed stays here with a null value.
        /// </summary>
        private static IDictionary<String, Texture> textures = new Dictionary<String, Texture>();
        /// <summary>
        /// Holds prefab assets, not instances, keyed by Resources path, including null entries for
        /// paths that failed to load.
        /// </summary>
        private static IDictionary<String, GameObject> cache = new Dictionary<String, GameObject>();

        /// <summary>
        /// One live instance per name, created on the first GetNamedCache call for that name.
        /// </summary>
        private static Dictionary<string, GameObject> namedCache;

        /// <summary>
        /// Use this before UNloading textures
        /// </summary>
        public static Dictionary<String, Texture> unloadQueue = new Dictionary<String, Texture>();

        /// <summary>
        /// Parked body and head instances created by LoadAvatarBody and LoadAvatarHead; body keys
        /// are bare names and head keys carry a "Heads/" prefix.
        /// </summary>
        private static Dictionary<string, GameObject> avatarCache;

        //-------------
        //Public Methods
        //-------------

        /// <summary>
        /// Cache a resource.
        /// </summary>
        public static GameObject GetCachedResource( string pathName )
        {
            // ContainsKey rather than a null check decides here, so a path that failed to load
            // once is stored as null and every later call returns null without calling
            // Resources.Load again.
            if ( !cache.ContainsKey( pathName ) ) {
                cache[ pathName ] = Resources.Load( pathName, typeof(GameObject) ) as GameObject;
            }
            return cache[ pathName ];
        }

        /// <summary>
        /// Add some GameObject to the cached prefabs that can be accessed
        /// from GetCachedResource efficiently.
        /// </summary>
        public static void AddCachedPrefab( string pathName, GameObject prefab )
        {
            // Existing entries, including null ones left by a failed load, are kept; only a path
            // not yet seen takes the given prefab.
            if ( !cache.ContainsKey( pathName ) ) {
                cache[ pathName ] = prefab;
            }
        }

        /// <summary>
        /// Cache a texture.
        /// </summary>
        public static Texture GetCachedTexture( string pathName )
        {
            // Null or empty paths return null before the dictionary is touched, since a Dictionary
            // rejects a null key.
            if ( String.IsNullOrEmpty( pathName ) ) {
                return null;
            }
            if ( !textures.ContainsKey( pathName ) ) {
                textures[ pathName ] = Resources.Load( pathName, typeof(Texture) ) as Texture;
                // A texture loaded again after UncacheTexture queued it is taken out of
                // unloadQueue here, so ClearUnloadQueue will not unload an asset that is back in
                // use.
                unloadQueue.Remove( pathName );
            }
            return textures[ pathName ];
        }

        /// <summary>
        /// Remove a resource from the cached prefabs.
        /// </summary>
        public static void UncacheResource( string pathName )
        {
            // Only the cached asset reference is dropped; instances already created from it are
            // untouched, and the next GetCachedResource for this path loads it from Resources
            // again.
            if ( cache.ContainsKey( pathName ) ) {
                cache.Remove( pathName );
            }
        }

        public static void UncacheTexture( string textureName )
        {
            // The key is rebuilt as paths.gameLogic + "Textures/" + name, so it only matches
            // textures cached under that full path, such as the last lookup in GetTexture; for
            // "Rock" the key is paths.gameLogic + "Textures/Rock".
            string pathName = paths.gameLogic + "Textures/" + textureName;
            if ( textures.ContainsKey( pathName ) ) {
                // The texture goes to unloadQueue instead of being unloaded now, and is released
                // only when ClearUnloadQueue runs.
                unloadQueue.Add( pathName, textures[ pathName ] );
                textures.Remove( pathName );
            }
        }

        /// <summary>
        /// Load a text file from Resources
        /// </summary>
        public static String LoadTextFile( string fileName )
        {
            // A missing file comes back as String.Empty rather than null.
            String path = paths.text + fileName;
            var file = (TextAsset)Resources.Load( path, typeof(TextAsset) );
            if ( file != null ) {
                return file.text;
            }
            return String.Empty;
        }

        public static Dictionary<string, object> GetJSON( string fileName )
        {
            string json = LoadTextFile( fileName );
            if ( !string.IsNullOrEmpty( json ) ) {
                // Returns null for a missing or empty file, and also when the JSON's top level is
                // not an object, because of the as cast.
                return Json.Deserialize( json ) as Dictionary<string, object>;
            }
            return null;
        }


        /// <summary>
        /// Clear all textures from the unload queue
        /// </summary>
        public static void ClearUnloadQueue()
        {
            if ( unloadQueue.Count == 0 ) {
                return;
            }
            // Each queued asset is released with Resources.UnloadAsset, then the queue is emptied
            // so the same texture is not unloaded twice.
            foreach ( Texture texture in unloadQueue.Values ) {
                Resources.UnloadAsset( texture );
            }
            unloadQueue.Clear();
        }

        /// <summary>
        /// Load fortification
        /// </summary>
        public static GameObject LoadFortification( string dbName, bool bFullPath = false )
        {
            // With bFullPath false, dbName is both folder and prefab name, so "Tower" loads
            // paths.fortification + "Tower/Tower"; with true, dbName is appended as given.
            if ( !bFullPath ) {
                GameObject prefab = GetCachedResource( paths.fortification + dbName + "/" + dbName );
                if ( prefab == null )
                    prefab = GetPlaceholderCube( "Constructs/Placeholders/TeleporterCube" );
                return UnityEngine.Object.Instantiate( prefab ) as GameObject;
            }
            else {
                GameObject prefab = GetCachedResource( paths.fortification + dbName );
                if ( prefab == null )
                    prefab = GetPlaceholderCube( "Constructs/Placeholders/TeleporterCube" );
                return UnityEngine.Object.Instantiate( prefab ) as GameObject;
            }
        }

        /// <summary>
        /// Load contributor
        /// </summary>
        public static GameObject LoadContributor( string dbName )
        {
            // GetPlaceholderCube already returns a new instance, so this fallback returns it
            // without another Instantiate.
            GameObject prefab = GetCachedResource( paths.contributor + dbName + "/" + dbName );
            if ( prefab == null )
                return GetPlaceholderCube( paths.contributor + "LightTurret/LightTurret" );
            
            return UnityEngine.Object.Instantiate( prefab ) as GameObject;
        }

        public static GameObject GetNamedCache( string name, GameObject clone )
        {
            if ( clone == null )
                return null;

            if ( namedCache == null )
                namedCache = new Dictionary<string, GameObject>();

            // Unity's overloaded == makes a destroyed instance equal null, so a destroyed entry is
            // recreated from clone; otherwise the stored instance is returned and clone is
            // ignored, even when a different clone is passed under the same name.
            if ( !namedCache.ContainsKey( name ) || namedCache[name] == null ) {
                namedCache[ name ] = GameUtil.InstantiateKeepName( clone );
            }

            return namedCache[ name ];
        }

        public static GameObject LoadAvatarBody( string bodyName )
        {
            if ( avatarCache == null )
                avatarCache = new Dictionary<string, GameObject>();

            // The same cache holds bodies and heads; head entries are keyed with a "Heads/" prefix
            // so a body and a head with the same name keep separate entries.
            if ( avatarCache.ContainsKey( bodyName ) && avatarCache[bodyName] != null ) {
                return avatarCache[ bodyName ];
            
        }
            // Each body is instantiated once, moved to (200, 200, 200) and deactivated, and every
            // later call with the same name gets that same inactive instance.
            GameObject go = GameUtil.InstantiateKeepName( GetCachedResource( paths.avatar + "Bodies/" + bodyName ) );
            go.transform.position = new Vector3( 200, 200, 200 );
            go.SetActive( false );

            avatarCache[ bodyName ] = go;

            return avatarCache[ bodyName ];
        }

        public static GameObject LoadAvatarHead( string headName )
        {
            if ( avatarCache == null )
                avatarCache = new Dictionary<string, GameObject>();

            string headKey = "Heads/" + headName;
            if ( avatarCache.ContainsKey( headKey ) && avatarCache[headKey] != null ) {
                return avatarCache[ headKey ];
            
        }
            // As with bodies, each head is instantiated once, parked and deactivated, then shared.
            GameObject go = GameUtil.InstantiateKeepName( GetCachedResource( paths.avatar + "Heads/" + headName ) );
            go.transform.position = new Vector3( 200, 200, 200 );
            go.SetActive( false );

            avatarCache[ headKey ] = go;

            return avatarCache[ headKey ];
        }

        /// <summary>
        /// Get a cube that has a red box around it
        /// </summary>
        public static GameObject GetPlaceholderCube( string fileName )
        {
            // Returns null when the placeholder prefab itself is missing.
            GameObject res = GetCachedResource( fileName );

            if ( res == null )
                return null;

            GameObject clone = UnityEngine.Object.Instantiate( res ) as GameObject;
            // The red box marker is a separate game-logic instance; its child BoxCollider is
            // destroyed, and the marker is parented to the clone at the clone's position so it
            // follows the clone.
            GameObject marker = LoadGameLogic( "Markers/Redbox" );
            UnityEngine.Object.Destroy( marker.GetComponentInChildren<BoxCollider>() );

            marker.transform.parent = clone.transform;
            marker.transform.position = clone.transform.position;

            return clone;
        }

        /// <summary>
        /// Load a placeholder
        /// </summary>
        public static GameObject LoadPlaceholder( string prefabName )
        {
            // Placeholder paths are fixed under Constructs/Placeholders and do not use paths.
            return UnityEngine.Object.Instantiate( GetCachedResource( "Constructs/Placeholders/" + prefabName ) ) as GameObject;
        }

        public static GameObject LoadGameLogic( string prefabName )
        {
            GameObject res = GetCachedResource( paths.gameLogic + prefabName );

            if ( res == null )
                return null;

            return UnityEngine.Object.Instantiate( res ) as GameObject;
        }

        public static GameObject LoadEffect( string prefabName )
        {
            GameObject res = GetCachedResource( paths.effects + prefabName );

            if ( res == null )
                return null;

            return UnityEngine.Object.Instantiate( res ) as GameObject;
        }

        public static GameObject PoolGameLogic( string prefabName )
        {
            // Spawns from the pool named "GameLogic", which must already be registered in
            // PoolManager.Pools.
            return Create( "GameLogic", GetCachedResource( paths.gameLogic + prefabName ) );
        }

        /// <summary>
        /// Pool the game logic
        /// </summary>
        public static GameObject PoolGameLogic( GameObject go )
        {
            return Create( "GameLogic", go );
        }

        public static GameObject GetGameLogic( string prefabName )
        {
            return GetCachedResource( paths.gameLogic + prefabName );
        }

        public static Texture GetTexture( string prefabName )
        {
            // Lookup order is the name as a full path, then paths.gameLogic + "NewTextures/" +
            // name, then paths.gameLogic + "Textures/" + name; each miss is cached as null, so
            // repeat calls for "Sky" go straight to the cached results without reloading.
            Texture texture = GetCachedTexture( prefabName );
            if ( texture != null )
                return texture;

            texture = GetCachedTexture( paths.gameLogic + "NewTextures/" + prefabName );
            if ( texture != null )
                return texture;

            return GetCachedTexture( paths.gameLogic + "Textures/" + prefabName );
        }

        public static GameObject LoadSurround( string name )
        {
            GameObject surround = GetCachedResource( paths.scenery + "Surrounds/" + name );
            if ( surround != null )
                return UnityEngine.Object.Instantiate( surround ) as GameObject;
            return null;
        }

        public static GameObject LoadSurround( int x, int y )
        {
            // The key joins the two sizes, so x = 3, y = 4 loads paths.scenery + "Surrounds/3x4".
            GameObject surround = GetCachedResource( paths.scenery + "Surrounds/" + x + "x" + y );
            if ( surround != null )
                return UnityEngine.Object.Instantiate( surround ) as GameObject;
            return null;
        }

        public static GameObject LoadScenery( string dbName )
        {
            //Load from the biome path instead
            PlayerMapDataVO map = MapManager.ThisMap;
            // Grassland is the biome when no map is loaded or the map has none, and it is also the
            // fallback folder; for biome "Desert" and dbName "Rock" the lookups are paths.scenery
            // + "Desert/Rock/Rock", then paths.scenery + "Grassland/Rock/Rock".
            string biome = "Grassland";
            if ( map != null && !String.IsNullOrEmpty( map.biome ) )
                biome = map.biome;

            GameObject res = GetCachedResource( paths.scenery + biome + "/" + dbName + "/" + dbName );
            if ( res == null )
                res = GetCachedResource( paths.scenery + "Grassland/" + dbName + "/" + dbName );

            if ( res != null )
                return UnityEngine.Object.Instantiate( res ) as GameObject;
            return null;
        }

        /// <summary>
        /// Load a wall piece of a wall set family
        /// </summary>
        public static GameObject LoadWallPiece( string family, string type )
        {
            // Family and type form a path under paths.wallsets; the one-argument overload treats
            // type as a path already relative to paths.wallsets.
            GameObject res = GetCachedResource( paths.wallsets + family + "/" + type );

            if ( res == null )
                return null;

            return UnityEngine.Object.Instantiate( res ) as GameObject;
        }

        public static GameObject LoadWallPiece( string type )
        {
            GameObject res = GetCachedResource( paths.wallsets + type );

            if ( res == null )
                return null;

            return UnityEngine.Object.Instantiate( res ) as GameObject;
        }

        /// <summary>
        /// Load Explosive logic resource
        /// </summary>
        public static GameObject LoadExplosive( string dbName )
        {
            GameObject prefab = GetCachedResource( paths.explosive + dbName + "/" + dbName );
            // A missing explosive falls back to the placeholder cube.
            if ( prefab == null )
                return GetPlaceholderCube( "Constructs/Placeholders/TeleporterCube" );

            return UnityEngine.Object.Instantiate( prefab ) as GameObject;
        }

        /// <summary>
        /// Load factory logic resource
        /// </summary>
        public static GameObject LoadFactory( string dbName )
        {
            GameObject prefab = GetCachedResource( paths.factory + dbName + "/" + dbName );
            // Factories, traps and units fall back to a placeholder built from a default prefab of
            // their own kind, while explosives, teleporters and silos use the generic teleporter
            // cube.
            if ( prefab == null )
                return GetPlaceholderCube( paths.factory + "Generator/Generator" );

            return UnityEngine.Object.Instantiate( prefab ) as GameObject;
        }

        /// <summary>
        /// Load Teleporter logic resource
        /// </summary>
        public static GameObject LoadTeleporter( string dbName )
        {
            GameObject prefab = GetCachedResource( paths.teleporter + dbName + "/" + dbName );
            if ( prefab == null )
                return GetPlaceholderCube( "Constructs/Placeholders/TeleporterCube" );

            return UnityEngine.Object.Instantiate( prefab ) as GameObject;
        }

        /// <summary>
        /// Load Silo logic resource
        /// </summary>
        public static GameObject LoadSilo( string dbName )
        {
            GameObject prefab = GetCachedResource( paths.silo + dbName + "/" + dbName );
            if ( prefab == null )
                return GetPlaceholderCube( "Constructs/Placeholders/TeleporterCube" );

            return UnityEngine.Object.Instantiate( prefab ) as GameObject;
        }

        /// <summary>
        /// Load floor logic resource
        /// </summary>
        public static GameObject LoadFloor( string dbName )
        {
            // Unlike most loaders, floors use dbName directly under paths.floor, without a
            // repeated folder name.
            GameObject prefab = GetCachedResource( paths.floor + dbName );
            if ( prefab == null )
                prefab = GetPlaceholderCube( "Constructs/Placeholders/TeleporterCube" );
            return UnityEngine.Object.Instantiate( prefab ) as GameObject;
        }

        /// <summary>
        /// Load trap logic resource
        /// </summary>
        public static GameObject LoadTrap( string dbName )
        {
            GameObject prefab = GetCachedResource( paths.trap + dbName + "/" + dbName );
            if ( prefab == null )
                return GetPlaceholderCube( paths.trap + "Landmine/Landmine" );

            return UnityEngine.Object.Instantiate( prefab ) as GameObject;
        }

        /// <summary>
        /// Load unit
        /// </summary>
        public static GameObject LoadUnit( string dbName )
        {
            GameObject prefab = GetCachedResource( paths.unit + dbName + "/" + dbName );
            if ( prefab == null )
                return GetPlaceholderCube( paths.unit + "Brute/Brute" );

            return UnityEngine.Object.Instantiate( prefab ) as GameObject;
        }

        public static GameObject LoadAvatar( string prefabName )
        {
            GameObject res = GetCachedResource( paths.avatar + "Avatars/" + prefabName );
            // A missing avatar falls back to the default "Avatars/Avatar" prefab, created through
            // GameUtil.InstantiateKeepName as the avatar caches are.
            if ( res == null )
                res = GetCachedResource( paths.avatar + "Avatars/Avatar" );

            return GameUtil.InstantiateKeepName( res );
        }

        public static bool IsSpawned( string poolName, GameObject gameObject )
        {
            return PoolManager.Pools[ poolName ].IsSpawned( gameObject.transform );
        }
        
        /// <summary>
        /// Destroy an object based off of pool state
        /// </summary>
        public static void Destroy( string poolName, GameObject gameObject )
        {
            // Objects the named pool does not report as spawned are left alone, so this does
            // nothing for objects created outside that pool.
            if ( IsSpawned( poolName, gameObject ) )
                PoolManager.Pools[ poolName ].Despawn( gameObject.transform );
        }
        
        public static GameObject Create( string poolName, GameObject prefab )
        {
            // Looks the pool up by name, so it must already be registered, for example through
            // NewPool; returns the GameObject of the spawned transform.
            return PoolManager.Pools[ poolName ].Spawn( prefab.transform ).gameObject;
        }

        public static SpawnPool NewPool( string poolName )
        {
            return PoolManager.Pools.Create( poolName );
        }
    }
}
