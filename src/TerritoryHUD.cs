using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;

/// <summary>
/// HUD shown on a territory-control map in place of the main HUD: territory name, owning
/// alliance, score and the battle timer, which ticks while the score updates run.
/// </summary>
public class TerritoryHUD : BaseHUD
{
	[Header("Territory")]
	public Text nameText;
	public Text scoreText;
	public Image allianceIcon;

	public void Show(TerritoryDataVO vo)
	{
		if (nameText != null)
		{
			nameText.text = vo.name;
		}

		SetAlliance(InterfaceController.GetAllainceData(vo.allianceId));
		SetScore(vo.scorePoints);
		Show();
	}

	public void SetAlliance(AllianceInfo info)
	{
		if (allianceIcon != null)
		{
			allianceIcon.sprite = info != null ? info.icon : null;
		}
	}

	public void SetScore(int score)
	{
		if (scoreText != null)
		{
			scoreText.text = score.ToString();
		}
	}

	public void StartScoreUpdate()
	{
		StartTimer();
	}

	public void StopScoreUpdate()
	{
		StopTimer();
	}

	protected override void OnTimerUpdate()
	{
		UpdateBattleTime();
	}

	/// <summary>Home, confirmed: the player leaves the territory for their own base.</summary>
	protected override void OnLeaveBattle()
	{
		GameManager.TerritoryControl.Leave(true);
	}
}
