using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Leaderboard row for a clan.
/// </summary>
public class ClanLeaderboardItem : LeaderboardItemBase {
	[Header("Interactivity")]
	public Button interactiveArea;

	[Header("Details")]
	public Text nameText;
	public Text scoreText;
	public Text membersText;
	public Image clanIcon;
	public Image allianceIcon;
}
