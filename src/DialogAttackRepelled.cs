/*
 * Attack summary dialog that raises AttackSummaryOpened and AttackSummaryClosed scenario events
 * after the base Open and Close, so listeners follow its visibility.
 */
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;

public class DialogAttackRepelled : DialogBaseUI
{
	public Button closeButton;

	private void Awake()
	{
		gameObject.SetActive(false);

		UIManager.SetOnClick("AttackSummaryHome", closeButton, (button) => {
			Close();
		});

		SetCloseDetector();
	}

	public override void Open()
	{
		base.Open();
		EventManager.OnScenarioEvent("AttackSummaryOpened");
	}

	public override void Close()
	{
		base.Close();
		EventManager.OnScenarioEvent("AttackSummaryClosed");
	}
}
