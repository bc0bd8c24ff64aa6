/*
 * Drives the bottom bar for a selected building. Awake hides the bar and fills the labels with
 * localized strings. Open keeps the target under three casts, wires each button assigned in the
 * inspector, sets the starting visibility and then hands off to the base bar. While the bar is
 * open it listens for scenario events, so alert-mode changes and the start or end of training,
 * research and upgrades re-run SetUpgradeAvailable, SetResearchAvailable and OnTimerUpdate; Close
 * unsubscribes. Nearly every step is null-guarded, so the same code can drive prefabs with
 * different button sets, and finishing work skips the cash confirmation only while a scenario is
 * active.
 */
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using UnityEngine;
using UnityEngine.UI;

public class BottomBarBuilding : BottomBarBase
{
	[Header("Building Components")]
	public Button infoButton;
	public Button sellButton;
	public Button removeButton;
	public Button upgradeButton;
	public Button abilityButton;
	public Button researchButton;
	public Button trainButton;
	public Button finishButton;
	public Button finishResearchButton;
	public Button clanButton;
	
	[Header("Building Components - Lang")]
	public Text infoText;
	public Text sellText;
	public Text removeText;
	public Text upgradeText;
	public Text abilityText;
	public Text researchText;
	public Text trainText;
	public Text finishText;
	public Text finishResearchText;
	public Text clanText;
	
	[Header("Building Components - Cost")]
	public Image removeResource;
	public Text removeCost;
	public Text sellCost;
	public Text finishCost;
	public Text finishResearchCost;
	
	[Header("Building Components - Misc")]
	public Image upgradeProgressBar;
	public Image trainingProgressBar;
	
	/// <summary>
	/// _upgradable and _buildable are the same object as _target, cast with 'as', and stay null
	/// when the target is not of that type; the availability methods return early or skip branches
	/// on that null.
	/// </summary>
	private UpgradableObject _upgradable;
	private BuildableObject _buildable;
	private PurchasableObject _target;
	
	void Awake()
	{
		// The instance stays inactive until a bar is opened.
		gameObject.SetActive(false);
		
		if(barImage != null)
		{
			UIManager.SetToken(barImage.gameObject, "BottomBarBuildingHealth");
		}
		
		if(infoText != null)
		{
			infoText.text = L.S("uiBarInfo");
		}
		
		if(sellText != null)
		{
			sellText.text = L.S("uiBarSell");
		}
		
		if(removeText != null)
		{
			removeText.text = L.S("uiBarRemove");
		}
		
		if(upgradeText != null)
		{
			upgradeText.text = L.S("uiBarUpgrade");
		}
		
		if(abilityText != null)
		{
			abilityText.text = L.S("uiBarAbilities");
		}
		
		if(researchText != null)
		{
			researchText.text = L.S("uiBarResearch");
		}
		
		if(trainText != null)
		{
			trainText.text = L.S("uiBarTraining");
		}
		
		if(finishText != null)
		{
			finishText.text = L.S("uiBarFinish");
		}
		
		if(finishResearchText != null)
		{
			finishResearchText.text = L.S("uiBarFinishResearch");
		}
		
		if(clanText != null)
		{
			clanText.text = L.S("uiBarClan");
		}
	}
	
