namespace com.raldaRex.dv8.game
{
	using System.Collections.Generic;
	using UnityEngine;
	using com.raldaRex.dv8.util;

	public class SelectSetting : BaseSetting 
	{
		//Public Variables
		public	string					currentValue;
		public	string					defaultValue;

		public	List<string>			options;
	
		/// <summary>
		/// The options list is kept by reference and not checked, so a stored string outside it is
		/// still accepted.
		/// </summary>
		public SelectSetting (List<string> list, string current)
		{
			this.defaultValue = current;
			this.currentValue = current;
			this.options = list;
		}

		public override void Save ()
		{
			// Save current settings to device storage
			PlayerPrefs.SetString(GetKey(), GetString ());
		}

		/// <summary>
		/// Reset restores the last saved value, falling back to the default only if nothing was
		/// ever saved.
		/// </summary>
		public override void Reset()
		{
			// Reset it to the value saved from the previous sessionSetValue
			if (PlayerPrefs.HasKey(GetKey()))
			{
				SetValue(PlayerPrefs.GetString(GetKey()));
			}
			else
			{
				SetValue(this.defaultValue);
			}
		}

		/// <summary>
		/// The loaded event always fires; the value is set directly without raising a changed
		/// event.
		/// </summary>
		public override void Load ()
		{
			// Load settings from the local storage
			if (PlayerPrefs.HasKey(GetKey ()) == false)
			{
				EventManager.OnSettingLoaded (name);
				return;
			}
			this.currentValue = PlayerPrefs.GetString(GetKey());
			EventManager.OnSettingLoaded (name);
		}

		public string GetString ()
		{
			return this.currentValue;
		}

		public void SetValue (string data)
		{
			this.currentValue = data;
			EventManager.OnSettingChanged (name);
		}
	}
}
