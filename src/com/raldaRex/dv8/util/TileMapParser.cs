/*
 * Builds a player map from map JSON. The constructor parses the text, and Start reads every
 * tileset into tileObjects by global tile id, then sets the map size and walks each layer. Tile
 * layers place objects per cell through AddToMap, while object layers convert pixel positions to
 * cells and route each entry to AddToMap, AddDeployZone or AddLogic, all writing into mapData.
 * Tilesets must load before layers, because cell lookups depend on tileObjects and numCols.
 * NewObject is a separate static path that creates and registers one live object at runtime.
 */
using UnityEngine;
using System.Collections.Generic;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using MiniJSON;

namespace com.raldaRex.dv8.util
{
    public class TileMapParser
    {
        /// <summary>
        /// Keyed by tileset firstgid plus local index; a later definition with the same global id
        /// replaces the earlier one.
        /// </summary>
        public Dictionary<int, TileMapObject> tileObjects;

        /// <summary>
        /// Null when the text is not a JSON object, in which case Start does nothing.
        /// </summary>
        public Dictionary<string, object> root;

        public PlayerMapDataVO mapData;

        public TileMapParser(PlayerMapDataVO vo, string json) 
        {    
            root = Json.Deserialize(json) as Dictionary<string, object>;

            this.mapData = vo;

            tileObjects = new Dictionary<int, TileMapObject>();
        }

        /// <summary>
        /// Returns null when the type and id have no core data or a unit already stands on the
        /// spot; the record stores x as row and y as column.
        /// </summary>
        public static GridObject NewObject(string type, string coreId, Dictionary<string, object> data, int x, int y)
        {
            GridObjectVO coreData = GameManager.GetCoreDataByType(type, coreId);
            if(coreData == null)
                return null;

            GridObject newObj = coreData.CreatePrefab();

            newObj.SetCoreData(coreData);

            PlayerGridObjectVO pvo = PlayerGridObjectVO.FromNewObject(NewObjectVO.Blank(coreData), coreData);
            pvo.id = MapManager.ThisMap.GetNewId();
            pvo.colPosition = y;
            pvo.rowPosition = x;
            pvo.OnLoadTile(data);

            newObj.SetPlayerData(pvo);

            // The position is read back from the object, so the prefab already exists before the
            // occupancy check and must be taken out of the scene on rejection.
            Vector2 pos = newObj.GetPos();

            UnitObject unitAtPos = MapManager.GetObjectAtPos<UnitObject>((int) pos.x, (int) pos.y);
            if(unitAtPos != null)
            {
                newObj.RemoveFromScene();
                return null;
            }

            MapManager.AddGridObjectManual(newObj);
            MapManager.ThisMap.AddToMapData(newObj.PlayerData);

            // A unit owned by anyone but the local player also registers its owner as an invader.
            if(newObj is UnitObject)
            {
                UnitObject obj = newObj as UnitObject;
                obj.RestartActionPointRecharge();
                obj.SetHasDeployed();

                if(!obj.IsLocalPlayers(false))
                    MapManager.ThisMap.AddInvader(obj.GetPlayerId());
            }

            if(newObj.IsTerrainTile())
                MapManager.RefreshGroundTiles();

            return newObj;
        }

        /// <summary>
        /// Entries without a type or with an empty core_id are skipped. Rotation is one number,
        /// kept in rotation, or a comma list such as "0,90", kept raw for AddToMap to choose from.
        /// Example: firstGid 1 and local id 3 give gid 4.
        /// </summary>
        void LoadTileObject(int firstGid, int thisGid, Dictionary<string, object> data)
        {
            if(!data.ContainsKey("type"))
                return;

            string type = (string) data["type"]; 

            if(!data.ContainsKey("core_id"))
                return;

            string id = (string) data["core_id"];
            if(string.IsNullOrEmpty(id))
                return;

            int rot = 0;
            string rots = string.Empty;
            if(data.ContainsKey("rotation"))
            {
                string r = data["rotation"].ToString();
                if(r.Contains(","))
                {
                    rots = r;
                }
                else
                {
                    rot = System.Convert.ToInt32(r);
                }
            }

            TileMapObject to = new TileMapObject();
            to.coreId = id;
            to.rotation = rot;
            to.rotations = rots;
            to.type = type;
            to.data = data;
            to.gid = firstGid + thisGid;
            tileObjects[to.gid] = to;
        }

