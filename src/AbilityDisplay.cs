/*
 * Shows one button per player ability and handles using them. A REFRESH_DATA event clears the
 * buttons and queues the abilities in a preload lookup. When the map finishes loading, that queue
 * becomes buttons once, and later AddAbility calls create buttons directly. A use click starts
 * target selection: a single grid object when the ability's radius is 0, otherwise a map location
 * checked for targets. A second use click cancels the selection. Each use request puts its button
 * into the cooldown state, and skip clicks ask for a cooldown skip.
 */
using System;
using System.Collections.Generic;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using UnityEngine;
using UnityEngine.UI;

public class AbilityDisplay : MonoBehaviour
{
    [Header("Prefab")]
    public AbilityDisplayButton prefabButton;

    [Header("Components")]
    public LayoutGroup itemGrid;
    public GameObject usageTextContainer;
    public Text usageText;

    /// <summary>
    /// Abilities waiting for the map to load, keyed by core id; replaced by a fresh dictionary on
    /// every REFRESH_DATA.
    /// </summary>
    private Dictionary<string, PlayerAbilityVO> _preloadLookup;
    /// <summary>
    /// True once the preload queue has become buttons; ClearList sets it back to false, so a
    /// repeated load event cannot build the queue twice.
    /// </summary>
    private bool _loaded;

    /// <summary>
    /// One button per core ability id; AddToDisplay uses the id to avoid making a second button.
    /// </summary>
    private Dictionary<string, AbilityDisplayButton> _buttons;
    /// <summary>
    /// True from a use click until the selection callback runs, the area check finishes, or a
    /// second use click cancels.
    /// </summary>
    private bool _isSelectingTarget;

    public void Initialise()
    {
        // Hidden until SetActive(true) shows it.
        gameObject.SetActive(false);
        usageTextContainer.SetActive(false);
        _buttons = new Dictionary<string, AbilityDisplayButton>();

        EventManager.event_MapFinishLoad += OnLoadedEvent;
        EventManager.event_ScenarioEvent += OnRefreshDataEvent;
    }

    private void OnLoadedEvent()
    {
        // A repeated map-load event returns here, so no button is built twice from the same queue.
        if (_loaded)
        {
            return;
        }
        
        _loaded = true;
        
        foreach (PlayerAbilityVO playerData in _preloadLookup.Values)
        {
            AbilityVO coreData = GameManager.GetAbilityCoreData(playerData.abilityId);
            AddToDisplay(coreData, playerData);
        }

        GameManager.RefreshAbilityList();
    }

    private void OnRefreshDataEvent(string id, object data = null)
    {
        if (id == EventManager.REFRESH_DATA)
        {
            // ClearList also resets _loaded, so the AddAbility calls below only fill the preload
            // lookup and no button appears before the next map load.
            ClearList();

            _preloadLookup = new Dictionary<string, PlayerAbilityVO>();

            foreach (PlayerAbilityVO playerData in GameManager.RefreshData.abilities)
            {
                AddAbility(playerData.GetCoreData(), playerData);
            }
        }
    }

    private void OnSkipClick(AbilityDisplayButton button)
    {
        // A positive skip cost goes through a cash confirmation whose accept action sends the
        // request; a cost of zero or less sends it at once.
        if (button.playerData.GetSkipCost() > 0)
        {
            GameManager.UI.ConfirmSpendCash(button.playerData.GetSkipCost(), () => 
                ActionManager.DoRequestSkipAbilityCooldown(button.playerData), "uiPurchaseConfirmationAbility");
        }
        else
        {
            ActionManager.DoRequestSkipAbilityCooldown(button.playerData);
        }
    }

    private void OnUseClick(AbilityDisplayButton button)
    {
        // Any use click while a selection is running cancels it instead of starting another.
        if (_isSelectingTarget)
        {
            CancelTargetSelect(button);
            return;
        }

        AbilityVO abilityData = button.coreData;
        _isSelectingTarget = true;

        SetUsageText(abilityData);
        // With radius 0 the callback receives the chosen grid object. Otherwise the player picks a
        // location and ConfirmUseAreaAbility decides whether to use it.
        if (abilityData.radius == 0)
        {
            SelectionManager.FindTarget(abilityData.targetType, gridObject =>
            {
                // The selection is ended before the request, so focus and usage text are restored
                // whatever the request does.
                CancelTargetSelect(button);
                ActionManager.DoRequestUsePlayerAbility(button.coreData, gridObject.GetPos(), true);
                StartAbilityCooldown(button.coreData.id);
            });
        }
        else
        {
            SelectionManager.FindLocation(location => { ConfirmUseAreaAbility(button, abilityData, location); });
            GameAdvisor.RightAdvisor("Reticule");
        }

        button.ShowCancel(true);
        // Only the clicked button stays focused while a target is being chosen.
        foreach (AbilityDisplayButton displayButton in _buttons.Values)
        {
            displayButton.Focus(displayButton == button);
        }
    }

