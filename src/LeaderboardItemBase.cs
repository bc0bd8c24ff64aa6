using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the leaderboard rows: the rank.
/// </summary>
public class LeaderboardItemBase : MonoBehaviour {
	[Header("Rank")]
	public Text rankText;
}
