/*
 * Rebuilds a scrolling list of enemy attack targets each time the dialog opens, newest invasion
 * first. Entries from the local player's alliance are left out. Awake hides the dialog, sets the
 * localised title and wires the close button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

public class DialogAttackLog : DialogBaseUI
{
	[Header("Prefabs")]
	public AttackLogItem prefabLogItem;

	[Header("References")]
	public LayoutGroup scrollList;
	public Text titleText;
	public Button closeButton;

	public override void Open()
	{
		base.Open();
		// Clears rows from the previous opening so they do not pile up; Destroy waits until the
		// end of the frame, so removing children while looping over them skips none.
		foreach(Transform _trans in scrollList.transform) {
			if (_trans != null && _trans.gameObject != null)
			{
				Destroy(_trans.gameObject);
			}
		}

		var attackTargets = GameManager.GetEnemyTargets();


		List<PlayerAttackInfoVO> attackTargetsList = new List<PlayerAttackInfoVO>();
		foreach (var playerAttackInfoVOs in attackTargets)
		{
			attackTargetsList.Add(playerAttackInfoVOs);
		}

		// Sorts by descending lastInvasionStartTime: a start time of 200 comes before 100.
		attackTargetsList.Sort(delegate (PlayerAttackInfoVO a, PlayerAttackInfoVO b) {
			if (a.lastInvasionStartTime > b.lastInvasionStartTime)
			{
				return -1;
			}
			else if (a.lastInvasionStartTime < b.lastInvasionStartTime)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		});

		foreach (var invasionItem in attackTargetsList)
		{
			if (invasionItem.allianceId != PlayerManager.GetLocalAllianceId())
			{
				AttackLogItem item = GameObject.Instantiate<AttackLogItem>(prefabLogItem);
				item.transform.SetParent(scrollList.transform, false);

				item.SetData(invasionItem);
			}
		}
	}

	public void Awake()
	{
		gameObject.SetActive(false);

		titleText.text = L.S("uiAttackLog");
		
		UIManager.SetOnClick(closeButton, (button) => {
			Close();
		});

		SetCloseDetector();
	}
}
