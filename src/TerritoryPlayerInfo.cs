using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;

/// <summary>
/// The player's row of the territory battle summary: name, avatar head, and a reward row (icon and
/// amount) per reward won.
/// </summary>
public class TerritoryPlayerInfo : ResourceDisplay {
	[Header("Player")]
	public Text playerNameText;
	public Image avatarImage;

	[Header("Rewards")]
	public ResourceDisplay rewardPrefab;
	public LayoutGroup rewardGrid;

	/// <summary>
	/// The avatar id must be numeric.
	/// </summary>
	public void Populate(TerritoryBattleVO data) {
		playerNameText.text = data.playerName;

		string headName = GameManager.GetAvatarHeadName(System.Convert.ToInt32(data.playerAvatarId));
		avatarImage.sprite = InterfaceController.GetAvatarHead(headName);

		foreach (ResourceVO reward in data.rewards) {
			ResourceDisplay row = Instantiate(rewardPrefab);
			row.transform.SetParent(rewardGrid.transform, false);
			row.resourceIcon.sprite = InterfaceController.GetResourceSmall(reward.resourceType);
			row.SetDescription(reward.amount.ToString(), false);
		}
	}
}
