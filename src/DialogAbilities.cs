/*
 * Shows a grid of every ability whose minLevel is above zero, ordered by rising minLevel, each
 * marked available or not. The grid is built once, on the first FINISH_MAP_TRANSITION scenario
 * event. Each item is stored by ability id, so a later PLAYER_ABILITY_ADDED event can find its
 * item and mark it available. The event subscription made in Awake is removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using System;

public class DialogAbilities : DialogBaseUI
{
	[Header("Prefab")]
	public GameObject prefabAbility;

	[Header("References")]
	public Text titleText;
	public LayoutGroup itemGrid;

	private Dictionary<string, AbilityItem> _abilityLookup;

	private bool _initialised;

	private void Awake()
	{
		gameObject.SetActive(false);

		_abilityLookup = new Dictionary<string, AbilityItem>();

		Langify(titleText, "uiAbilityDialog");

		var closeButton = transform.FindComponent<Button>("bg/closeButton");
		if (closeButton != null)
		{
			UIManager.SetOnClick(closeButton, (button) => {
				Close();
			});
		}

		SetCloseDetector();

		EventManager.event_ScenarioEvent += OnGetData;
	}

	private void OnDestroy()
	{
		EventManager.event_ScenarioEvent -= OnGetData;
	}

	private void OnGetData(string id, object data = null)
	{
		if (id == EventManager.FINISH_MAP_TRANSITION)
		{
			Initialise();
		}
		else if (id == EventManager.PLAYER_ABILITY_ADDED)
		{
			// Before initialisation no items exist; their state is read from IsAbilityUnlocked
			// when the grid is built.
			if (_initialised)
			{
				PlayerAbilityVO playerAbilityVO = data as PlayerAbilityVO;
				// Abilities that were not listed, e.g. one with minLevel 0 or an id absent at
				// initialisation, are skipped.
				AbilityItem abilityItem;
				if (_abilityLookup.TryGetValue(playerAbilityVO.abilityId, out abilityItem))
				{
					abilityItem.SetAvailable(true);
				}
			}
		}
	}

	private void Initialise()
	{
		// Later map transitions return here, so the grid is never filled with a second set of
		// items.
		if (_initialised)
		{
			return;
		}
		_initialised = true;

		List<AbilityVO> abilities = new List<AbilityVO>();
		foreach (AbilityVO abilityVO in GameManager.abilityVOs.Values)
		{
			if (abilityVO.minLevel > 0)
			{
				abilities.Add(abilityVO);
			}
		}
		// Sorts by ascending minLevel; List.Sort is not stable, so abilities with equal minLevel
		// have no fixed order.
		abilities.Sort(delegate (AbilityVO a, AbilityVO b)
		{
			return a.minLevel.CompareTo(b.minLevel);
		});

		foreach (AbilityVO abilityVO in abilities)
		{
			AbilityItem abilityItem = GetGridComponent<AbilityItem>(prefabAbility, itemGrid);
			abilityItem.Populate(abilityVO);
			bool isUnlocked = GameManager.IsAbilityUnlocked(abilityVO);
			abilityItem.SetAvailable(isUnlocked);
			// The indexer overwrites, so if two abilities shared an id, updates would reach only
			// the later item.
			_abilityLookup[abilityVO.id] = abilityItem;
		}
	}
}
