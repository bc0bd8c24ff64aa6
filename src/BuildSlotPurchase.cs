/*
 * References for a build slot purchase row: title, cost icon and text, and buy button.
 */
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

public class BuildSlotPurchase : CachedMB {

  [Header("References")]
  public Text titleText;
  public Image resourceImage;
  public Text resourceText;
  public Button buyButton;

}
