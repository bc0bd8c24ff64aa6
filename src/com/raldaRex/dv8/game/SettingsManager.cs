/*
 * Keeps the game's named settings in a flat lookup and also grouped by category, and registers a
 * fixed set of video, sound, game, notification and device entries. Each Add overload builds a
 * typed setting, stores it through Add(BaseSetting) and then calls its Load. Until a setting is
 * registered, GetFloat, GetString and GetBool fall back to 0, an empty string and false. Change
 * and load events both go to OnSettingChanged, which switches the render quality when the
 * high-spec flag changes. Save writes every setting and then flushes PlayerPrefs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game
{
	public static class SettingsManager
	{		
		public const string SENSITIVITY	= "Sensitivity";
		public const string CAMERA_CINEMATIC = "Cinematic";
		public const string SELECT_BY_TILE = "SelectByTile";

		public const string VIDEO_QUALITY = "Quality";

		public const string SOUND_EFFECTS = "Effects";
		public const string SOUND_MUSIC = "Music";

		public const string DEVICE_HIGH_SPEC = "highSpec";
		public const string DEVICE_HIGH_CPU = "highProcessor";
		public const string DEVICE_HIGH_MEMORY = "highMemory";
		public const string DEVICE_HIGH_GRAPHICS = "highGraphics";

		public const string NOTIFICATION_ALL = "allNotifcations";
		public const string NOTIFICATION_ATTACK = "attackNotifcations";
		public const string NOTIFICATION_TRAIN = "trainingNotifcations";
		public const string NOTIFICATION_BUILDING = "buildingNotifications";

		private const string CATEGORY_GAME = "Game";
		private const string CATEGORY_VIDEO = "Video";
		private const string CATEGORY_SOUND = "Sound";
		private const string CATEGORY_DEVICE = "Device";
		private const string CATEGORY_NOTIFICATION = "Notifcations";

		/// <summary>
		/// Keyed by setting name with one entry per name; a later Add with the same name replaces
		/// the earlier entry here.
		/// </summary>
		private static Dictionary<string, BaseSetting> settings;
		/// <summary>
		/// Keyed by category; a repeated Add appends again, so a list can still hold a setting that
		/// was replaced in the flat lookup.
		/// </summary>
		private static Dictionary<string, List<BaseSetting>> categories;
		private static ServerSettingsVO server;

		private static bool hasLoaded;

		static SettingsManager() 
		{
			EventManager.event_SettingChanged += OnSettingChanged;
			EventManager.event_SettingLoaded += OnSettingLoaded;

			categories = new Dictionary<string, List<BaseSetting>>();
			settings = new Dictionary<string, BaseSetting>();
		}

		public static ServerSettingsVO Server
		{
			get { return server; }
			set { server = value; }
		}

		/// <summary>
		/// Registration comes before Load, so anything Load triggers can already find the setting
		/// by name.
		/// </summary>
		public static void Add(string category, string name, float defaultValue, float minimum, float maximum, int steps = 10)
		{
			FloatSetting fs = new FloatSetting(minimum, maximum, defaultValue, steps);

			fs.SetCategory(category);
			fs.SetName(name);

			Add(fs);

			fs.Load();
		}

		public static void Add(string category, string name, string defaultValue, List<string> options)
		{
			SelectSetting ms = new SelectSetting(options, defaultValue);

			ms.SetCategory(category);
			ms.SetName(name);

			Add(ms);

			ms.Load();
		}

		public static void Add(string category, string name, bool defaultValue)
		{
			BoolSetting bs = new BoolSetting(defaultValue);

			bs.SetCategory(category);
			bs.SetName(name);

			Add(bs);

			bs.Load();
		}

		public static void Load()
		{
			List<string> qualities = new List<string>();
			qualities.Add("Low");
			qualities.Add("Med");
			qualities.Add("High");

			// Quality defaults to the first option, Low.
			Add(CATEGORY_VIDEO, VIDEO_QUALITY, qualities[0], qualities);
			Add(CATEGORY_SOUND, SOUND_EFFECTS, 1, 0, 1, 10);
			Add(CATEGORY_SOUND, SOUND_MUSIC, 0.6f, 0, 1, 10);
			Add(CATEGORY_GAME, SENSITIVITY, 1.0f, 0.1f, 1, 10);
			Add(CATEGORY_GAME, CAMERA_CINEMATIC, false);
			Add(CATEGORY_GAME, SELECT_BY_TILE, false);

			Add(CATEGORY_NOTIFICATION, NOTIFICATION_ALL, true);
			Add(CATEGORY_NOTIFICATION, NOTIFICATION_ATTACK, true);
			Add(CATEGORY_NOTIFICATION, NOTIFICATION_BUILDING, true);
			Add(CATEGORY_NOTIFICATION, NOTIFICATION_TRAIN, true);

			bool bFlagGfx = false;
			bool bFlagMem = false;
			bool bFlagCpu = false;
			bool bFlagFinal = false;

			// A reported memory size below 1 counts as high, the same as a size above the
			// configured threshold; graphics memory uses the same rule.
			if (SystemInfo.systemMemorySize > GameSettings.Read.highMemory || SystemInfo.systemMemorySize < 1)
				bFlagMem = true;

			Add(CATEGORY_DEVICE, DEVICE_HIGH_MEMORY, bFlagMem);

			if (SystemInfo.processorCount > GameSettings.Read.highProcessorCount)
				bFlagCpu = true;

			Add(CATEGORY_DEVICE, DEVICE_HIGH_CPU, bFlagCpu);

			if (SystemInfo.graphicsMemorySize > GameSettings.Read.highGraphicsMemory || SystemInfo.graphicsMemorySize < 1)
				bFlagGfx = true;

			Add(CATEGORY_DEVICE, DEVICE_HIGH_GRAPHICS, bFlagGfx);
			
			// High spec needs a CPU above the core threshold, or both the memory and graphics
			// flags. For example, high memory with low graphics memory and a CPU under the
			// threshold gives false.
			if (bFlagCpu || (bFlagMem&&bFlagGfx))
				bFlagFinal = true;

			Add(CATEGORY_DEVICE, DEVICE_HIGH_SPEC, bFlagFinal);

			hasLoaded = true;
		}

		public static bool HasLoaded()
		{
			return hasLoaded;
		}

		public static void Add(BaseSetting setting)
		{
			// The local category holds setting.name and keys the flat lookup; the local name holds
			// setting.category and keys the category lists.
			string category = setting.name;
			string name = setting.category;

			if (!categories.ContainsKey(name))
				categories[name] = new List<BaseSetting>();

			settings[category] = setting;
			categories[name].Add(settings[category]);
		}

		public static T GetSetting <T> (string name) where T : BaseSetting
		{
			if (!settings.ContainsKey(name))
				return null;

			// Returns null both for an unknown name and for a setting of another type, for example
			// GetSetting<BoolSetting> on Sensitivity.
			return settings[name] as T;
		}

		public static float GetFloat(string name)
		{
			FloatSetting fs = GetSetting<FloatSetting>(name);

			if (fs != null)
				return fs.GetFloat();
			else
				return 0;
		}

		public static string GetString(string name)
		{
			SelectSetting ms = GetSetting<SelectSetting>(name);

			if (ms != null)
				return ms.GetString();
			else
				return string.Empty;
		}

		public static bool GetBool(string name)
		{
			BoolSetting bs = GetSetting<BoolSetting>(name);

			if (bs != null)
				return bs.GetBool();
			else
				return false;
		}

		public static void SetBool(string name, bool data)
		{
			BoolSetting bs = GetSetting<BoolSetting>(name);

			if (bs != null)
				bs.SetValue(data);
		}

		public static BaseSetting[] GetAll()
		{
			BaseSetting[] data = new BaseSetting[settings.Count];
			settings.Values.CopyTo(data, 0);
			return data;
		}

		public static Dictionary<string, List<BaseSetting>> Categories
		{
			get { return categories; }
		}

		public static void OnSettingChanged(string setting)
		{
			// Only the high-spec flag has side effects here; other names are ignored.
			if (setting == DEVICE_HIGH_SPEC)
			{
				if (GetBool(DEVICE_HIGH_SPEC))
				{
					GameManager.SetQuality("Android Good");
					DBG.Log("Settings::OnSettingChanged", "High spec enabled, changing to good settings");
				}
				else
				{
					GameManager.SetQuality("Fastest");
					DBG.Log("Settings::OnSettingChanged", "High spec disabled, changing to fastest settings");
				}

				// After the quality switch, shadow visibility is refreshed on every grid object.
				foreach (GridObject go in MapManager.GetGridObjects())
				{
					go.UpdateShadowVisible();
				}
			}
		}

		public static void OnSettingLoaded(string setting)
		{
			// A loaded value takes the same path as a change, so the quality level follows a
			// loaded high-spec flag too.
			OnSettingChanged(setting);
		}

		public static void Save()
		{
			foreach (BaseSetting bs in settings.Values)
			{
				bs.Save();
			}

			// PlayerPrefs.Save writes the pending values to disk.
			PlayerPrefs.Save();
		}
	}
}
