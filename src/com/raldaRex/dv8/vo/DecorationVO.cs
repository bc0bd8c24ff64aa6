/*
 * Describes decorations and creates the matching scene object, choosing among teleporter, scenery,
 * floor, fortification and wall prefabs. A positive wallSetType marks a wall. Wall pieces load a
 * shared container prefab found by wallset name and are then marked as window or door.
 */
namespace com.raldaRex.dv8.vo
{
    using System;
    using Sfs2X.Entities.Data;
    using UnityEngine;
    using com.raldaRex.dv8.game;
    using com.raldaRex.dv8.util;

    public class DecorationVO : UpgradableGridObjectVO, IVOIn
    {
        public bool isUpgradable;
        public bool isDoor;
        public int wallSetType;
        public bool isFloor;
        public bool isStatic;
        public bool repeatBuy;
        public int spawnTile;
        public int xp;

        public DecorationVO()
        {
            _type = "decoration";
        }

        public bool IsWall()
        {
            return wallSetType > 0;
        }

        public bool IsUpgradable()
        {
            return isUpgradable;
        }

        /// <summary>
        /// A door takes priority over a window. isDoor or wallSetType 3 gives "Door", wallSetType 2
        /// gives "Win", and anything else gives "Wall".
        /// </summary>
        public string GetWallPiece()
        {
            if (isDoor || wallSetType == 3)
            {
                return "Door";
            }

            if (wallSetType == 2)
            {
                return "Win";
            }

            return "Wall";
        }

        /// <summary>
        /// Strips the prefix and suffixes from name; for example, "WS_Stone_Door" gives "Stone".
        /// Each Replace removes every occurrence, not only those at the ends.
        /// </summary>
        public string GetWallset()
        {
            return name.Replace("WS_", string.Empty).Replace("_Wall", string.Empty).Replace("_Door", string.Empty).Replace("_Win", string.Empty);
        }

        public override GridObject CreatePrefab()
        {
            GameObject c = MapManager.GetMapContainer();
            GridObject ss = null;
            GameObject ao = null;

            // The non-wall prefab is chosen in this order: a 1x1 footprint with a positive
            // spawnTile loads a teleporter, then static loads scenery, then floor loads a floor,
            // and anything else loads a fortification.
            if (!IsWall())
            {
                if (numCols == 1 && numRows == 1 && spawnTile > 0)
                {
                    ao = PrefabManager.LoadTeleporter(name);
                }
                else if (isStatic)
                {
                    ao = PrefabManager.LoadScenery(name);
                }
                else if (isFloor)
                {
                    ao = PrefabManager.LoadFloor(name);
                }
                else
                {
                    ao = PrefabManager.LoadFortification(name, false);
                }

                if (ao != null)
                {
                    ss = ao.GetComponent<DecorationObject>();
                }
            }
            else
            {
                string wallset = GetWallset();
                string wallPiece = GetWallPiece();

                // Load world object clips
                ao = PrefabManager.LoadWallPiece(wallset, "Container");

                if (ao == null)
                {
                    return null;
                }

                // Create world objects and set data
                ss = ao.GetComponent<WallObject>();
                (ss as WallObject).SetWallset(wallset);
                // Window and door pieces get their special marker after the wallset is set.
                if (wallPiece == "Win")
                {
                    (ss as WallObject).SetSpecial("wall_e");
                }
                else if (wallPiece == "Door")
                {
                    (ss as WallObject).SetSpecial("wall_h");
                }
            }

            // For non-walls, a failed load leaves ss null as well, so that case is logged here
            // along with a prefab that has no DecorationObject component.
            if (ss == null)
            {
                GameUtil.Error("Decoration (" + name + ") has no Decoration script attached to it!");
                return null;
            }

            if (ao == null)
            {
                return null;
            }

            if (c != null)
            {
                ao.transform.parent = c.transform;
            }

            ss.SetPrefab(ao);

            return ss;
        }

        public override string GetPortraitAtlas()
        {
            return EventManager.GetString(this, "GetPortraitAtlas", base.GetPortraitAtlas());
        }

        /// <summary>
        /// Only walls need a build slot.
        /// </summary>
        public override bool OnRequireBuildSlot()
        {
            return IsWall();
        }

        /// <summary>
        /// Walls, objects with a positive spawnTile, and objects whose libraryName is
        /// "construction" in any letter case count as construction.
        /// </summary>
        public bool IsConstruction()
        {
            if (IsWall()) return true;
            if (this.spawnTile > 0) return true;
            if (this.libraryName.ToLower() == "construction") return true;
            return false;
        }
    }
}