	/// <summary>
	/// Handlers are registered again on every Open. Closures over target, dec and nxtLevel keep the
	/// values from this call, while handlers that read _upgradable or _buildable see whatever the
	/// latest Open stored.
	/// </summary>
	public override void Open(PurchasableObject target)
	{
		_target = target;
		_upgradable = target as UpgradableObject;
		_buildable = target as BuildableObject;
		
		if(abilityButton != null)
		{
			UIManager.SetOnClick("BottomBarAbilities", abilityButton, delegate(Button btn)
			{
				GameManager.UI.ShowAbilities();
				Close();
			});
		}
		
		if(researchButton != null)
		{
			UIManager.SetOnClick("BottomBarResearch", researchButton, delegate(Button btn)
			{
				GameManager.UI.ShowUnitUpgrades();
				Close();
			});
		}
		
		if(finishResearchButton != null)
		{
			UIManager.SetOnClick("BottomBarFinishResearch", finishResearchButton, delegate(Button btn)
			{
				OnFinishResearchClick();
				Close();
			});
		}
		
		if(finishButton != null)
		{
			UIManager.SetOnClick("BottomBarFinishNow", finishButton, delegate(Button btn)
			{
				OnFinishClick();
				Close();
			});
		}
		
		if(clanButton != null)
		{
			// The clan button is shown only if the clan system reports active, and this is checked
			// once per Open.
			clanButton.gameObject.SetActive(GameManager.Clans.IsActive());
			UIManager.SetOnClick("BottomBarClan", clanButton, delegate(Button btn)
			{
				OnClanClick();
				Close();
			});
		}

		if(infoButton != null)
		{
			// A target whose max health is 0 hides the info button, so it offers no info dialog.
			if(target.GetMaxHealth() == 0)
			{
				infoButton.gameObject.SetActive(false);
			}
			else
			{
				infoButton.gameObject.SetActive(true);
				UIManager.SetOnClick("BottomBarInfo", infoButton, delegate(Button btn)
				{
					GameManager.UI.ShowObjectInfo(target.CoreData, target);
				});
			}
		}
		
		if(sellButton != null)
		{
			sellCost.text = target.CorePurchase.sellPrice.ToString();
			UIManager.SetOnClick("BottomBarSell", sellButton, delegate(Button btn)
			{
				// The click checks alert mode again because interactable is refreshed only on Open
				// and on ALERT_MODE_CHANGED.
				if(GameManager.IsAlertMode())
				{
					return;
				}
				
				ActionManager.DoRequestSellObject(target);
			});
			
			sellButton.interactable = !GameManager.IsAlertMode();
		}
		
		if(removeButton != null)
		{
			// The remove branch needs the target to be a DecorationObject; both the removal cost
			// and its resource icon come from PlayerDecoration.
			DecorationObject dec = target as DecorationObject;

			removeResource.sprite = InterfaceController.GetResourceSmall(dec.PlayerDecoration.removalCostResource);
			removeCost.text = dec.PlayerDecoration.removalCost.ToString();
			UIManager.SetOnClick("BottomBarRemove", removeButton, delegate(Button btn)
			{
				if(GameManager.IsAlertMode())
				{
					return;
				}
				
				ActionManager.DoRequestRemoveStaticItem(dec, false);
			});
			
			removeButton.interactable = !GameManager.IsAlertMode();
		}

		if(trainButton != null)
		{
			UIManager.SetOnClick("BottomBarTraining", trainButton, delegate(Button btn)
			{
				// MODIFICATION - Show finish dialog
				if(_upgradable != null && _upgradable.IsUpgrading())
				{
					// While the building is still upgrading, the training button runs the finish
					// flow instead of opening the training dialog.
					OnFinishClick();
				}
				else
				{
					GameManager.UI.ShowTrainingDialog(true);
				}
				
				Close();
			});
		}
		
		if(upgradeButton != null)
		{
			// The next level is looked up once, at current level + 1 (level 3 asks for level 4),
			// and the click shows that snapshot.
			BuildingLevelVO nxtLevel = GameManager.GetBuildingLevel(_upgradable, _upgradable.GetUpgradeLevel() + 1);
			
			UIManager.SetOnClick("BottomBarUpgrade", upgradeButton, delegate(Button btn)
			{
				GameManager.UI.ShowUpgradeInfo(nxtLevel, target);
			});
		}

		if(upgradeProgressBar != null)
		{
			// The fill is current level over max level: level 2 of 5 fills 0.4. The float casts
			// avoid integer division, which would give 0.
			float val = ((float)_upgradable.GetUpgradeLevel() / (float)_upgradable.GetMaxLevel());
			upgradeProgressBar.fillAmount = val;
		}
		
		// These are the starting button states; later changes arrive through OnScenarioEvent.
		SetUpgradeAvailable();
		
		SetResearchAvailable();

		base.Open(target);
		
		// Close removes this handler, so each Open needs a matching Close or the handler is
		// attached twice.
		EventManager.event_ScenarioEvent += OnScenarioEvent;
	}
	
