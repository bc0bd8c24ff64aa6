/*
 * Gives each loaded map a screen title from its kind and passes it to LogScreen, with "Start" sent
 * on initialise; both handlers are attached to the EventManager events in the static constructor.
 */
using UnityEngine;

namespace com.raldaRex.dv8.game
{

	public static class GoogleAnalytics
	{
		static private string screenRes;
		static private string clientID;

		/// <summary>
		/// Runs on first use of the class, so the handlers attach only after something touches
		/// GoogleAnalytics, such as a call to Start.
		/// </summary>
		static GoogleAnalytics()
		{
			EventManager.event_MapLoaded += OnMapLoaded;
			EventManager.event_Initialise += OnInitialise;

			// get the screen resolution
			screenRes = Screen.width.ToString() + "x" + Screen.height.ToString();

			// get the unique device id
			clientID = SystemInfo.deviceUniqueIdentifier;
		}

		public static void LogScreen(string title)
		{
		}

		static private void OnMapLoaded(com.raldaRex.dv8.vo.PlayerMapDataVO vo)
		{
			string title;
			// The checks run in order and the first match wins, so a map that is both local and
			// shared is titled OwnMap; any map that matches none is titled EnemyMap.
			if (MapManager.IsLocalPlayersMap())
			{
				title = "OwnMap";
			}
			else if (MapManager.IsAllianceMap())
			{
				title = "AllyMap";
			}
			else if (MapManager.IsTrainingMap())
			{
				title = "TrainingMap";
			}
			else if (MapManager.IsSharedMap())
			{
				title = "SharedMap";
			}
			else if (SingleplayerCampaign.IsLoaded())
			{
				title = "CampaignMap";
			}
			else
			{
				title = "EnemyMap";
			}
			LogScreen(title);
		}

		static void OnInitialise()
		{
            LogScreen("Start");
		}

		public static void Start()
		{
		}
	}
}
