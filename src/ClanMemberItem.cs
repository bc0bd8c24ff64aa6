/*
 * Inspector references for one clan member row: position, name, level and score texts, plus kick
 * and set-leader buttons with their labels.
 */
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class ClanMemberItem : CachedMB {
  
  [Header("Details")]
  public Text positionText;
  public Text nameText;
  public Text levelText;
  public Text scoreText;
  
  [Header("Kick Member")]
  public Text kickButtonText;
  public Button kickButton;
  
  [Header("Set Leader")]
  public Text leaderButtonText;
  public Button leaderButton;
  
}
