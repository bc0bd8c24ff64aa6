using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Leaderboard row for a player, with a button to visit the player.
/// </summary>
public class PlayerLeaderboardItem : LeaderboardItemBase {
	[Header("Interactivity")]
	public Button interactiveArea;
	public Text buttonText;

	[Header("Details")]
	public Text nameText;
	public Text scoreText;
	public Image allianceIcon;
}
