/*
 * References to the image and text of one bundle offer entry.
 */
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;

public class BundleOfferItem : MonoBehaviour {
  
  public Image image;
  public Text displayText;
  
}
