/*
 * Holds the inspector references of one build slot row, its texts, images and finish button, plus
 * the building it shows, set from code.
 */
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

public class BuildSlotItem : CachedMB {

  [Header("References")]
  public Text titleText;
  public Text timeLeftText;
  public Image itemImage;
  public Image resourceImage;
  public Text resourceText;
  public Text finishText;
  public Button finishButton;

  [HideInInspector]
  public BuildableObject building;

}
