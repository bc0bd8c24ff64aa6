using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using System.Collections.Generic;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

/// <summary>
/// Bar of deployable troops during an attack; identical units stack into one item with a count, and
/// the avatar always sits first.
/// </summary>
public class AttackBufferCore : MonoBehaviour {

    [Header("Prefabs")]
    public GameObject prefabUnitItem;

    [Header("References")]
    public Button backgroundButton;
    public LayoutGroup unitsGrid;
    public Text squadSizeText;
    public Text popCapText;

    [Header("Settings")]
    public bool displayWhenEmpty;

    private Dictionary<string, AttackBufferItem> _itemLookup;
    private AttackBufferItem _selectedItem;
    private AttackBufferItem _firstItem;
    /// <summary>
    /// Every avatar shares this key, so the avatar never stacks with or is confused for a troop.
    /// </summary>
    private string AVATAR_ID = "Avatar";

    private void OnScenarioEvent(string id, object data = null)
    {
        if (id == EventManager.POPULATION_UPDATED)
        {
            UpdatePopulation();
        }
        if (id == EventManager.SQUAD_SELECT)
        {
            if (_selectedItem != null)
            {
                _selectedItem.Deselect();
            }
            _selectedItem = null;
        }
    }

    public void UpdatePopulation()
    {
        PopulationService PopulationService = GameManager.Population;
        popCapText.text = PopulationService.GetAmount() + "/" + PopulationService.GetCap();
    }

    private void OnTransporterAdded(PlayerUnitVO vo)
    {
        AddUnit(vo);
    }

    private void OnTransporterRemoved(PlayerUnitVO vo)
    {
        RemoveUnit(vo);

    }

	private void SelectBufferItem(AttackBufferItem item)
	{
		if (InterfaceController.Training.IsOpen())
		{
			return;
		}

		// Clears the world selection so a tapped map location goes to deployment, not to a
		// selected object.
		SelectionManager.ClearSelection(false);

		if (_selectedItem != null)
		{
			_selectedItem.Deselect();
		}

		_selectedItem = item;
		_selectedItem.Select();
    }

    /// <summary>
    /// Rebuilds the whole bar from the transporter units, dropping any selection.
    /// </summary>
    public void PopulateUnitList()
    {
        foreach (KeyValuePair<string, AttackBufferItem> item in _itemLookup)
        {
            Destroy(item.Value.gameObject);
        }

        _selectedItem = null;
        _itemLookup.Clear();

        //Populate the battle units
        PlayerUnitVO[] transportUnits = GameManager.GetTransporterUnits();
        foreach (PlayerUnitVO unit in transportUnits)
        {
            AddUnit(unit);
        }

        SortItems();
    }

    public string GetUnitId(PlayerUnitVO vo)
    {
        if (vo is PlayerAvatarVO)
        {
            return AVATAR_ID;
        }
        return vo.unitId;
    }

    public void AddUnit(PlayerUnitVO vo)
    {
        AttackBufferItem newUnit = null;
        string voId = GetUnitId(vo);

        //Double check unitId
        if (string.IsNullOrEmpty(voId))
        {
			DBG.Error("AttackBufferCore::AddUnit", "Can not add a unit to the Attack Buffer with a null unitId!");
            return;
        }

        //Check if it's a stackable unit and already in our buffer - add one to the count if so
        if (_itemLookup.ContainsKey(voId))
        {
            newUnit = _itemLookup[voId];
            newUnit.AdjustAmount(1);
            return;
        }

        //Either not stackable, or didn't exist, instantiate a normal unit
        newUnit = (Instantiate(prefabUnitItem) as GameObject).GetComponent<AttackBufferItem>();
        newUnit.transform.SetParent(unitsGrid.transform, false);
        newUnit.AdjustAmount(1);
        newUnit.vo = vo.GetCoreData();
        PlayerAvatarVO vo2 = vo as PlayerAvatarVO;
        if (vo2 != null)
        {
            string headId = GameManager.GetAvatarHeadName(System.Convert.ToInt32(vo2.avatarId));

            // Disable the amount text and shift up the image
            newUnit.amountText.transform.parent.gameObject.SetActive(false);
            newUnit.unitImage.sprite = InterfaceController.GetAvatarHead(headId);

            //Hack: shift the image up
            newUnit.transform.SetAsFirstSibling();
            RectTransform img = newUnit.unitImage.rectTransform;
            Vector2 pos = img.anchoredPosition;
            pos.y += 10f;
            img.anchoredPosition = pos;
        }
        else
        {

            newUnit.unitImage.sprite = InterfaceController.GetPortrait(vo.GetCoreData().GetPortraitName());
        }

		//Add the onclick behaviour
		UIManager.SetOnClick("AttackBuffer" + vo.unitId, newUnit.mainButton, (Button button) =>
		{
			SelectBufferItem(newUnit);
		});
        

        //Select the first item added
        if (_itemLookup.Count == 0)
        {
            SelectBufferItem(newUnit);
        }

        //Set sort depth
        SortItems();
        _itemLookup[voId] = newUnit;
    }

