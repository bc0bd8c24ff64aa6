/*
 * Shows one-time advisor messages keyed by id, with a PlayerPrefs flag so each id is shown at most
 * once. LeftAdvisor does the work, and the other methods build ids from object names or choose the
 * right side.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.raldaRex.dv8.game
{
	public static class GameAdvisor
	{
		/// <summary>
		/// Returns true only when a message was shown and marked as seen.
		/// </summary>
		public static bool LeftAdvisor(string id, string text=null, bool aboveMenus=false, bool rightSide=false)
		{
			// A walkthrough suppresses the message without marking it, so it can still appear
			// later.
			if (GameManager.IsInWalkthrough())
			{
				return false;
			}

			UIManager.AdvisorSide side = UIManager.AdvisorSide.Left;

			string playerPrefsId = "Advisor"+id;
			if (rightSide)
			{
				side = UIManager.AdvisorSide.Right;
			}

			int countId = PlayerPrefs.GetInt(playerPrefsId, 0);
			if (countId == 0)
			{
				// Without text, id "AllyBase" reads key "advisorAllyBase"; a missing or empty
				// string shows nothing and leaves the flag unset.
				if (string.IsNullOrEmpty(text))
				{
					string adviseId = "advisor"+id;

					if (!LangManager.HasString(adviseId))
					{
						return false;
					}

					text = L.S(adviseId);
					if (string.IsNullOrEmpty(text))
					{
						return false;
					}
				}

				UIManager.ShowAdvisor(side, text, null);
				PlayerPrefs.SetInt(playerPrefsId, 1);
				PlayerPrefs.Save();
				return true;
			}

			return false;
		}

		public static bool RightAdvisor(string id, string text=null, bool aboveMenus=false)
		{
			return LeftAdvisor(id, text, aboveMenus, true);
		}

		public static void ShowAllyBase()
		{
			bool shown = GameAdvisor.LeftAdvisor("AllyBase");
			// The highlight happens only on the first showing, at the first spawn pad found.
			if (!shown)
			{
				return;
			}

			List<GridObject> gridObjects = MapManager.GetGridObjects();

			SpawnPadObject spawnPadObject = null;
			foreach (GridObject gridObject in gridObjects)
			{
				spawnPadObject = gridObject as SpawnPadObject;
				if (spawnPadObject != null)
				{
					break;
				}
			}

			if (spawnPadObject != null)
			{
				GameManager.Highlight(spawnPadObject.GetPos());
			}
		}

		public static void ShowSelection(GridObject gridObject)
		{
			GameAdvisor.LeftAdvisor("Select"+gridObject.GetCoreName());
		}

		public static void ShowUnitInfo(UnitObject unit)
		{
			GameAdvisor.LeftAdvisor("Unit"+unit.GetCoreName());
		}
	}
}
