/*
 * Holds the image, name, level and selected and unselected buttons of one upgrade entry.
 */
using com.raldaRex.dv8.game;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeItem : CachedMB
{
	public Image image;
	public Text nameText;
	public Text level;
	public Button selectedState;
	public Button unselectedState;

	[HideInInspector]
	public ButtonToggle button;
}
