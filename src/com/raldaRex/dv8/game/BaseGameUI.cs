using UnityEngine;
using System;
using System.Collections.Generic;

using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game
{
/*
 * BaseUI controls the layout of the entire client. UIManager implements the this
 * class and can be overridden to provide custom functionality for games.
 */
public class BaseGameUI {

  /// <summary>
  /// Keyed by colour name; filled by AddColors and the SetColor overloads, and read by GetColor,
  /// IsColor and GetColorList.
  /// </summary>
  private Dictionary<string, Color> colors;

  /*
   * Default constructor
   */
  public BaseGameUI() {
    // Created empty here, so every colour lookup returns white until AddColors or SetColor has
    // run.
    colors = new Dictionary<string, Color>();
  }

  /*
   * Highlights a region of the map by using a black border and a dark tint. A
   * text message can also be displayed showing 'info'.
   */
  public virtual void UpdateAlertBorder(string info, string spriteName) {}

  /*
   * Hides the border highlight after a call to UpdateAlertBorder
   */
  public virtual void HideAlertBorder() {}

  /*
   * Animates UI into visibility
   */
  public virtual void TransitionIn(ReturnVoid callback=null) {}

  /*
   * Animates UI out of visibility
   */
  public virtual void TransitionOut(ReturnVoid callback=null) {}

  /*
   * Is true if a transition animation is currently underway
   */
  public virtual bool IsTransitioning(){ return false; }

  /*
   * Updates the shop with new information from the remote server
   */
  public virtual void ProcessShopData(ShopDataVO vo) {}

  /*
   * Enables or disables main UI buttons
   */
  public virtual void EnableButtons(bool isEnabled) {}

  /*
   * Is true if the game is currently in it's loading screen state
   */
  public virtual bool IsLoadingScreen() { return false; }

  /*
   * Hide all the UI for a screenshot
   */
  public virtual void HideAllUI() {}

  /*
   * Show all the UI after a screenshot
   */
  public virtual void ShowAllUI() {}

  /*
   * Is true is allUI has been hidden for a screenshot
   */
  public virtual bool IsHidingAllUI() { return true; }

  /*
   * Sets a list of colors that can be used throughout the UI. This can be
   * overridden to provide custom functionality for styles.
   */
  public virtual void AddColors() {
    // Components are fractions from 0 to 1, and alpha defaults to 1 (opaque).
    SetColor("Orange", 1f, 0.79f, 0.39f);
    SetColor("LightGray", 0.8f, 0.8f, 0.8f);
    SetColor("TitleBlue", 0f, 0.2f, 0.4f);
    SetColor("DarkGreen", 0f, 0.4f, 0f);
    SetColor("DarkGray", 0.2f, 0.2f, 0.2f);
    SetColor("DarkRed", 0.66f, 0.15f, 0.15f);
    // The border colour is black.
    SetColor("GenericBorder", 0f, 0f, 0f);
    SetColor("Brown", 0.5f, 0.25f, 0f);
    // Given in the 0-255 scale; SetColor255 divides by 255, so 212 becomes about 0.83.
    SetColor255("LightGreen", 45, 212, 20);
  }

  /*
   * Initializes dependencies needed by the UIManager before any MonoBehaviours
   * must be initialized.
   */
  public virtual void Initialize() {}

  /*
   * Preload any assets that may take a while to load/configure before (but
   * cannot be loaded before the shared library has loaded)
   */
  public virtual void Precache() {}

  /*
   * Opens the GridObject icon bar at the bottom of the map screen.
   *
   *   gridObject : the object to be displayed
   */
  public virtual void ShowBottomBar(GridObject gridObject) {}

  /*
   * Is true if the object bar is open
   */
  public virtual bool IsBottomBarOpen() { return false; }

  /*
   * Closes the bottom object bar
   */
  public virtual void CloseBottomBar() {}

  /*
   * Shows the object bar in its 'selected' state
   */
  public virtual void ShowBottomBarSelected() {}

  /*
   * Is true if the defend buffer is currently shown
   */
  public virtual bool IsDefendBufferOpen() { return false; }

  /*
   * Shows or hides the defend buffer. The buffer is usually opened by clicking
   * on invididual spawn pads
   */
  public virtual void SetDefendBufferOpen(bool isOpen, SpawnPadObject spawnPad=null) {}

  /*
   * Called directly after the defendbuffer gets changed to trigger
   * changes in ui
   */
  public virtual void DefendBufferFull(UnitVO unit) {}

  /*
   * Is true if the attack buffer is currently open
   */
  public virtual bool IsAttackBufferOpen() { return false; }

  /*
   * Shows or hides the attack buffers, which are normally opened by tapping
   * anywhere on the battle grid.
   *
   *   isOpen   : should the buffers be open, otherwise closed
   *   forceClose : forces the buffers to close without checking if they are
   *                already open
   */
  public virtual void SetAttackBufferOpen(bool isOpen, bool forceClose=false) {}

  /*
   * Selects the given cell in the attack bar. This function is called whenever
   * the player touches inside the battle grid.
   *
   *   position : the position (in grid cells) to be highlighted
   */
  public virtual void SelectAttackBufferPos(Vector2 position) {}

  /*
   * Creates the main screen, which is the first UI screen displayed on launch
   */
  public virtual void CreateMainScreen() {}

  /*
   * Is true if the main screen is currently visible
   */
  public virtual bool IsMainScreenVisible() { return true; }

  /*
   * Hides the main screen
   */
  public virtual void HideMainScreen() {}

  /*
   * Shows the main screen
   */
  public virtual void ShowMainScreen() {}

  /*
   * Updates the info on the main screen, should be called whenever there is a
   * change to the player's data
   */
  public virtual void RefreshMainScreen() {}     

  /*
   * Sets the latency bar to match the current connection to the remote server.
   * This is usually called from a recurring timer.
   */
  public virtual void UpdateLatency() {} 

  /*
   * Shows a hint for a player mission
   *
   *   task   : the mission to use when creating the hint
   */
  public virtual void ShowMissionHint(Task task) {}      

  /*
   * Shows the hint for player training
   *
   *   unit   : the player unit to display hints based on
   */
  public virtual void ShowTrainingHint(PlayerUnitVO unit) {}

  /*
   * Sets the text shown below the main text on the loading screen
   */
  public virtual void SetScreenMessage(string text) {}

  /*
   * Set a screen message
   *
   *   type   : the id of the message, in order to prevent duplicated messages
   *            being shown
   *   text   : the text to display in the message bar
   *   expires: duration until the text disappears, 0 means no expire time
   */
  public virtual void SetScreenMessage(ScreenMessageType type, string text, int expireTime=0, bool showImmediately=false) {}

  /// <summary>
  /// Removes the message that was set for this type, the same id SetScreenMessage uses to avoid
  /// duplicates.
  /// </summary>
  public virtual void RemoveScreenMessage(ScreenMessageType type) {}

  /*
   * Show a messasge about the battle before the battle timer is shown. This
   * should be implemented to give information relevant to the vantage mode
   * being played.
   */
  public virtual void ShowBattleMessage(string type) {}

  /*
   * Sets the amount of time currently needed to wait before the battle starts
   * as set by a recurring timer
   */
  public virtual void SetEncounterTimeToStart(int time) {}

  /*
   * Updates the left sidebar resources on the main screen
   */
  public virtual void UpdateMainscreenResources() {}

  /*
   * Shows a medal/star effect going to the Medals resource
   *
   *   worldPosition  : the location to animate from
   *   starType       : 0 = bronze, 1 = silver, 2 = gold
   */  
  public virtual void MedalAwardedEffect(Vector3 worldPosition, int starType=0) {}

  /*
   * Floats the amount collected from an object towards the position of the
   * relevant counter on the main screen. The duration of the countup animation
   * is relative to magnitude of the difference between the old amount and the
   * new amount.
   *
   *   position  : the position (on the screen) to animate from
   *   resource  : the name of the resource collected
   *   amount    : the total amount collected
   *   max       : the maximum amount that could have been collected
   */
  public virtual void ResourceCollectEffect(Vector3 position, string resource, int amount, int max=0) {}

  /*
   * Displays a resource upgrade animation, should always reflect the total
   * amount of the specified resource currently available to the player.
   */
  public virtual void ResourceUpdateEffect(string resource, int oldAmount, int newAmount) {}

  /*
   * Sets the amount of time before the next crate spawns
   */
  public virtual void SetCrateSpawnTime(int time) {}

  /*
   * Hides the timer shown during battles displaying the remaining duration of
   * an assault
   */
  public virtual void HideBattleTimer(PlayerAttackInfoVO info=null) {}

  /*
   * Shows the timer showing the remaining time of a particular attack, or
   * updates the remaining time if it's already shown.
   *
   *   info       : the attack being updated (used to updates stats)
   *   endTime    : the endTime of the current attack
   *   forceUpdate: forces the UI to be refreshed
   */
  public virtual void ShowBattleTimer(PlayerAttackInfoVO info, int endTime, bool forceUpdate=false) {}

  /*
   * Adds a specified amount of time to the battle timer display and animates
   * the value being added.
   *
   *   amount     : the number of seconds to add, which can be positive or
   *                negative (although numbers less than 0 will probablt not
   *                work).
   *   fromObject : the object granting this bonus (such as danger
   *                zone bonus).
   */
  public virtual void BattleTimerAddTime(int amount, GridObject fromObject=null) {}

  /*
   * Is true if the objectives window is open
   */
  public virtual bool IsObjectivesOpen() { return false; }
    
  /*
   * Opens or closes the Objectives window, which displays the players
   * objectives at the beginning of an attack.
   *
   *   isOpen   : if true the window should open, otherwise close
   */
  public virtual void ShowObjectives(bool isOpen) {}

  /*
   * Sets the status icon in the player profile dialog
   */
  public virtual void UpdatePlayerOnline(string playerId, bool isOnline) {}

  /*
   * Toggles the UI for the scout time left
   */
  public virtual void ShowScoutTimer(bool isOpen, float time=0) {}

  /*
   * Sets the latest news story to use with the news button
   */
  public virtual void SetCurrentNews(List<NewsStoryVO> stories) {}

  /*
   * Opens or closes the news page
   */
  public virtual void ShowNewsDialog(bool show) {}

  /*
   * Closes all dialogs currently open
   */
  public virtual void CloseAllDialogs() {}

  /*
   * Shows a callback to verify the player wishes to spend the given amount of
   * cash to perform an action.
   *
   *   cash     : the amount to deduct if the function returns true,
   *   callback : a method to call if the user accepts
   *   text     : a string to load, with %s for the number of cash to spend
   */
  public virtual void ConfirmSpendCash(int cash, ReturnVoid callback, string text=null) {}
  
  /*
   * Shows a dialog asking the user to confirm they wish to activate the
   * facebook function, such as a bonus or a request
   */
  public virtual void ShowFacebookConfirm(ReturnVoid onOkay, ReturnVoid onClose) {}

  /*
   * Shows the info panel for selected grid objects
   *
   *   vo       : the core game data for the object
   *   gridObject : the actual game object to show info for
   */
  public virtual void ShowObjectInfo(GridObjectVO vo, GridObject gridObject=null) {}

  /*
   * Opens the device store to repair all objects (in the left sidebar)
   */
  public virtual void OpenRepairAll() {}

  /*
   * Opens the device store to shields (in the left sidebard)
   */
  public virtual void OpenStoreShields() {}

  /*
   * Opens the device store to supplies (in the left sidebar)
   */
  public virtual void OpenStoreSupplies() {}

  /*
   * Opens the device store to cash (in the left sidebar)
   */
  public virtual void OpenStoreCash() {}

  /*
   * Opens the pop-up dialog with the avatar name dialog
   */
  public virtual void OpenNameAvatarDialog() {}

  /*
   * Opens the pop-up upgrade info for the selected object
   *
   *   vo       : the level data to use to popupluate the info dialog
   *   gridObject : the object to upgrade
   */
  public virtual void ShowUpgradeInfo(BuildingLevelVO vo, GridObject gridObject) {}

  /*
   * Opens or closes the training/deploy popup dialog
   */
  public virtual void ShowTrainingDialog(bool isOpen) {}

  /*
   * Opens or closes the avatar settings popup dialog
   */
  public virtual void ShowAvatarSettings(bool isOpen) {}

  /*
   * Opens the alliance window to change the current alliance
   */
  public virtual void OpenAllianceChange() {}

  /*
   * Opens or closes the building slots popup dialog
   */
  public virtual void ShowBuildingSlots(bool isOpen) {}

  /*
   * Opens or closes the mission info dialog
   */
  public virtual void ShowMissionsDialog(bool isOpen) {}

  /*
   * Is true if post-attack battle summary window is currently open
   */
  public virtual bool IsAttackSummaryOpen() { return false; }

  /*
   * Opens or closes the main settings dialog
   */
  public virtual void ShowSettingsDialog(bool isOpen) {}

  /*
   * Opens or closes the battle dialog
   */
  public virtual void ShowBattleDialog(bool isOpen) {}

  /*
   * Opens or closes the list of attacks against the player base
   */
  public virtual void ShowAttackLog(bool isOpen) {}

  /*
   * Opens or closes the scoreboard window
   */
  public virtual void ShowLeaderboard(bool isOpen) {}

  /*
   * Opens the ability upgrade window
   */
  public virtual void ShowAbilities() {}

  /*
   * Opens the unit upgrade window
   */
  public virtual void ShowUnitUpgrades() {}

  /*
   * Called at the resolution of an attack, in order to give the player
   * specific information about their attempt.
   */
  public virtual void ShowAttackSummary(bool hasAttacked, bool showMedals=true, bool showRepelled=false) {}

  /*
   * Opens the device shop
   */
  public virtual void ShowShopScreen() {}

  /*
   * Opens the campaign win popup dialog
   */
  public virtual void ShowCampaignWin() {}

  /*
   * Opens the level up window, showing details of all objects and units
   * unlocked
   */
  public virtual void ShowLevelUp() {}

  /*
   * Updates the lists of possible targets for the object bar deployment icon
   */
  public virtual void UpdateTargetLists() {}

  /*
   * Opens the buy more resource window
   */
  public virtual void ShowBuyMore(string resource) {}

  /*
   * Updates the advertising button during random occasions where the game might
   * show an ad
   */
  public virtual void UpdateAdvertButton() {}

  /*
   * Sets the player alliance details
   */
  public virtual void SetLocalAlliance(AllianceDataVO allianceData) {}

  /*
   * To be called from game logic when a new avatar item is unlocked
   */
  public virtual void OnBuyAvatarItem(AvatarItemVO coreData) {} 

  /*
   * Sets the player avatar name on the main screen
   */
  public virtual void SetAvatarName(string name) {}
    
  /*
   * Sets the player avatar based on the existing customization
   */
  public virtual void SetAvatar(AvatarObject avatar) {}
    
  /*
   * Specifically requests the given avatar to change isn't accordance with the
   * given avatar item.
   */
  public virtual void EquipAvatarItem(AvatarItemVO itemData) {} 

  /*
   * Shows an animating GameObject with a DBG console to tell the player what
   * the game is doing behind-the-scenes
   */
  public virtual void ShowLoadingScreen(bool isVisible) {}

  /*
   * Updates the loading screen text
   */
  public virtual void SetLoadingText(string text, float progress=-1) {}

  /*
   * Opens the time extension dialog
   */
  public virtual void ShowExtendTimeDialog(ReturnVoid onExtendTime, ReturnVoid onClose) {}

  /*
   * Opens a unit unlocked dialog when new units are unlocked (store or world
   * level up). Returns true if there is a unit to show.
   *
   *   level: if -1 use world level, otherwise show unlocked army units for
   *          given level attack summary.
   */
  public virtual bool ShowUnitUnlockedDialog(int level) { return false; }

  /*
   * Shows the exclusive currency bundle ending in 30 min dialog
   */
  public virtual void ShowBundleDialog(CurrencyItemVO bundle) {} 

  /*
   * Informs the player they have been banned by disconnecting them
   */
  public virtual void ShowUserBanned() {
    // In this base class PopupDisconnect is empty, so nothing shows unless a subclass overrides
    // it.
    PopupDisconnect("User banned");
  }

  /*
   * Informs the player the server is currently under maintenance
   */
  public virtual void ShowServerMaintenance() {}

  /*
   * Shows a loading screen to indicate the device is attempting to connect to
   * the internet
   */
  public virtual void ShowReconnectDialog(bool show){}

  /*
   * Opens an popup to warn the player they are rejoining an attack that has
   * already been rejoined on another device/account
   */
  public virtual void PopupLeaveBattle(ReturnVoid callback=null) {}

  /*
   * Opens an popup asking the player to confirm they are leaving a clan.
   */
  public virtual void PopupLeaveClan(ReturnVoid callback=null) {}

  /*
  * Opens a popop indicating a popup has opened to pay in order to instantly
  * finish a build process
  */
  public virtual bool PopupFinishBuild(ReturnVoid callback=null) { return true; }

  /*
   * Returns true if the specified popup is currently shown
   */
  public virtual bool IsPopupActive(string id) { return false; }

  /*
   * Shows a generic popup given title and message. Allows string parsing as
   * well.
   */
  public virtual void ShowGenericPopup(string title, string text, string uniqueId=null, bool mustDecide=false) {}

  /*
   * Shows the buy more popup for a specific resource, with an optional amount
   * of the resource already deducted by the initiator that will need to be
   * refunded if the player decides not to buy more.
   * 
   * resource is a string name of the object to identify which resource,
   */
  public virtual void ShowMoreResource(string resource, int amount=-1, ReturnVoid onBuyResource=null, bool useNearest=false) {}

  /*
   * Opens a popup notifying the player to upate if between a certain time
   */
  public virtual void PopupUpdate(bool forcedUpdate=false) {}

  /*
   * Opens a popup to inform the player they cannot buy a certain object until
   * their headquarters reaches a certain level
   */
  public virtual void PopupMinHQ(int minLevel) {}

  /*
   * Opens a popup to warn the player they are attempting to quit the game
   */
  public virtual void PopupQuit() {}

  /*
   * Opens a popup to warn the player they cannot move a selected unit to a
   * location already occupied by another unit
   */
  public virtual void PopupUnitHere() {}

  /*
   * Opens a popup to warn the player they may lose units before they confirm
   * they wish to launch an attack.
   */
  public virtual void PopupLoseUnitsWarning(ReturnVoid callback) {}

  /*
   * Opens a popup to confirm with the player if they wish to cancel a shield
   */
  public virtual void PopupDisableShield(OnActionReturn callback=null) {} 

  /*
   * Opens a popup to confirm with the player if they wish to spend premium to
   * activate alert mode
   */
  public virtual void PopupBuyAlertMode() {} 

  /*
   * Opens a popup to inform the player there is no room on the base to place an
   * item (when they have not selected a location on the map)
   */
  public virtual void PopupNoRoomForObject() {} 

  /*
   * Opens a popup to inform the player they are protected by a shield and so
   * cannot launch an attack from this base
   */
  public virtual void PopupBaseShielded() {}

  /*
   * Opens a popup to inform the player they have attempted to launch more units
   * than allowed in a regular base wave based attack.
   */
  public virtual void PopupMaxExceeded() {}

  /*
   * Opens a popup to inform the player they have attempted to launch units on
   * a player that is protected by a shield
   */
  public virtual void PopupUserShielded() {}

  /*
   * Opens a popup to inform the player of their own alliance members existence
   */
  public virtual void PopupAllyBase() {}

  /*
   * Opens a popup asking the player to confirm they wish to leave their base in
   * order to visit another player.
   */
  public virtual void PopupVisiting() {}

  /*
   * Opens a popup to inform the player they are available to attack
   */
  public virtual void PopupPassiveAlert() {}

  /*
   * Opens a popup telling the player they are on a low internet connection
   * (high ping)
   */
  public virtual void PopupLowPing() {}

  /*
   * Opens a popup telling the player they will be shutdown in a certain number
   * Of seconds and to complete whatever they are doing.
   */
  public virtual void PopupShutdown(int seconds) {}

  /*
   * Opens a popup telling the player the game is in maintenance mode
   */
  public virtual void PopupMaintenance() {}

  /*
   * Opens a popup telling the player they game can no longer continue due to
   * low memory on the device.
   */
  public virtual void PopupMinMemory() {}

  /*
   * Opens a popup letting the user know they have been disconnected.
   *
   *   reason:  a custom reason to display
   */
  public virtual void PopupDisconnect(string reason=null) {} 

  /*
   * Opens a popup to suggest the player can't afford some unit training and
   * should train some stormers instead.
   */
  public virtual void PopupTrainUnits(ReturnVoid callback=null) {}

  /*
   * Opens a popup to when something is putting the device under high load and
   * might cause issues during play. Gives the player a choice to return to the
   * launcher in order to quit other applications running in the background.
   */
  public virtual bool PopupLowPerformance(ReturnVoid callback=null) { return true; }

  /*
   * Clears any UI created specifically for the battlegrid and that must be
   * removed before reloading a map
   */
  public virtual void ClearMapUI() {} 

  /*
   * Adds a floating text above the given position
   */
  public virtual void AddFloatingText(Vector3 position, string resource, int amount) {}

  /*
   * Creates a floating text indicating a collect event with a particular
   * resource
   */
  public virtual void AddFloatingText(Vector3 position, string text, Color colour) {}

  /*
   * Removes any health UI from the object
   */
  public virtual void RemoveHealthBar(GridObject gridObject) {}

  /*
   * Adds a healthbar to be displayed above the given object
   *
   *   grdiObject : the object to display the health bar for
   */
  public virtual void CreateHealthBar(GridObject gridObject) {}

  /*
   * Updates the Image fill to correctly match the percentage of the healthbar
   *
   *   grdiObject : the object to display the health bar for
   *   fraction   : the percentage (0-i) of the health bar fill
   */
  public virtual void UpdateHealthBar(GridObject gridObject, float fraction) {}

  /*
   * Toggles the visibility of the health bar on the map. Only when the object
   * is damaged, or the player has created some conditional code to trigger
   * this event (such as preparing) on a particular device.
   *
   *   grdiObject    : the object to display the health bar for
   *   shouldShow    : if the healthbar should be shown or hidden
   *   isForced      : showing the healthbar regardless of it's current state
   */   
  public virtual void ShowHealthBar(GridObject gridObject, bool shouldShow, bool isForced) {}

  /*
   * Is true is the given healthbar has already been added
   */
  public virtual bool IsHealthBarValid(GridObject gridObject) { return false; }

  /*
   * Toggles the visibility of the object timer on the map
   */
  public virtual void ShowTimeProgress(GridObject gridObject, bool shouldShow) {}

  /*
   * Initialises a timer for the given object, placing it correctly on the map
   * Progress type is the type of time display (bar, or icon).
   */
  public virtual void CreateTimeProgress(GridObject gridObject, TimeProgressType type) {}

  /*
   * Removes a timer from the map
   *
   *   gridObject : the object to remove a timer for
   */
  public virtual void RemoveTimeProgress(GridObject gridObject) {} 

  /*
   * Updates the values/range of the progress bar for a given object. Must be
   * called before a timer is added to an object.
   */
  public virtual void SetTimeProgressValues(GridObject gridObject, int duration, int timeLeft) {}

  /*
   * Is true if the given objects has a currently existing timer being managed
   * by the UIManager.
   */
  public virtual bool IsTimeProgressValid(GridObject gridObject) { return false; }

  /*
   * Sets the type of time progress display for this object
   */
  public virtual void SetTimeProgressType(GridObject gridObject, TimeProgressType type) {}

  /*
   * Draws an empty placeholder tile on the map to indicate the selected object
   * has been picked up an can be moved to a new location.
   */
  public virtual void ShowMoveMode(GridObject gridObject, bool isPlaceMode=false) {}

  /*
   * Hides the empty placeholder tile when the selected object is no longer
   * being moved.
   */
  public virtual void HideMoveMode() {}

  /*
   * Moves the empty placeholder tile to make room for the currently selected
   * object being moved around the map
   */
  public virtual void UpdateMoveMode() {}

  /*
   * Creates a collect resource icon for a given object
   */
  public virtual void CreateCollectIcon(GridObject gridObject) {}

  /*
   * Removes the collect resource icon from an object
   */
  public virtual void RemoveCollectIcon(GridObject gridObject) {}

  /*
   * Is true if the given object already has a collect icon
   */
  public virtual bool HasCollectIcon(GridObject gridObbject) { return false; }

  /*
   * Toggles the visibility of a collect icon on a map object
   */
  public virtual void ShowCollectIcon(GridObject gridObject, bool shouldShow) {}

  /*
   * Is true if the given object has a valid tool tip attached
   */
  public virtual bool IsToolTipValid(GridObject gridObject) { return false; }

  /*
   * Toggles the visibility of a tool tip on a map object
   */
  public virtual void ShowToolTip(GridObject gridObject) {}

  /*
   * Sets the fade time for the tool tip
   */
  public virtual void SetToolTipFade(GridObject gridObject, float duration) {}

  /*
   * Removes the tool tip graphic / state from the object
   */
  public virtual void RemoveToolTip(GridObject gridObject) {}

  /*
   * Is true if the passed in object has a repair icon on the map.
   */
  public virtual bool HasRepairIcon(GridObject gridObject) { return true; }

  /*
   * Toggles the repair icon on for a given object
   */
  public virtual void ShowRepairIcon(GridObject gridObject) {}

  /*
   * Toggles the repair icon off for a given object
   */
  public virtual void HideRepairIcon(GridObject gridObject) {}
  
  /*
   * Toggles the deploy icon on for a given object
   */
  public virtual void ShowDeployIcon(GridObject gridObject) {}

  /*
   * Creates and shows the level icon for the given object
   */
  public virtual void CreateLevelIcon(GridObject gridObject) {}

  /*
   * Hides and removes the level icon for the given object
   */
  public virtual void RemoveLevelIcon(GridObject gridObject) {}

  /*
   * Draws an indicator over the map at the given location (position is a Unity
   * scene position) with a text label below the indicator. Used to denodate
   * important points of interest on a map (such as the player base, enemy bases
   * etc.
   */
  public virtual GameObject ShowMapIndicator(Vector3 position, string name) { return null; }

  /*
   * Returns a list of UI names found on the Main Screen that can be pointed to
   * by an arrow.
   */
  public virtual List<string> GetMainScreenTokens() { return null; }

  /*
   * Is true if the advisor currently visible
   */
  public virtual bool IsAdvisorActive() { return false; }

  /*
   * Create an advisor animation on the player's UI with specified text and
   * positioning.
   */
  public virtual void ShowAdvisor(UIManager.AdvisorSide side, string text, string sprite=null, bool isAlternate=false) {}

  /*
   * Removes the advisor from the screen
   */
  public virtual void RemoveAdvisor() {}

  /*
   * A method to call when an advisor is clicked/touched
   */
  public virtual void SetAdvisorCallback(ReturnVoid callback) {}
    
  /*
   * Displays a graphic pointer over part of the UI (out of the mapview) to
   * guide the player to a certain part of the UI.
   *
   *   uiToken : the name of the pointer to connet the pointer to
   *   offset  : the position offset from the point to draw the arrow with
   *   rotation: rotation in degrees
   *   image: if defined use this image instead of the default one
   */
  public virtual GameObject AddUIPointer(string uiToken, Vector2 offset, string image=null, float rotation=0) { return null; }

  /*
   * Displays a pointer over a UI object in the world at the given location
   */
  public virtual GameObject AddObjectPointer(GridObject target, float yValue, string image=null, float rotation=0) { return null; }

  /*
   * Displays a pointer at the desired world position
   */
  public virtual GameObject AddWorldPointer(Vector3 position, string image=null, float rotation=0) { return null; }

  /*
   * Removes a given pointer from the display (could be UI or World based)
   */
  public virtual void RemovePointer(GameObject pointer) {}
  
  /*
   * Removes all pointers in the UI. Intended to be called automatically by the
   * UIManager when the map is unloaded.
   */
   public virtual void RemoveAllPointers() {}

  /*
   * Shows or hides the onscreen pointer arrows.    
   */
  public virtual void TogglePointerVisibility(bool isVisible) {}

  /*
   * Is true if the ability bar is visible
   */
  public virtual bool IsAbilityBarOpen() { return false; }

  /*
   * Shows or hides the ability bar
   */
  public virtual void ShowAbilityBar(bool isShowing) {}

  /*
   * Displays the ability on the bottom ability bar as unlocked and ready to use
   * during a battle.
   *
   *   coreData   : the core data of the ability
   *   playerData : the player's data for the ability
   */
  public virtual void AbilityBarUnlock(AbilityVO coreData, PlayerAbilityVO playerData) {}

  /*
   * Removes the ability from the bottom ability bar.
   */
  public virtual void AbilityBarRemove(string coreId) {}

  /*
   * Indicates an item is disabled due to insufficient funds. It cannot be used
   * because it might exceed the available resource limit.
   */
  public virtual void AbilityBarDisable(AbilityVO vo) {}

  /*
   * Is true if the player visible game console log is currently being displayed
   */
  public virtual bool IsConsoleShowing() { return false; }

  /*
   * Shows or hides the game window, based on check box selection
   */
  public virtual void ShowConsoleWindow(bool show) {}

  /*
   * Clears the current log of messages shown in the console window
   */
	public virtual void ClearConsole() {}

	/*
	 * Print a progress message to show what the server is doing when an attack
   * begins
	 */
	public virtual void ConsoleLog(ConsoleLogType type, string text) {}

  /*
   * Adds a custom message to the log
   */
  public virtual void ConsoleAddLog(string text, Color colour) {}

  /*
   * Updates any game-play UI to show if territory claim related things are
   * active or not
   */
  public virtual void UpdateTerritoryControlAvailability() {}

  /*
   * Is true if the territory summary window is visible
   */
  public virtual bool IsTerritorySummaryOpen() { return false; }

  /*
   * Shows the territory battle summary
   */
  public virtual void ShowTerritorySummary(TerritoryBattleVO vo) {}

  /*
   * Hides the territory battle summary
   */
  public virtual void HideTerritorySummary() {}

  /*
   * Shows/hides the territory claim HUD
   */
  public virtual void ShowTerritoryControl(bool show) {}

  /*
   * Updates the territory list with data from the server
   */
  public virtual void UpdateTerritoryList(TerritoryControlVO vo) {}

  /*
   * Shows the UI showing which territory the player is currently controlling
   */
  public virtual void ShowTerritoryHud(TerritoryDataVO vo) {}

  /*
   * Hides the UI showing which territory the player is currently controlling
   */
  public virtual void HideTerritoryHud() {}

  /*
   * Updates the territory battle countdown expiry time
   */
  public virtual void SetTerritoryBattleTime(int expiryTime) {}

  /*
   * Updates the alliance claimed territory battle time HUD
   */
  public virtual void SetTerritoryAlliance(int allianceId) {}

  /*
   * Updates the current score
   */
  public virtual void SetTerritoryScore(int score) {}

  /*
   * Called as soon as the territory control UI has been loaded from the server
   */
  public virtual void OnTerritoryControlStart() {}

  /*
   * Called when the user exits the territory control mode
   */
  public virtual void OnTerritoryControlStop() {}

  /*
   * Is true if the clan dialog window is open
   */
  public virtual bool IsClanDialogShowing() { return false; }

  /*
   * Opens or closes the clan dialog window
   */
  public virtual void OpenClanDialog() {}

  /*
   * Closes the open clan info window
   */
  public virtual void CloseClanDialog() {}

  /*
   * Is true if the clan info window is currently open
   */
  public virtual bool IsClanInfoShowing() { return false; }

  /*
   * Opens or closes the clan info dialog
   */
  public virtual void OpenClanInfoDialog(ClanVO vo=null) {}

  /*
   * Closes the clan info window
   */
  public virtual void CloseClanInfoDialog() {}

  /*
   * Is true if the clan leaderboard window is currently open
   */
  public virtual bool IsClanLeaderboardShowing() { return false; }

  /*
   * Opens or closes the clan leaderboard dialog
   */
  public virtual void OpenClanLeaderboardDialog() {}

  /*
   * Closes the clan leaderboard window
   */
  public virtual void CloseClanLeaderboardDialog() {}

  /*
   * Opens or closes the clan request dialog
   */
  public virtual void OpenClanRequestDialog() {}

  /*
   * Shows the video ad button
   */
  public virtual void ShowVideoAdButton(bool showing) {}

  /*
   * Shows the dialog explaining the rules of a Video ad
   */
  public virtual void ShowPreVideoAdDialog(bool show) {}

  /*
   * Shows the dialog thanking the player for watching the video ad and granting
   * the reward.
   */
  public virtual void ShowPostVideoAdDialog(int reward) {}

  /*
   * Returns the color dictionary used by the the object builder to load colors
   * from.
   */
  public Dictionary<string, Color> GetColorList() { return colors; }

  /*
   * Is true is a color is already defined by this name
   */
  public bool IsColor(string name) { return colors.ContainsKey(name); }

	/*
	 * Returns the given color, or white if it does not exists.
	 */
	public Color GetColor(string name) {
    // A missing name gives white instead of throwing KeyNotFoundException.
    if (!colors.ContainsKey(name)) {
      return Color.white;
    }
    // Color is a value type, so the caller already gets its own copy; changing it never alters the
    // stored entry.
    Color col = colors[name];
    return new Color(col.r, col.g, col.b, col.a);
	}

	/*
	 * Sets the name of a particular color (as a percentage).
	 */
	public void SetColor(string name, float r, float g, float b, float a=1f) {
    // The indexer assignment adds a new name or replaces an existing one without throwing on
    // duplicates.
    colors[name] = new Color(r, g, b, a);
	}	

	/*
	 * Sets the name of a particular color (as a percentage).
	 */
	public void SetColor(string name, Color color) {
    // This overload stores the colour exactly as given, with no scaling.
    colors[name] = color;
	}	

	/*
	 * Sets the name of a particular color (as a standard 255 value).
	 */
	public void SetColor255(string name, float r, float g, float b, float a=255f) {
	  // The parameters are float, so the division is floating point; for example 45/255 is about
	  // 0.176. Alpha 255 becomes 1.
	  SetColor(name, r/255, g/255, b/255, a/255);
	}	
}

} // namespace