        /// <summary>
        /// When properties arrive as a list instead of an object, the list index becomes the local
        /// id, so the third entry becomes key "2".
        /// </summary>
        void LoadTileSet(Dictionary<string, object> tileSet)
        {
            if(!tileSet.ContainsKey("tileproperties"))
                return;

            int firstGid = System.Convert.ToInt32(tileSet["firstgid"]);

            Dictionary<string, object> props = tileSet["tileproperties"] as Dictionary<string, object>;
            if(props == null)
            {
                Debug.LogError("LoadTileSet: PROPERTIES WAS NULL - must be a List not a Dictionary!");

                List<object> propList = tileSet["tileproperties"] as List<object>;

                props = new Dictionary<string, object>();

                for(int i = 0; i < propList.Count; i++)
                    props.Add(i.ToString(), propList[i]);
            }

            foreach(KeyValuePair<string, object> obj in props )
                LoadTileObject(firstGid, System.Convert.ToInt32(obj.Key), obj.Value as Dictionary<string, object>);
        }

        /// <summary>
        /// Stores the rectangle in spawnOverlays, created on first use, then adds one spawnpad
        /// object per cell, so w 2 and h 3 give six objects; nothing is recorded when the core data
        /// is missing.
        /// </summary>
        void AddDeployZone(int x, int y, int w, int h)
        {
            GridObjectVO coreData = GameManager.GetCoreDataByType("spawnpad", "4");
            if(coreData == null)
                return;

            if(mapData.spawnOverlays == null)
                mapData.spawnOverlays = new List<RectVO>();

            RectVO rect = new RectVO();
            rect.x = x;
            rect.y = y;
            rect.w = w;
            rect.h = h;
            mapData.spawnOverlays.Add(rect);

            for(var i = 0; i < w; i++)
            {
                for(var j = 0; j < h; j++)
                {
                    var go = mapData.Add<PlayerGridObjectVO>(coreData, mapData.playerId, x + i, y + j);
                }
            }
        }

        /// <summary>
        /// Callers check gid first, since the lookup throws otherwise. A rotation list or
        /// comma-separated core id list is sampled at random for each placement, so cells of the
        /// same tile can differ.
        /// </summary>
        void AddToMap(int gid, int x, int y, Dictionary<string, object> data = null, string name = null)
        {
            TileMapObject objHook = tileObjects[gid];

            int rotation = objHook.rotation;
            string id = objHook.coreId;

            if(!string.IsNullOrEmpty(objHook.rotations))
            {
                string[] rotListStr = objHook.rotations.Split(',');
                int randRot = GameUtil.GetRandom(0, rotListStr.Length-1);
                rotation = System.Convert.ToInt32(rotListStr[randRot]);
            }

            if(id.Contains(","))
            {
                string[] idList = id.Split(',');
                string randId = idList[GameUtil.GetRandom(0, idList.Length-1)];
                id = randId.Trim();
            }

            GridObjectVO coreData = GameManager.GetCoreDataByType(objHook.type, id);

            if(coreData == null)
                return;

            PlayerGridObjectVO playerTileData = mapData.Add<PlayerGridObjectVO>(coreData, mapData.playerId, y, x, rotation);

            // Only object-layer placements carry properties and a name; tile-layer cells skip
            // OnLoadTile.
            if(data != null)
                playerTileData.OnLoadTile(data, name);
        }

