/*
 * Fills one attack log row about another player: head, alliance icon, name, time since the attack,
 * score points and three optional star medals. Its revenge button closes the log and joins that
 * player's map.
 */
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

public class AttackLogItem : CachedMB {

	[Header("Button")]
	public Button revengeButton;
	public Text revengeText;

	[Header("Player Details")]
	public Image avatarImage;
	public Image allianceImage;
	public Text playerName;

	[Header("Attack Details")]
	public Text timeAgoText;
	public Text infamyText;
	public StateToggle avatarMedal;
	public StateToggle hqMedal;
	public StateToggle damageMedal;


	public void SetData(PlayerAttackInfoVO vo)
	{
        string headName = GameManager.GetAvatarHeadName(System.Convert.ToInt32(vo.avatarId));
        allianceImage.sprite = InterfaceController.GetSmallAllianceImage(vo.allianceId);
        avatarImage.sprite = InterfaceController.GetAvatarHead(headName);
		playerName.text = vo.name;
        // The time since is current game time minus the entry's last update time, followed by
        // "Ago".
        timeAgoText.text = GameUtil.GetTimeLeftText(GameManager.GetTime() - vo.lastUpdateTime, false) + " " + "Ago";
        revengeText.text = L.S("uiAttackLogRevenge");
        infamyText.text = vo.totalScorePoints.ToString();

		// Repay
		UIManager.SetOnClick(revengeButton, (Button button) => 
		{
			// Shared by both paths below so the map join runs once whichever path is taken.
			ReturnVoid loadMapDelgate = () =>	
			{
				InterfaceController.AttackLog.Close();
				ActionManager.StartJoinOtherMap(vo.targetId, vo.targetMapId, false, false);
			};

			// If ShouldDisableShield returns true, the join is left to its callback; otherwise it
			// runs straight away.
			bool willDisable = GameManager.ShouldDisableShield((bool success, VOBase action) =>
			{
				loadMapDelgate();
			});

			if (!willDisable)
			{
				loadMapDelgate();
			}
		});

		// Toggles
		if(avatarMedal != null)
		{ 
			// Each medal is optional; when present it is on only if the entry achieved the
			// matching star type from setup data.
			avatarMedal.Toggle(vo.AchievedStar(GameManager.SetupData.avatarKillStarType));
		}

		if(hqMedal != null)
		{
			hqMedal.Toggle(vo.AchievedStar(GameManager.SetupData.hqKillStarType));
		}

		if(damageMedal != null)
		{
			damageMedal.Toggle(vo.AchievedStar(GameManager.SetupData.damageKillStarType));
		}
    }
}
