/*
 * Shows a change in a value as text and two bars: bar holds the lower value and upgradeBar the
 * higher, white for a gain and red for a loss.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

public class UpgradeBar : BarDisplay
{
	[Header("References")]
	public Image upgradeBar;

	public void SetBarDisplay(int oldValue, int newValue, int maxValue, string suffix = "")
	{
		var diff = (newValue - oldValue);
		string val;

		if (diff == 0)
		{
			val = newValue.ToString();
		}
		else if (diff < 0)
		{
			val = newValue + " (" + oldValue + " - " + -diff + ")";
			
			// Example of a drop from 10 to 6: the text reads "6 (10 - 4)", bar shows 6, the red
			// upgradeBar shows 10, and the maximum is raised to at least 10.
			var tmp = oldValue;
			oldValue = newValue;
			newValue = tmp;
			
			maxValue = Math.Max(maxValue, newValue);

			upgradeBar.color = Color.red;
		}
		else
		{
			val = newValue + " (" + oldValue + " + " + diff + ")";
			upgradeBar.color = Color.white;
		}

		text.text = val + suffix;

		SetBarScale(bar, oldValue, maxValue);
		SetBarScale(upgradeBar, newValue, maxValue);
	}
}