	public override void Close(bool deselect = true)
	{
		EventManager.event_ScenarioEvent -= OnScenarioEvent;
		
		base.Close(deselect);
	}
	
	// MODIFICATION - Indicates upgrade level of objects that display it
	protected override string GetNameText(PurchasableObject target)
	{	
		// The level suffix appears only when there is more than one level: at level 2 of 5 the
		// result is the name, a line break, then the localized level word and 2 in brackets.
		if(_upgradable != null)
		{
			int level = _upgradable.GetUpgradeLevel();
			
			if(_upgradable.GetMaxLevel() > 1)
			{
				return target.GetCoreName(true) + "\n(" + L.S("uiLevel") + " " + level + ")";
			}
		}
		
		return target.GetCoreName(true);
	}

	/// <summary>
	/// Ids not listed below are ignored, and data is not read.
	/// </summary>
	private void OnScenarioEvent(string id, object data=null)
	{
		if(id == EventManager.ALERT_MODE_CHANGED)
		{
			SetUpgradeAvailable();
			
			if(sellButton != null)
			{
				sellButton.interactable = !GameManager.IsAlertMode();
			}
			
			if(removeButton != null)
			{
				removeButton.interactable = !GameManager.IsAlertMode();
			}
		}
		// MODIFICATION - Disable upgrade button when training
		else if(id == EventManager.TRAINING_START || id == EventManager.TRAIN_ALL || id == EventManager.UNIT_TRAINED)
		{
			SetUpgradeAvailable();
			OnTimerUpdate();
		}
		// MODIFICATION - Disable upgrade button when researching
		else if(id == EventManager.START_UNIT_RESEARCH || id == EventManager.FINISH_UNIT_RESEARCH)
		{
			SetUpgradeAvailable();
			SetResearchAvailable();
			OnTimerUpdate();
		}
		// MODIFICATION - Disable research button when headquarters upgrading
		else if(id == EventManager.START_UPGRADE || id == EventManager.UPGRADE_COMPLETE)
		{
			SetUpgradeAvailable();
			SetResearchAvailable();
			OnTimerUpdate();
		}
	}
	
	private void OnClanClick()
	{
		GameManager.Clans.OpenClanDialog();
	}

	// MODIFICATION - Pay to complete build
	private void OnFinishClick()
	{
		// Building is checked before upgrading, so a target doing both completes the build.
		if(_buildable != null && _buildable.IsBuilding())
		{
			// In a scenario the request is sent at once. Otherwise it runs only from the
			// confirmation callback, which reads BuildCost() again, so the amount sent is the cost
			// at confirm time.
			if(ScenarioManager.IsActive())
			{
				Close();
				ActionManager.DoRequestCompleteBuild(_buildable, _buildable.BuildCost(), false);
			}
			else
			{
				GameManager.UI.ConfirmSpendCash(_buildable.BuildCost(),
				() => {
					Close();
					ActionManager.DoRequestCompleteBuild(_buildable, _buildable.BuildCost(), false);
				}, "uiPurchaseConfirmationFinish");
			}
		}
		else if(_upgradable != null && _upgradable.IsUpgrading())
		{
			if(ScenarioManager.IsActive())
			{
				Close();
				ActionManager.DoRequestUpgradeComplete(_upgradable, true, false);
			}
			else
			{
				GameManager.UI.ConfirmSpendCash(_upgradable.UpgradeCost(),
				() => {
					Close();
					ActionManager.DoRequestUpgradeComplete(_upgradable, true, false);
				}, "uiPurchaseConfirmationFinish");
			}
			
		}
	}
	
	private void OnFinishResearchClick()
	{
		// The finish-research button is shown only while research data exists, which this lookup
		// relies on. The unit's core data is found through the entry's unitId.
		PlayerUnitLevelVO level = GameManager.GetResearchData();
		
		UnitVO unitVo = GameManager.GetUnitCoreData(level.unitId);
		
		if(ScenarioManager.IsActive())
		{
			Close();
			ActionManager.DoRequestCompleteResearch(unitVo, true);
		}
		else
		{
			GameManager.UI.ConfirmSpendCash(level.GetFinishCost(),
			() => {
				Close();
				ActionManager.DoRequestCompleteResearch(unitVo, true);
			}, "uiPurchaseConfirmationFinish");
		}
	}
	
