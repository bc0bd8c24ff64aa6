/*
 * Fills a single unit's info panel. SetUnitVO writes the portrait, the name with the player's
 * current level for that unit, the description, the three damage modifiers, training and reload
 * times, and eight stat bars, each scaled against the unit's top-level data. It then picks a
 * battle-type icon. Awake localizes the fixed headings, wires the optional close button and hides
 * the object, so SetUnitVO fills the content each time a unit is shown.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using Random = UnityEngine.Random;

using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

/// <summary>
/// Info panel for one unit: name with level, damage modifiers, and stat bars scaled against the
/// unit's top level.
/// </summary>
public class DialogUnitInfo : DialogBaseUI
{
	[Header("Main Info")]
	public Button closeButton;
	public Text titleText;
	public Text descriptionText;
	public Text attackInfoHeading;
	public Image unitImage;

	[Header("Stat Headings")]
	public Text trainTimeHeading;
	public Text reloadTimeHeading;
	public Text populationHeading;
	public Text healthHeading;
	public Text rangeHeading;
	public Text accuracyHeading;
	public Text unitDamageHeading;
	public Text buildingDamageHeading;
	public Text energyHeading;
	public Text attackEnergyHeading;
	public Text areaOfEffectHeading;

	[Header("Stat Displays")]
	public Text trainTimeText;
	public Text reloadTimeText;
	public Text populationText;

	[Space(5)]
	public BarDisplay health;
	public BarDisplay range;
	public BarDisplay accuracy;
	public BarDisplay unitDamage;
	public BarDisplay buildingDamage;
	public BarDisplay energy;
	public BarDisplay attackEnergy;
	public BarDisplay areaOfEffect;

	[Header("Unit Type")]
	public Text unitTypeText;
	public Text unitTypeHeading;

	public Text unitDamageMech;
	public Text unitDamageMechHeading;

	public Text unitDamageLightInfantry;
	public Text unitDamageLightInfantryHeading;

	public Text unitDamageHeavyInfantry;
	public Text unitDamageHeavyInfantryHeading;

	[Space(5)]
	public Image unitTypeImage;
	public Sprite unitTypeMech;
	public Sprite unitTypeLightInfantry;
	public Sprite unitTypeHeavyInfantry;


	public void SetUnitVO(UnitVO vo)
	{
		Sprite spr = InterfaceController.GetPortrait(vo.GetLargePortrait());

		unitImage.sprite = spr;

		// The level number is looked up by id from GameManager rather than read from vo.
		string nameStr = vo.GetName() + " (LEVEL " + GameManager.GetCurrentUnitLevel(vo.id) + ")";
		Langify(titleText, nameStr);
		Langify(descriptionText, vo.GetDescription());

		// Modifiers are shown as percentages, so a modifier of 1.5 becomes "150%".
		Langify(unitDamageMech, ((vo.GetDamageModifier("mech") * 100).ToString() + "%"));
		Langify(unitDamageLightInfantry, ((vo.GetDamageModifier("light") * 100).ToString() + "%"));
		Langify(unitDamageHeavyInfantry, ((vo.GetDamageModifier("heavy") * 100).ToString() + "%"));
		
		// Bar values and times come from vo.LevelData, while population is read from vo itself.
		UnitVO lVo = vo.LevelData;

		Langify(populationText, vo.population.ToString());
		Langify(trainTimeText, GameUtil.GetTimeLeftText(lVo.trainingTime));
		Langify(reloadTimeText, GameUtil.GetTimeLeftText(lVo.reloadTime));
		
		// Get max level stats for normalizing bar displays
		UnitVO lVo2 = GameManager.GetUnitLevelVO(vo.id, vo.maxLevels-1);
		// When no top-level data exists, the current level data is reused, so every bar is given
		// equal current and max values.
		if (lVo2 == null)
			lVo2 = lVo;
		
		SetBarValue(health, lVo.maxHealth, lVo2.maxHealth);
		SetBarValue(range, lVo.attackRadius, lVo2.attackRadius);
		SetBarValue(accuracy, lVo.accuracy, lVo2.accuracy);
		SetBarValue(unitDamage, lVo.attackVsUnit, lVo2.attackVsUnit);
		SetBarValue(buildingDamage, lVo.attackVsBuilding, lVo2.attackVsBuilding);
		SetBarValue(energy, lVo.maxActionPoints, lVo2.maxActionPoints);
		SetBarValue(attackEnergy, lVo.attackAPCost, lVo2.attackAPCost);
		SetBarValue(areaOfEffect, lVo.blastRadius, lVo2.blastRadius);
		
		/* SETUP unit type icon */
		string battleType = string.Empty;
		if (vo.battleTypes != null)
		{
			// Only the first battle type is shown. An empty battleTypes array would throw here.
			battleType = vo.battleTypes[0];
			// The localization key is the battle type plus a suffix; for example, "mech" becomes
			// "mechBattleType".
			Langify(unitTypeText, (battleType + "BattleType"), false);
		}

		// Types other than mech, light or heavy leave the previous sprite in place.
		if (!string.IsNullOrEmpty(battleType) && unitTypeImage != null)
		{
			if (battleType == "mech")
			{
				unitTypeImage.sprite = unitTypeMech;
			}
			else if (battleType == "light")
			{
				unitTypeImage.sprite = unitTypeLightInfantry;
			}
			else if (battleType == "heavy")
			{
				unitTypeImage.sprite = unitTypeHeavyInfantry;
			}
		}
		else
		{
			DBG.Warning("DialogUnitInfo::SetUnitVO", "No Battle Type set for unit ("+vo.GetName()+") or unit type sprite cannot be found!");
		}
	}

	/// <summary>
	/// Missing bar references are skipped so layouts without every bar still work.
	/// </summary>
	private void SetBarValue(BarDisplay display, int current, int max)
	{
		if (display == null)
			return;

		display.SetBar(current, max);
	}
	
	public void Awake()
	{
		// The dialog starts hidden and is shown only through SetUnitVO plus Open.
		gameObject.SetActive(false);

		Langify(healthHeading, "uiUnitInfoHealth");
		Langify(energyHeading, "uiUnitInfoSupplies");
		Langify(populationHeading, "uiUnitInfoBarracks");
		Langify(unitTypeHeading, "uiUnitInfoType");

		Langify(trainTimeHeading, "uiUnitInfoTrainTime");
		Langify(reloadTimeHeading, "uiUnitInfoReloadTime");

		Langify(rangeHeading, "uiUnitInfoRange");
		Langify(accuracyHeading, "uiUnitInfoAccuracy");
		Langify(buildingDamageHeading, "uiUnitInfoBuildDamage");
		Langify(unitDamageHeading, "uiUnitInfoUnitDamage");
		Langify(attackEnergyHeading, "uiUnitInfoSuppliesUsed");
		Langify(unitDamageMechHeading, "uiUnitInfoVsMech");
		Langify(unitDamageLightInfantryHeading, "uiUnitInfoVsLight");
		Langify(unitDamageHeavyInfantryHeading, "uiUnitInfoVsHeavy");
		Langify(attackInfoHeading, "uiUnitInfoAttackInfo");
		Langify(areaOfEffectHeading, "uiUnitInfoAttackOfEffect");

		// The close button is optional; without it, no click handler is wired.
		if (closeButton != null)
		{
			UIManager.SetOnClick(closeButton, (Button button) =>
			{
				Close();
			});
		}

		SetCloseDetector();
	}
}
