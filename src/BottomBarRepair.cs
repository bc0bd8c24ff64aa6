/*
 * Shows the repair bar for a damaged object. Its one button opens the repair dialog and closes the
 * bar, and each timer tick checks health, so a fully repaired object goes back to BottomBar.Show
 * to choose another bar.
 */
using com.raldaRex.dv8.game;
using UnityEngine;
using UnityEngine.UI;

public class BottomBarRepair : BottomBarBase
{
	[Header("Repair Components")]
	public Button repairButton;
	public Text repairText;
	
	private RepairableObject _repairable;
	
	void Awake()
	{
		gameObject.SetActive(false);
		repairText.text = L.S("uiBarRepair");
		
		UIManager.SetOnClick("BottomBarRepair", repairButton, delegate(Button btn)
		{
			GameManager.ShowRepairDialog(0.0f);
			Close();
		});
	}

	public override void Open(PurchasableObject target)
	{
		_repairable = target as RepairableObject;

		base.Open(target);
	}
	
	protected override void OnTimerUpdate()
	{
		if(_repairable.IsMaxHealth())
		{
			InterfaceController.BottomBar.Show(_repairable);
		}
	}
}
