/*
 * Inspector references for a clan list row: a clickable area plus the name, join, score and member
 * texts and the clan icon.
 */
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.util;

public class ClanJoinItem : CachedMB {

  [Header("Interactivity")]
  public Button interactiveArea;
  
  [Header("Details")]
  public Text nameText;
  public Text joinText;
  public Text scoreText;
  public Text membersText;
  public Image clanIcon;

}