	/// <summary>
	/// Runs on the base bar's timer and keeps the finish costs, the training progress and the bar
	/// in step with the current state.
	/// </summary>
	protected override void OnTimerUpdate()
	{
		// MODIFICATION - Update for finish
		if(finishCost != null)
		{
			if(_buildable != null && _buildable.IsBuilding())
			{
				finishCost.text = _buildable.BuildCost().ToString();
			}
			else if(_upgradable != null && _upgradable.IsUpgrading())
			{
				finishCost.text = _upgradable.UpgradeCost().ToString();
			}
		}
		
		if(finishResearchCost != null)
		{
			PlayerUnitLevelVO level = GameManager.GetResearchData();
			
			// With no research running, the previous cost text is left unchanged.
			if(level != null) finishResearchCost.text = level.GetFinishCost().ToString();
		}
		
		if(trainingProgressBar != null)
		{
			float val;
			
			// With no units training, the bar is empty.
			if(GameManager.GetTrainingUnitCount() == 0)
			{
				val = 0;
			}
			else
			{
				int finalDur = GameManager.GetFinalTrainDuration();
				int remainingDur = GameManager.GetFinalTrainTime() - GameManager.GetTime();
				
				// Progress is elapsed time over total time: with finalDur 100 and 30 remaining,
				// the fill is (100 - 30) / 100 = 0.7.
				val = ((float)finalDur - (float)remainingDur) / (float)finalDur;
			}
			
			trainingProgressBar.fillAmount = val;
		}
		
		if(_hasBar)
		{
			SetBarScale(_target);
		}
	}
	
	/// <summary>
	/// Decides whether upgrade or finish is shown, and whether upgrade can be clicked.
	/// </summary>
	private void SetUpgradeAvailable()
	{
		if(_upgradable == null) return;
		
		// MODIFICATION - Set up finish button
		bool upgradeAvail = false, finishAvail = false;
		
		// Without a finish button, both flags stay false, so the upgrade button is hidden too.
		if(finishButton != null)
		{
			if(_buildable != null && _buildable.IsBuilding())
			{
				upgradeAvail = false;
				finishAvail = true;
			}
			else if(_upgradable != null && _upgradable.IsUpgrading())
			{
				upgradeAvail = false;
				finishAvail = true;
			}
			else
			{
				upgradeAvail = true;
				finishAvail = false;
			}
		}

		bool interactable = true;
		
		// A bar with a training button blocks upgrading while any unit trains. Failing that, a
		// research bar blocks it while research runs. The training check wins if both buttons
		// exist.
		if(trainButton != null)
		{
			interactable = (GameManager.GetTrainingUnitCount() == 0);
		}
		else if(researchButton != null)
		{
			bool units = (GameManager.GetResearchData() != null);
			
			interactable = !units;
			
			// Running research also hides both buttons here: idle but researching gives
			// upgradeAvail = true && !true = false.
			if(finishResearchButton != null)
			{
				upgradeAvail = upgradeAvail && !units;
				finishAvail = finishAvail && !units;
			}
		}
		
		if(upgradeButton != null)
		{
			// When upgrading is blocked or alert mode is on, the button stays visible but cannot
			// be clicked.
			upgradeButton.interactable = interactable && !GameManager.IsAlertMode();
			upgradeButton.gameObject.SetActive(upgradeAvail);
		}
		
		if(finishButton != null)
		{
			finishButton.gameObject.SetActive(finishAvail);
		}
	}
	
	private void SetResearchAvailable()
	{
		if(_upgradable == null) return;
		
		if(researchButton != null)
		{
			// Research cannot be started while the building itself is upgrading.
			researchButton.interactable = !_upgradable.IsUpgrading();
		}
		
		// MODIFICATION - Set up finish button
		if(finishResearchButton != null)
		{
			finishResearchButton.gameObject.SetActive(GameManager.GetResearchData() != null);
		}
	}
}