    private void CancelTargetSelect(AbilityDisplayButton button)
    {
        _isSelectingTarget = false;

        // Uses the same radius test as OnUseClick, so the cancel matches the kind of selection
        // that was started.
        if (button.coreData.radius == 0)
        {
            SelectionManager.CancelFindTarget();
        }
        else
        {
            SelectionManager.CancelFindLocation();
        }

        button.ShowCancel(false);

        foreach (AbilityDisplayButton displayButton in _buttons.Values)
        {
            displayButton.Focus(true);
        }

        usageTextContainer.SetActive(false);
    }
    
    private void ConfirmUseAreaAbility(AbilityDisplayButton button, AbilityVO coreData, Vector2 location)
    {
        // A request is sent only when the circle holds a matching target. With no target and no
        // target type nothing is shown. Every path ends the selection below.
        if (HasTargetsInArea(coreData, location))
        {
            //Use ability
            ActionManager.DoRequestUsePlayerAbility(coreData, location);
            StartAbilityCooldown(coreData.id);
        }
        else if (!string.IsNullOrEmpty(coreData.targetType))
        {
            //Show invalid target with floaty text
            string type = L.S("friendlyType_" + coreData.targetType);
            string text = L.S("uiInvalidTarget").Replace("$type", type);
            // The 2D location's y becomes the world z, at height 0.
            GameManager.UI.AddFloatingText(new Vector3(location.x, 0f, location.y), text, Color.red);
        }
        
        CancelTargetSelect(button);
    }

    private bool HasTargetsInArea(AbilityVO coreData, Vector2 position)
    {
        // The int casts truncate, for example location (3.7, 2.2) is searched from cell (3, 2).
        List<GridObject> gridList = MapManager.GetObjectsInCircle<GridObject>((int) position.x, (int) position.y, coreData.radius, false);
        
        if (gridList.Count > 0)
        {
            string targetType = coreData.targetType;

            // An empty target type lets any object in the circle count as a target.
            if (string.IsNullOrEmpty(targetType))
            {
                return true;
            }

            foreach (GridObject gridObject in gridList)
            {
                if (gridObject.GetCoreType() == targetType)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void SetUsageText(AbilityVO data)
    {
        usageTextContainer.SetActive(true);
        usageText.text = L.S("uiAbilityUsage_" + data.name);
    }

    public bool IsActive
    {
        get { return gameObject.activeSelf; }
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
        // Showing the display resets every button; hiding leaves them as they are.
        if (active)
        {
            foreach (AbilityDisplayButton button in _buttons.Values)
            {
                button.Reset();
            }
        }
    }

    public void ClearList()
    {
        if (_buttons.Count > 0)
        {
            foreach (KeyValuePair<string, AbilityDisplayButton> kvp in _buttons)
            {
                Destroy(kvp.Value.gameObject);
            }
            _buttons.Clear();
        }

        // Reset even when there were no buttons, so AddAbility queues until the next map load.
        _loaded = false;
    }
    
    public void RemoveAbility(string coreId)
    {
        // Outside the walkthrough this returns without removing anything.
        if (!GameManager.IsInWalkthrough())
        {
            return;
        }
        
        // The dictionary indexer throws KeyNotFoundException if no button has this id.
        AbilityDisplayButton button = _buttons[coreId];
        _buttons.Remove(coreId);
        Destroy(button.gameObject);

    }

    public void AddAbility(AbilityVO coreData, PlayerAbilityVO playerData)
    {
        // Abilities with no player data or a minLevel of 0 are never queued or shown.
        if (playerData == null || coreData.minLevel == 0)
        {
            return;
        }

        if (_loaded)
        {
            AddToDisplay(coreData, playerData);
        }
        else if (!_preloadLookup.ContainsKey(coreData.id))
        {
            _preloadLookup.Add(coreData.id, playerData);
        }
    }

    private void AddToDisplay(AbilityVO coreData, PlayerAbilityVO playerData)
    {
        if (_buttons.ContainsKey(coreData.id))
        {
            return;
        }

        // Outside the walkthrough only unlocked abilities get a button; inside it this check lets
        // every ability through.
        if (!GameManager.IsInWalkthrough() && !GameManager.IsAbilityUnlocked(coreData))
        {
            return;
        }

        AbilityDisplayButton button = Instantiate(prefabButton);
        button.Initialise(coreData, playerData);
        button.abilityIcon.sprite = InterfaceController.GetAbilityImage(coreData.GetPortraitIcon(true), false);

        // The handlers capture this button, so each click acts on its own ability's data.
        UIManager.SetOnClick("AbilityUse_" + coreData.id, button.useButton, use => OnUseClick(button));
        UIManager.SetOnClick("AbilitySkip_" + coreData.id, button.skipButton, skip => OnSkipClick(button));

        _buttons.Add(coreData.id, button);
        // Passing false keeps the prefab's local layout values, so the layout group places the
        // button.
        button.transform.SetParent(itemGrid.transform, false);
    }
    
    public void StartAbilityCooldown(string id)
    {
        // The id must already have a button, or the indexer throws.
        AbilityDisplayButton button = _buttons[id];
        button.CooldownState();
    }

    public void DisableAbility(string id)
    {
        // Unlike StartAbilityCooldown, an id with no button is ignored.
        if (_buttons.ContainsKey(id))
        {
            AbilityDisplayButton button = _buttons[id];
            button.DisabledState();
        }
    }
}
