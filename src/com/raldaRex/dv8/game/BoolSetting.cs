/*
 * Boolean setting kept in Unity PlayerPrefs as an int under the key from GetKey, with the
 * constructor value held as the fallback default.
 */
namespace com.raldaRex.dv8.game
{
	using UnityEngine;
	using com.raldaRex.dv8.util;

	public class BoolSetting : BaseSetting 
	{
		public	bool			currentValue;
		public	bool			defaultValue;

		public BoolSetting(bool current)
		{
			this.defaultValue = current;
			this.currentValue = current;
		}

		public override void Save ()
		{
			PlayerPrefs.SetInt (GetKey(), this.GetBool() ? 1 : 0);
		}

		public override void Reset()
		{
			// Reset it to the value saved from the previous sessionSetValue
			if (PlayerPrefs.HasKey(GetKey()))
			{
				// Only a stored 1 reads as true; any other stored int gives false.
				SetValue (PlayerPrefs.GetInt (GetKey()) == 1);
			}
			else
			{
				SetValue (this.defaultValue);
			}
		}

		public override void Load ()
		{
			// Load settings from the local storage
			if (PlayerPrefs.HasKey(GetKey ()) == false) 
			{
				EventManager.OnSettingLoaded (name);
				return;
			}
			// Load assigns the field directly, so unlike Reset it raises only OnSettingLoaded and
			// never OnSettingChanged; OnSettingLoaded also fires when nothing is stored.
			this.currentValue = PlayerPrefs.GetInt(GetKey()) == 1;
			EventManager.OnSettingLoaded (name);
		}

		public bool GetBool ()
		{
			return this.currentValue;
		}

		public void SetValue (bool data)
		{
			this.currentValue = data;
			EventManager.OnSettingChanged (this.name);
		}
	}
}
