/*
 * Drives a form that either creates a new clan or edits an existing one, keeping the chosen icon,
 * region and join policy as indexes and copying them into a ClanVO only when the main button is
 * pressed. SetCreateState or SetEditState wires that button and calls Initialise, which loads the
 * region list, builds the icon grid, sets headings, wires the arrow buttons and waits for setup
 * data to apply length limits and the creation cost. UpdateCreateState or UpdateEditState must
 * then run to reset or fill the fields, and both use the region list and icon grid that Initialise
 * builds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class ClanEditUI : BaseUI {

  [Header("Field Headings")]
  public Text nameText;
  public Text descriptionText;
  public Text clanIconText;
  public Text joinText;
  public Text regionText;

  [Header("Text Input")]
  public InputField nameInputText;
  public InputField descriptionInputText;

  [Header("Icon Selection")]
  public StateToggle iconSelectToggle;
  public Button iconSelectBackButton;
  public LayoutGroup iconSelectGrid;
  public IconSelectItem iconSelectItem;

  [Space(5)]
  public Image clanIcon;
  public Button clanIconSelectButton;
  public Text clanIconSelectText;

  [Header("Region Select")]
  public Image regionIcon;
  public Text regionDisplayText;
  public Button regionLeft;
  public Button regionRight;

  [Header("Join Policy")]
  public Text joinTypeText;
  public Button joinTypeLeft;
  public Button joinTypeRight;
  
  [Header("Create Button")]
  public Button createButton;
  public Image createButtonResource;
  public Text createButtonCost;

  // Internal references
  private bool _isCreation;
  
  // The real data
  private ClanVO _details;
  
  /// <summary>
  /// Index into the three join policies, 0 open, 1 by request and 2 closed, which UpdateJoinType
  /// turns into _canJoin and _requestJoin.
  /// </summary>
  private int _joinTypeIndex;
  private bool _canJoin;
  private bool _requestJoin;
  
  /// <summary>
  /// Index into _regionIdList; an out-of-range value is shown as no region and saved as an empty
  /// id.
  /// </summary>
  private int _regionIndex;
  private List<string> _regionIdList;
  
  /// <summary>
  /// Index of the chosen clan icon, which is also the number stored in the clan's icon field.
  /// </summary>
  private int _iconIndex;
  private List<IconSelectItem> _selectionIcons;

  /// <summary>
  /// Raised when the icon picker opens or closes so the owner can react; each is checked for
  /// listeners before it is raised.
  /// </summary>
  public event ReturnVoid OnShowIconScreen;
  public event ReturnVoid OnHideIconScreen;

  public void SetCreateState() {
    _isCreation = true;

    UIManager.SetOnClick(createButton, (crt) => {
      OnCreateClick();
    });
    
    Initialise();
  }
  
  public void SetEditState() {
    // Set up the Create/Edit button for Editing
    createButtonCost.text = L.S("uiClanSaveText");
    // Editing has no cost, so the cost icon is hidden and the cost text becomes the save label.
    createButtonResource.gameObject.SetActive(false);

    UIManager.SetOnClick(createButton, (crt) => {
      OnEditClick();
    });
    
    Initialise();
  }
  
  private void Initialise() {
    _regionIndex = 0;
    _regionIdList = InterfaceController.GetClanRegionList();

    PopulateIconScreen();
    
    // Initialise all texts
    Langify(nameText, "uiClanName", false);
    Langify(descriptionText, "uiClanDescription", false);
    Langify(clanIconText, "uiClanIcon", false);
    Langify(clanIconSelectText, "uiClanIconSelectText", false);
    Langify(joinText, "uiClanJoinPolicy", false);
    Langify(regionText, "uiClanRegion", false);

    UIManager.SetOnClick(joinTypeLeft, (jnlft) => {
      OnJoinTypeLeft();
    });
    
    UIManager.SetOnClick(joinTypeRight, (jnrght) => {
      OnJoinTypeRight();
    });
    
    UIManager.SetOnClick(regionLeft, (rgnlft) => {
      OnRegionLeft();
    });
    
    UIManager.SetOnClick(regionRight, (rgnrght) => {
      OnRegionRight();
    });
    
    UIManager.SetOnClick(clanIconSelectButton, (ico) => {
      OnShowIconSelect();
    });

    UIManager.SetOnClick(iconSelectBackButton, (bck) => {
      OnBackClick();
    });
    
    // Length limits and the creation cost are applied when setup data arrives; OnGetSetupData
    // removes itself after the first SETUP_DATA event.
    EventManager.event_ScenarioEvent += OnGetSetupData;
  }
  
  // -----------------------------------------------
  // Icon Create Functions
  // -----------------------------------------------
  private void UpdateSelectScreen() {
    for (int i = 0; i < _selectionIcons.Count; i++) {
      IconSelectItem item = _selectionIcons[i];
      // Marks as selected the one entry whose position matches _iconIndex; with an index past the
      // list none is marked.
      item.selectionState.Toggle(i == _iconIndex);
    }
  }

  private void PopulateIconScreen() {
    _selectionIcons = new List<IconSelectItem>();

    int i = 0;
    
    foreach (var sprite in InterfaceController.Instance.clanIcons) {
      // A sprite's position in clanIcons becomes its icon index, e.g. the third sprite is index 2.
      CreateIconForSelection(i++, sprite);
    }
  }

  private void CreateIconForSelection(int index, Sprite sprite) {
    IconSelectItem item = GetGridComponent<IconSelectItem>(iconSelectItem, iconSelectGrid);
    _selectionIcons.Add(item);
    
    item.icon.sprite = sprite;
    
    UIManager.SetOnClick(item.button, (btn) => {
      // index and sprite are captured per call, so each entry's click selects its own icon.
      OnSelectClanIcon(index, sprite);
    });
  }

  private void ClearIcons() {
    foreach (var item in _selectionIcons) {
      Destroy(item.gameObject);
    }

    _selectionIcons.Clear();
  }

  // -----------------------------------------------
  // State Toggles
  // -----------------------------------------------
  
  public void SetJoinText(Text textfield, bool canJoin, bool requestJoin) {
    // Closed wins over request: with canJoin false the cannot-join text is shown whatever
    // requestJoin holds.
    if (!canJoin) {
      Langify(textfield, "uiClanCannotJoin", false);
    } else {
      if (requestJoin) {
        Langify(textfield, "uiClanRequestJoin", false);
      } else {
        Langify(textfield, "uiClanCanJoin", false);
      }
    }
  }
  
  // -----------------------------------------------
  // DISPLAY UPDATES
  // -----------------------------------------------
  
  private void UpdateJoinType() {
    // A value outside 0 to 2 leaves both flags as they were and only refreshes the text.
    switch(_joinTypeIndex) {
    case 0:
      _canJoin = true;
      _requestJoin = false;
      break;
    case 1:
      _canJoin = true;
      _requestJoin = true;
      break;
    case 2:
      _canJoin = false;
      _requestJoin = false;
      break;
    }

    SetJoinText(joinTypeText, _canJoin, _requestJoin);
  }
  
  private void UpdateRegionDisplay() {
    // Any out-of-range index, such as 0 with an empty region list, shows the none text and the
    // icon looked up for an empty id.
    string id = _regionIndex >= 0 && _regionIndex < _regionIdList.Count ? _regionIdList[_regionIndex] : string.Empty;
    
    regionIcon.sprite = InterfaceController.GetClanRegionIcon(id);

    if (string.IsNullOrEmpty(id)) {
      Langify(regionDisplayText, "uiClanRegionNone", false);
    } else {
      Langify(regionDisplayText, "uiClanRegion_" + id, false);
    }
  }
  
  // -----------------------------------------------
  // LISTENER FUNCTIONS
  // -----------------------------------------------
  private void OnGetSetupData(string id, object data) {
    if (id == EventManager.SETUP_DATA) {
      nameInputText.characterLimit = GameManager.SetupData.clanNameMaxLength;
      descriptionInputText.characterLimit = GameManager.SetupData.clanDescriptionMaxLength;
      
      if (_isCreation) {
        createButtonCost.text = "" + GameManager.SetupData.clanCreateCost;
        createButtonResource.sprite = InterfaceController.GetResourceSmall(GameManager.SetupData.clanCreateCostResource);
      }
      
      EventManager.event_ScenarioEvent -= OnGetSetupData;
    }
  }

  // -----------------------------------------------
  // BUTTON FUNCTIONS
  // -----------------------------------------------
  
  private void OnJoinTypeLeft() {
    // Wraps around the three policies: stepping left from 0 goes to 2, and stepping right from 2
    // goes to 0.
    if (--_joinTypeIndex < 0) {
      _joinTypeIndex = 2;
    }
    
    UpdateJoinType();
  }
  
  private void OnJoinTypeRight() {
    if (++_joinTypeIndex > 2) {
      _joinTypeIndex = 0;
    }
    
    UpdateJoinType();
  }
  
  private void OnRegionLeft() {
    // Wraps like the join policy; with an empty list a left step gives -1 and a right step gives
    // 0, both shown as no region.
    if (--_regionIndex < 0) {
      _regionIndex = _regionIdList.Count - 1;
    }
    
    UpdateRegionDisplay();
  }
  
  private void OnRegionRight() {
    if (++_regionIndex >= _regionIdList.Count) {
      _regionIndex = 0;
    }

    UpdateRegionDisplay();
  }

  private void OnCreateClick() {
    // Without enough of the cost resource, the more-resource prompt is shown with this method
    // passed as its callback.
    if (!ResourceManager.HasResource(GameManager.SetupData.clanCreateCostResource, GameManager.SetupData.clanCreateCost)) {
      // Not enough resources to create the clan
      GameManager.UI.ShowMoreResource(GameManager.SetupData.clanCreateCostResource, GameManager.SetupData.clanCreateCost, OnCreateClick, false);
      return;
    }
    
    // Failed validation returns quietly; nothing is created and no message is shown here.
    if (ValidateDetails()) {
      GameManager.Clans.Create(_details);
    }
  }
  
  private void OnEditClick() {
    if (ValidateDetails()) {
      ActionManager.DoRequestUpdateClan(_details);
    }
  }

  private void OnBackClick() {
    iconSelectToggle.Toggle(false);

    if (OnHideIconScreen != null) {
      OnHideIconScreen();
    }
  }

  private void OnShowIconSelect() {
    iconSelectToggle.Toggle(true);

    if (OnShowIconScreen != null) {
      OnShowIconScreen();
    }
  }

  private void OnSelectClanIcon(int index) {
    // Looks the sprite up by index for callers that only know the index, such as the create and
    // edit resets.
    OnSelectClanIcon(index, InterfaceController.GetClanImage(index));
  }

  private void OnSelectClanIcon(int index, Sprite sprite) {
    _iconIndex = index;
    clanIcon.sprite = sprite;

    UpdateSelectScreen();
  }
  
  public void UpdateCreateState() {
    // A new ClanVO each time, so values from an earlier edit are not carried into a new clan.
    _details = new ClanVO();
    
    // Set up the default state of the UI
    nameInputText.text = string.Empty;
    descriptionInputText.text = string.Empty;
    
    // Default the UI to the first clan
    _iconIndex = 0;
    OnSelectClanIcon(0);
    
    // Default the UI to the default Map
    _regionIndex = 0;
    UpdateRegionDisplay();
    
    // Set up the default state of the UI
    _joinTypeIndex = 0;
    _canJoin = true;
    _requestJoin = false;
    
    UpdateJoinType();
    
    // The cost turns red when the player holds less than the creation cost, e.g. 50 held against a
    // cost of 100.
    createButtonCost.color =
      ResourceManager.GetResource(GameManager.SetupData.clanCreateCostResource) < GameManager.SetupData.clanCreateCost
        ? Color.red : Color.white;
  }

  public void UpdateEditState(ClanVO vo) {
    _details = vo;
    
    // Setup the UI
    nameInputText.text = vo.name;
    descriptionInputText.text = vo.description;

    _iconIndex = vo.icon;
    OnSelectClanIcon(_iconIndex);

    // IndexOf gives -1 for an unknown region id, which falls back to the first region.
    _regionIndex = _regionIdList.IndexOf(vo.regionId);
    
    if (_regionIndex < 0) { _regionIndex = 0; }
    
    UpdateRegionDisplay();

    // Reverse of UpdateJoinType's mapping; a closed clan is index 2 whatever requestJoin holds.
    if (!vo.canJoin) {
      _joinTypeIndex = 2;
    } else if (vo.requestJoin) {
      _joinTypeIndex = 1;
    } else {
      _joinTypeIndex = 0;
    }

    UpdateJoinType();
  }
  
  private bool ValidateDetails() {
    // Test the input details
    ClanVO data = GetDetails();
    
    // Only minimum lengths are checked here; the input fields' character limits, set in
    // OnGetSetupData, cap the maximum.
    if (data.name.Length < GameManager.SetupData.clanNameMinLength) {
      return false;
    } else if (data.description.Length < GameManager.SetupData.clanDescriptionMinLength) {
      return false;
    }
    
    // All valid
    return true;
  }
  
  private ClanVO GetDetails() {
    // Fill in all the details and send to server
    _details.maxMembers = GameManager.SetupData.clanMaxSize;
    _details.name = nameInputText.text;
    _details.description = descriptionInputText.text;
    _details.icon = _iconIndex;
    _details.canJoin = _canJoin;
    _details.requestJoin = _requestJoin;
    
    // An out-of-range region index saves an empty region id instead of throwing.
    if (_regionIndex < 0 || _regionIdList.Count <= _regionIndex) {
      _details.regionId = string.Empty;
    } else {
      _details.regionId = _regionIdList[_regionIndex];
    }
    
    return _details;
  }
}
