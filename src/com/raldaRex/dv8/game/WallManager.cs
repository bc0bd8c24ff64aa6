/*
 * Chooses and orients the mesh piece for a wall tile from which of its four grid neighbours hold a
 * joinable wall. UpdateTiles sets currentWall to the tile being drawn, and GetWallAtPos reads it
 * so that neighbour checks count only pieces the current wall can join. The neighbour count
 * selects a piece from tileArray, or the wall's special id, and the sides that are present pick a
 * rotation in 90-degree steps about Y.
 */
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game
{
	public static class WallManager
	{
		private static string[] tileArray;
		private static WallObject currentWall;

		static WallManager()
		{
			// As used by UpdateTiles: 0 for two opposite neighbours, 1 for four, 2 for two
			// adjacent ones, 3 for three, 5 for one and 6 for none.
			tileArray = new string[7];
			tileArray[0] = "wall_a";
			tileArray[1] = "wall_b";
			tileArray[2] = "wall_c";
			tileArray[3] = "wall_d";
			tileArray[4] = "wall_e";
			tileArray[5] = "wall_f";
			tileArray[6] = "wall_g";
		}

		public static GridObject GetWallAtPos(int x, int y, bool bWallsOnly = false)
		{
			// Only the first DecorationObject in the cell is considered; other objects there are
			// skipped.
			GridObject go = null;
			List <GridObject> list = MapManager.GetObjectsAtPos(x, y);
			if (list != null)
			{
				foreach (GridObject go2 in list)
				{
					if (go2 is DecorationObject)
					{
						go = go2;
						break;
					}
				}
			}

			if (go == null)
				return null;

			DecorationObject d = go as DecorationObject;
			WallObject w = go as WallObject;

			// Look for a wall
			if (bWallsOnly && w == null)
				return null;

			bool bWallSceneryOrWall = d != null && d.InteractsWithWalls();

			// Found one, but it's the wrong type - this may change in future
			if (currentWall != null)
			{
				if (w != null)
				{
					if (!currentWall.CanJoinTo(w))
						return null;
				}
				else if (bWallSceneryOrWall && currentWall.IsFussy())
				{
					return null;
				}
			}

			if (w != null || bWallSceneryOrWall)
			{
				return go;
			}

			// Nothing found
			return null;
		}

		public static void UpdateTiles(int x, int y, bool bUpdateNeighbours = false)
		{
			// Cleared so that the central lookup is not filtered by a previous wall's join rules.
			currentWall = null;
			WallObject centralWall = GetWallAtPos(x, y, true) as WallObject;

			// Each neighbour is redrawn without recursing further. Those calls overwrite
			// currentWall, so the central wall is held in a local and restored afterwards.
			if (bUpdateNeighbours)
			{
				UpdateTiles(x+1, y);
				UpdateTiles(x-1, y);
				UpdateTiles(x, y+1);
				UpdateTiles(x, y-1);
			}

			currentWall = centralWall;

			// No walls here? Kick off
			if (currentWall == null)
				return;

			// The count picks the kind of piece; the direction flags below then pick its rotation.
			int neighbours = CountNeighbours(x, y);
			string wallset = currentWall.GetWallset();
		
			GameObject section = null;

			// A non-empty special id replaces every tile name below, so only the rotation still
			// depends on the neighbours.
			string id = currentWall.GetSpecial();
			string forceId = string.Empty;
			if (!string.IsNullOrEmpty(id))
			{
				forceId = id;
			}

			if (neighbours == 0)
			{
				// Detached island piece
				section = PrefabManager.LoadWallPiece(wallset, GetTileId(6, forceId));
				currentWall.SetSection(section, true);
				currentWall = null;
				return;
			}

			bool bNorth = GetNorthNeighbour(x, y);
			bool bSouth = GetSouthNeighbour(x, y);
			bool bWest = GetWestNeighbour(x, y);
			bool bEast = GetEastNeighbour(x, y);

			// Surrounded
			if (neighbours == 4)
			{
				currentWall.SetSection(PrefabManager.LoadWallPiece(wallset, GetTileId(1, forceId)), false);
				currentWall = null;
				return;
			}

			// End section
			if (neighbours == 3)
			{
				// The piece turns toward the missing side: 90 for west, 180 for north, 270 for
				// east and none for south.
				section = PrefabManager.LoadWallPiece(wallset, GetTileId(3, forceId));
				if (!bWest)
				{
					section.transform.Rotate(0, 90, 0);
				}
				else if (!bNorth)
				{
					section.transform.Rotate(0, 180, 0);
				}
				else if (!bEast)
				{
					section.transform.Rotate(0, 270, 0);
				}

				currentWall.SetSection(section, false);
				currentWall = null;
				return;
			}

			if (neighbours == 2)
			{
				// N+E gives a corner at 90, N+W a corner unrotated, N+S a straight piece
				// unrotated, S+E a corner at 180, S+W a corner at 270, and E+W a straight piece at
				// 90.
				if (bNorth)
				{
					if (bEast)
					{
						section = PrefabManager.LoadWallPiece(wallset, GetTileId(2, forceId));
						section.transform.Rotate(0, 90, 0);
					}
					else if (bWest)
					{
						section = PrefabManager.LoadWallPiece(wallset, GetTileId(2, forceId));
					}
					else
					{
						section = PrefabManager.LoadWallPiece(wallset, GetTileId(0, forceId));
					}
				}
				else if (bSouth)
				{
					if (bEast)
					{
						section = PrefabManager.LoadWallPiece(wallset, GetTileId(2, forceId));
						section.transform.Rotate(0, 180, 0);
					}
					else
					{
						section = PrefabManager.LoadWallPiece(wallset, GetTileId(2, forceId));
						section.transform.Rotate(0, 270, 0);
					}
				}
				else
				{
					section = PrefabManager.LoadWallPiece(wallset, GetTileId(0, forceId));
					section.transform.Rotate(0, 90, 0);
				}
			}
			else
			{
				// post
				section = PrefabManager.LoadWallPiece(wallset, GetTileId(5, forceId));

				// With one neighbour, the piece rotates 90 for west, 180 for north, 270 for east
				// and not at all for south.
				if (bWest)
					section.transform.Rotate(0, 90, 0);
				else if (bNorth)
					section.transform.Rotate(0, 180, 0);
				else if (bEast)
					section.transform.Rotate(0, 270, 0);
			}

			// If no piece was loaded, the wall is removed from the scene instead.
			if (section == null)
				MapManager.RemoveFromScene (currentWall, true);
			else
				currentWall.SetSection(section, false);

			// Cleared so that later lookups outside tiling are not filtered by this wall.
			currentWall = null;
		}

		public static string GetTileId(int arrayIndex, string forceId)
		{
			if (!string.IsNullOrEmpty(forceId))
			{
				return forceId;
			}

			return tileArray[arrayIndex];
		}

		public static int CountNeighbours(int xPos, int yPos)
		{
			int ret = 0;

			// A found Unity object converts to true, and a null result does not count.
			if (GetWallAtPos(xPos, yPos +1))
				ret++;

			if (GetWallAtPos(xPos, yPos -1))
				ret++;

			if (GetWallAtPos(xPos + 1, yPos))
				ret++;

			if (GetWallAtPos(xPos - 1, yPos) )
				ret++;

			return ret;
		}

		public static bool GetNorthNeighbour(int xPos, int yPos)
		{
			// At the map edge this returns false without looking up the cell beyond it.
			if (yPos < GameSettings.Read.mapSizeY)
			{
				if (GetWallAtPos(xPos, yPos + 1))
					return true;
			}

			return false;
		}

		public static bool GetEastNeighbour(int xPos, int yPos)
		{
			if (xPos < GameSettings.Read.mapSizeX)
			{
				if (GetWallAtPos(xPos + 1, yPos))
					return true;
			}
			return false;
		}

		public static bool GetSouthNeighbour(int xPos, int yPos)
		{
			if (yPos > 0)
			{
				if (GetWallAtPos(xPos, yPos - 1))
					return true;
			}

			return false;
		}

		public static bool GetWestNeighbour(int xPos, int yPos)
		{
			if (xPos > 0)
			{
				if (GetWallAtPos(xPos - 1, yPos))
					return true;
			}
			return false;
		}


		/// <summary>
		/// Redraws only the placed tile; its neighbours are not updated here.
		/// </summary>
		public static void CreateWall(int x, int y)
		{
			UpdateTiles(x, y);
		}
	}
}
