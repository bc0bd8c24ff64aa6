/*
 * Holds the image and name text of an upgrade unlock entry.
 */
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeUnlockItem : CachedMB
{
	public Image image;
	public Text nameText;
}