    /// <summary>
    /// Moves lower sort orders to the front, keeps _firstItem as the lowest troop, then puts the
    /// avatar in front of everything.
    /// </summary>
    public void SortItems()
    {
        AttackBufferItem avatarUnit = null;
        int sortLowest = -1;
        _firstItem = null;

        //Loop troop units
        foreach (KeyValuePair<string, AttackBufferItem> item in _itemLookup)
        {
            AttackBufferItem bufferItem = item.Value;
            UnitVO unitVO = bufferItem.vo;

            //Check if avatar if so, avoid sorting
            if (unitVO is AvatarVO)
            {
                avatarUnit = bufferItem;
            }
            else
            {
                //else sort it by attackbuffer sort as first sibling

                if (sortLowest == -1 || unitVO.sortOrder < sortLowest)
                {
                    sortLowest = unitVO.sortOrder;
                    item.Value.transform.SetAsFirstSibling();

                    _firstItem = item.Value;
                }

            }
        }

        //Place avatar in first position as a special case
        if (avatarUnit != null)
        {
            avatarUnit.transform.SetAsFirstSibling();
            // The avatar counts as the first item only when there are no troops.
            if (_firstItem == null)
            {
                _firstItem = avatarUnit;
            }

        }
    }

    public void RemoveUnit(PlayerUnitVO vo)
    {
        string voId = GetUnitId(vo);

        //Check unit id
        if (string.IsNullOrEmpty(voId))
        {
			DBG.Error("AttackBufferCore::RemoveUnit", "Can not remove a unit to the Attack Buffer with a null unitId!");
            return;
        }

        //If we have the unit in the item lookup - it was added
        if (_itemLookup.ContainsKey(voId))
        {
            AttackBufferItem item = _itemLookup[voId];
            item.AdjustAmount(-1);

            //Remove
            if (item.amount <= 0)
            {
                Destroy(item.gameObject);
                _itemLookup.Remove(voId);
                SortItems();

                // If this item is the selected item, select another one
                if (_selectedItem == item)
                {
                    SelectFirstItem();
                }
            }
        }
    }

    /// <summary>
    /// Deploys one matching transporter unit at the location, skipping any already waiting for a
    /// deploy reply.
    /// </summary>
    public void SelectLocation(Vector2 location)
    {
        if (_selectedItem == null)
        {
            return;
        }

        // find that unit and work out if it's the avatar
        PlayerUnitVO[] units = GameManager.GetTransporterUnits();

        string selectedUnitId = _selectedItem.vo.id;
        bool isAvatar = _selectedItem.vo is AvatarVO;
        PlayerUnitVO reinforcementVO = null;
        foreach (PlayerUnitVO reviewVO in units)
        {
            // skip units in the process of deploying waiting for callback
            if (reviewVO.awaitingDeploy)
            {
                continue;
            }

            if (isAvatar)
            {
                // avatar always picked first
                if (reviewVO is PlayerAvatarVO)
                {
                    reinforcementVO = reviewVO;
                    break;
                }
            }
            else
            {
                // then the generic unit being deployed
                if (reviewVO.GetCoreId() == selectedUnitId)
                {
                    reinforcementVO = reviewVO;
                    break;
                }
            }
        }

        // if we can't find it for some reason, close panel
        if (reinforcementVO == null)
        {
            Close(false);
            return;
        }

        // Flagged before the request so a quick second tap picks a different unit of the same
        // type.
        reinforcementVO.awaitingDeploy = true;

        // request that the ActionManager deploy the unit at the selected location
        ActionManager.DoRequestDeployUnit(reinforcementVO, location, false);
    }

    public bool IsOpen()
    {
        return gameObject.activeSelf;
    }

    public void SelectFirstItem()
    {
        if (_firstItem != null)
        {
            SelectBufferItem(_firstItem);
        }
    }

    public void Open()
    {
        if (IsOpen()) { return; }

        // clear and repopulate list
        PopulateUnitList();

        // activate the core
        gameObject.SetActive(true);

        if (_selectedItem != null)
        {
            _selectedItem.Deselect();
        }

        // select the first item
        SelectFirstItem();
    }

    /// <summary>
    /// Without forceClose the scenario may keep the bar open.
    /// </summary>
    public void Close(bool forceClose = false)
    {
        // only close if scenario can be stopped
        if (forceClose || ScenarioManager.CanCloseAttackBuffer())
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Listeners are added here and the object is hidden at once, so Open is what first shows it.
    /// </summary>
    public void Awake()
    {
        _itemLookup = new Dictionary<string, AttackBufferItem>();

        squadSizeText.text = L.S("uiSquadSize");

        // listen for battle events
        EventManager.event_ScenarioEvent += OnScenarioEvent;
        EventManager.event_TransporterRemoved += OnTransporterRemoved;
        EventManager.event_TransporterAdded += OnTransporterAdded;

        UIManager.SetOnClick(backgroundButton, (Button button) =>
		{
			if (_selectedItem != null)
			{
				_selectedItem.Deselect();
			}

			_selectedItem = null;
		});

        gameObject.SetActive(false);
    }
}