        /// <summary>
        /// The class is found by reflection as "Scenario" plus the type in the game namespace;
        /// Type.GetType with a name that is not assembly-qualified searches only the calling
        /// assembly and mscorlib.
        /// </summary>
        void AddLogic(string name, string type, int x, int y, Dictionary<string, object> data)
        {
            // Types starting with "On" are events: "OnDeath" would resolve ScenarioOnDeath, and a
            // plain ScenarioEventLogic is used when no such class exists.
            if(type.StartsWith("On"))
            {
                ScenarioEventLogic logic = null;
                System.Type logicType = System.Type.GetType("com.raldaRex.dv8.game.Scenario" + type);
                if(logicType != null)
                {
                    logic = (ScenarioEventLogic)System.Activator.CreateInstance(logicType);
                }
                else
                {
                    logic = new ScenarioEventLogic();
                }
                // x and y are swapped, as in AddToMap's call to mapData.Add.
                logic.x = y;
                logic.y = x;
                logic.type = type;
                logic.uniqueId = name;
                logic.eventName = type;
                logic.LoadData(data, mapData);

                ScenarioManager.AddLogic(mapData.logicList, logic);
            }
            else
            {
                // Non-event types need a matching class; without one the object is only logged and
                // skipped.
                System.Type logicType = System.Type.GetType("com.raldaRex.dv8.game.Scenario" + type);
                if(logicType == null)
                {
                    Debug.Log(string.Format("TileMapParser :: AddLogic :: No class found for type: {0} ({1})", type, name)); 
                    return;
                }
                ScenarioLogic logic = (ScenarioLogic)System.Activator.CreateInstance(logicType);
                logic.x = y;
                logic.y = x;
                logic.type = type;
                logic.uniqueId = name;

                logic.LoadData(data, mapData);

                ScenarioManager.AddLogic(mapData.logicList, logic);
            }
        }

        /// <summary>
        /// Pixel positions become cells by dividing by 64 and rounding up, so 128 gives 2 and 130
        /// gives 3.
        /// </summary>
        void LoadObjects(List<object> objects)
        {
            for(int i = 0; i < objects.Count; i++)
            {
                Dictionary<string, object> obj = objects[i] as Dictionary<string, object>;

                int x = Mathf.CeilToInt(System.Convert.ToInt32(obj["x"]) / 64f);
                int y = Mathf.CeilToInt(System.Convert.ToInt32(obj["y"]) / 64f);
                string name = obj["name"].ToString();

                string type = obj["type"].ToString();

                // Deploy zones pass y before x and height before width.
                if(type == "DeployZone")
                {
                    int width = Mathf.CeilToInt(System.Convert.ToInt32(obj["width"]) / 64f);
                    int height = Mathf.CeilToInt(System.Convert.ToInt32(obj["height"]) / 64f);
                    AddDeployZone (y, x, height, width);
                }
                else
                {
                    // Both placed objects and logic use y minus one.
                    int gid = System.Convert.ToInt32(obj["gid"]);
                    Dictionary<string, object> properties = obj["properties"] as Dictionary<string, object>;
                    if(properties == null)
                    {
                        properties = new Dictionary<string, object>();
                    }
                    // A gid with no tile definition is treated as scenario logic named by the
                    // object's type.
                    if(tileObjects.ContainsKey(gid))
                    {
                        AddToMap (gid, x, y-1, properties, name);
                    }
                    else
                    {
                        AddLogic (name, type, x, y-1, properties);
                    }
                }
            }
        }

        /// <summary>
        /// Layers without objects must have a flat data array of gids in row-major order.
        /// </summary>
        void LoadLayer(Dictionary<string, object> data)
        {
            if(data.ContainsKey("objects"))
            {
                LoadObjects(data["objects"] as List<object>);
            }
            else
            {
                List<object> list = data["data"] as List<object>;

                for(int i = 0; i < list.Count; i++)
                {
                    int gid = System.Convert.ToInt32(list[i]);

                    // With numCols 10, index 23 gives x 3 and y 2; integer division already
                    // floors, so the ceiling changes nothing. Gid 0 or an unknown gid leaves the
                    // cell empty.
                    int x = i % mapData.numCols;
                    int y = Mathf.CeilToInt((i / mapData.numCols));

                    if(tileObjects.ContainsKey(gid))
                        AddToMap(gid, x, y);
                }
            }
        }

        public void Start()
        {
            if(root == null)
                return;

            // first we need to get all our TileSets
            List<object> tileSets = root["tilesets"] as List<object>;
            foreach(object t in tileSets)
                LoadTileSet(t as Dictionary<string, object>);

            // column row is swapped as the rows are actually the colums
            ColumnRow cr = new ColumnRow(System.Convert.ToInt32(root["width"]), System.Convert.ToInt32(root["height"]));

            // The size must be set before layers load, since tile layers derive cells from
            // numCols.
            mapData.attackBorder = 0;
            mapData.numCols = cr.column;
            mapData.numRows = cr.row;

            // now we can load our layer
            List<object> layers = root["layers"] as List<object>;
            foreach(object o in layers)
                LoadLayer(o as Dictionary<string, object>);

        }

    }
}
