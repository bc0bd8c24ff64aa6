/*
 * Float setting kept in PlayerPrefs float storage under the GetKey key; it also stores a minimum,
 * a maximum and a step count (10 when parts is omitted), which Save, Load and Reset leave
 * untouched.
 */
namespace com.raldaRex.dv8.game
{
	using UnityEngine;
	using com.raldaRex.dv8.util;
	
	public class FloatSetting : BaseSetting
	{
		public	float			currentValue;
		public	float			defaultValue;
		public	float			minimum;
		public	float			maximum;
		public	int				steps;

		public FloatSetting(float min, float max, float current, int parts = 10)
		{
			this.defaultValue = current;
			this.currentValue = current;
			this.maximum = max;
			this.minimum = min;
			this.steps = parts;
		}

		public override void Save ()
		{
			// Save current settings to device storage
			PlayerPrefs.SetFloat(GetKey(), GetFloat());
		}

		public override void Reset()
		{
			// Reset it to the value saved from the previous sessionSetValue
			if (PlayerPrefs.HasKey(GetKey()))
			{
				// Reset restores the last saved value whenever one exists, and only falls back to
				// the constructor default when the key was never stored; either way
				// OnSettingChanged fires.
				SetValue(PlayerPrefs.GetFloat(GetKey()));
			}
			else
			{
				SetValue(this.defaultValue);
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
			this.currentValue = PlayerPrefs.GetFloat(GetKey());
			EventManager.OnSettingLoaded (name);
		}

		public float GetFloat ()
		{
			return this.currentValue;
		}
		
		public void SetValue (float data)
		{
			this.currentValue = data;
			EventManager.OnSettingChanged (this.name);
		}
	}
}
