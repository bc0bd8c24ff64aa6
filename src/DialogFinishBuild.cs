/*
 * Popup shown when every build slot is busy, offering to pay cash to finish one object that is
 * building or upgrading, or to buy an extra build slot. The static Show method scans the grid and
 * counts objects that are building or upgrading. If a slot is still free it returns true;
 * otherwise it creates the dialog and passes it the chosen object. The dialog must receive
 * SetUniqueId and SetData before Open, because Open starts a one-second fixed timer whose OnUpdate
 * reads _gridObject to refresh the finish price and rebind the finish button. A successful
 * "finishupgrade", "build" or "buybuildslot" response runs the caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class DialogFinishBuild : DialogPopup
{
    /// <summary>
    /// Show checks this key through IsShowing and will not open a second copy while one with this
    /// key is showing.
    /// </summary>
    public const string UNIQUE_ID = "FINISH_BUILD";

    private Text _finishPriceText;
    private Text _upgradePriceText;
    /// <summary>
    /// Caller's continuation. OnActionResponse and the finish hooks set it to null after running
    /// it.
    /// </summary>
    private ReturnVoid _onOkay;
    /// <summary>
    /// Chooses the cast that OnUpdate and OnFinishNow apply to _gridObject: UpgradableObject when
    /// true, BuildableObject otherwise.
    /// </summary>
    private bool _isUpgrade;
    private GridObject _gridObject;
    /// <summary>
    /// Created in Open, then removed and nulled in Close.
    /// </summary>
    private Timer _updateTimer;

    public override void Open()
    {
        // Subscribed here and removed in Close, so action responses reach this dialog only while
        // it is open.
        EventManager.event_ActionResponse += OnActionResponse;

        // SetData must already have run, because each tick of OnUpdate casts _gridObject and reads
        // its cost.
        _updateTimer = new Timer(1d, 0, OnUpdate, TimerType.FIXED);
        _updateTimer.Call();

        base.Open();
    }

    public override void Close()
    {
        EventManager.event_ActionResponse -= OnActionResponse;

        // The null check lets Close run when Open never started a timer, or when Close is called
        // twice.
        if (_updateTimer != null)
        {
            _updateTimer.Remove();
            _updateTimer = null;
        }

        base.Close();
    }

    private void OnActionResponse(string action, bool success, VOBase vo)
    {
        // Only the three actions this dialog can send are handled. A successful one with a pending
        // callback runs it once, clears it, and closes the dialog.
        if (action == "finishupgrade" || action == "build" || action == "buybuildslot")
        {
            if (success && _onOkay != null)
            {
                _onOkay();
                _onOkay = null;
                Close();
            }
        }
    }

    public void SetData(ReturnVoid onOkay, GridObject gridObject, bool isUpgrade)
    {
        _gridObject = gridObject;
        _isUpgrade = isUpgrade;
        _onOkay = onOkay;
        
        // The finish panel shows the chosen object's portrait and its name in upper case. The
        // image step is skipped when the path does not resolve.
        Image img = GameUtil.FindComponent<Image>(transform, "bg/finishBuilding/finishImage");
        if(img != null){
            img.sprite = InterfaceController.GetBuildingImage( gridObject.GetPortraitName() );
        }

        Langify("bg/finishBuilding/titleBg/finishTxt", gridObject.CoreData.GetName().ToUpper(), true);
    }

    public void Awake()
    {
        Button closeButton = GameUtil.FindComponent<Button>(transform, "bg/closeButton");
        if (closeButton != null)
        {
            UIManager.SetOnClick(closeButton, (button) =>
                                             {
                                                 Close();
                                             });
        }

        SetCloseDetector();

        string cash = "cash";

        // The slot button's handler and the red price colour are chosen once, from the cash held
        // at Awake time. Unlike the finish button, the timer never re-evaluates them.
        Button getSlotButton = GameUtil.FindComponent<Button>(transform, "bg/extraSlot/finishNowButton");
        _upgradePriceText = GameUtil.FindComponent<Text>(transform, "bg/extraSlot/finishNowButton/finishPriceTxt");
        if (getSlotButton != null)
        {
            if (ResourceManager.GetResource(cash) < GameManager.GetBuildSlotCost())
            {
                UIManager.SetOnClick(getSlotButton, (button) =>
                                                    {
                                                        OnNotEnoughCash(); 
                                                    });

                _upgradePriceText.color = Color.red;
            }
            else
            {
                UIManager.SetOnClick(getSlotButton, (button) =>
                                                    {
                                                        OnGetExtraSlot();
                                                    });
            }
        }

        Langify("bg/titleTxt", "uguiFinishBuildTitle");
        Langify("bg/contentTxt", "uguiFinishBuildDesc");
        Langify("bg/finishBuilding/descTxt", "uguiFinishBuildNowDesc");
        Langify("bg/finishBuilding/finishNowButton/finishTxt", "uguiFinishNow");       
        Langify("bg/extraSlot/descTxt", "uguiFinishBuildSlotDesc");
        Langify("bg/extraSlot/titleBg/finishTxt", "uguiFinishBuildExtraSlot");
        Langify("bg/extraSlot/finishNowButton/finishTxt", "uguiGetSlot");
        Langify("bg/extraSlot/finishNowButton/finishPriceTxt", GameManager.GetBuildSlotCost().ToString(), true);

        _finishPriceText = GameUtil.FindComponent<Text>(transform, "bg/finishBuilding/finishNowButton/finishPriceTxt");
    }

    /// <summary>
    /// Runs on every timer tick: it recomputes the finish cost, writes it to the price text and
    /// rebinds the finish button. Example: a cost of 250 with 200 cash turns the price red and
    /// sends the click to OnNotEnoughCash; with 300 cash the click goes to OnFinishNow.
    /// </summary>
    private void OnUpdate()
    {
        int cost = 0;
        string cash = "cash";

        if (_isUpgrade)
        {
            cost = (_gridObject as UpgradableObject).UpgradeCost();
        }
        else
        {
            cost = (_gridObject as BuildableObject).BuildCost();
        }

        _finishPriceText.text = cost.ToString();

        Button finishButton = GameUtil.FindComponent<Button>(transform, "bg/finishBuilding/finishNowButton");        
        if (finishButton != null)
        {
            if (ResourceManager.GetResource(cash) < cost)
            {
                _finishPriceText.color = Color.red;
                UIManager.SetOnClick(finishButton, (button) =>
                                                   {
                                                       OnNotEnoughCash(); 
                                                   });
            }
            else
            {
                UIManager.SetOnClick(finishButton, (button) =>
                                                   {
                                                       OnFinishNow(); 
                                                   });
            }
        }
    }

    /// <summary>
    /// Closes the upgrade item view if it is open, then this dialog, then opens the screen for
    /// buying more cash.
    /// </summary>
    private void OnNotEnoughCash()
    {
        if (InterfaceController.UpgradeItem.IsOpen())
        {
            InterfaceController.UpgradeItem.Close();
        }

        Close();
        GameManager.UI.ShowBuyMore("cash");
    }

    /// <summary>
    /// A response hook is added only when the request method returns true. The dialog then closes
    /// at once, which also unsubscribes OnActionResponse. From that point the hook alone runs
    /// _onOkay, when the server reports success.
    /// </summary>
    private void OnFinishNow()
    {
        if (_isUpgrade)
        {
            if (ActionManager.DoRequestUpgradeComplete(_gridObject as UpgradableObject, true))
            {
                ActionManager.AddResponseHook("finishupgrade", (success, vo) =>
                                                               {
                                                                   if (success && _onOkay != null)
                                                                   {
                                                                       _onOkay();
                                                                       _onOkay = null;
                                                                   }
                                                               });
            }

            Close();
        }
        else
        {
            BuildableObject building = _gridObject as BuildableObject;
            if (ActionManager.DoRequestCompleteBuild(building, building.BuildCost(), true))
            {
                ActionManager.AddResponseHook("build",
                                             (success, vo) =>
                                             {
                                                  if (success && _onOkay != null)
                                                  {
                                                      _onOkay();
                                                      _onOkay = null;
                                                  }
                                             });
            }

            Close();
        }
    }

    /// <summary>
    /// Follows the same pattern as OnFinishNow: it hooks the "buybuildslot" response only if the
    /// request was sent, then closes.
    /// </summary>
    private void OnGetExtraSlot()
    {
        if (ActionManager.DoRequestBuyBuildSlot())
        {
            ActionManager.AddResponseHook("buybuildslot", (success, vo) =>
                                                          {
                                                              if (success && _onOkay != null)
                                                              {
                                                                  _onOkay();
                                                              }
                                                          }); 
        }

        Close();
    }

    #region " Static Control "
    
    public static bool IsShowing()
    {
        return InterfaceController.Instance.IsShowingPopup(UNIQUE_ID);
    }

    /// <summary>
    /// Returns true when the caller can go ahead at once because a slot is free. It returns false
    /// when the dialog is already showing, a decision is pending, nothing can be offered, or the
    /// dialog was just opened; in that last case onOkay runs later, after a successful finish or
    /// slot purchase.
    /// </summary>
    public static bool Show(ReturnVoid onOkay = null)
    {
        if (IsShowing() || InterfaceController.Instance.HasDecision())
        {
            return false;
        }

        GridObject mostExpensive = null;
        // A value of -1 means no candidate has been picked yet.
        int numObjectsBuilding = 0, mostExpensiveCost = -1;
        bool upgradingMostExpensive = false;

        // Every building or upgrading object counts toward used slots. The object with the lowest
        // cost is kept as the candidate, and the flag records whether that cost came from an
        // upgrade. Example: a build costing 300 and an upgrade costing 120 give a count of 2 and
        // select the upgrade at 120.
        foreach (GridObject currentObject in MapManager.GetGridObjects())
        {
            BuildableObject currentBuilding = currentObject as BuildableObject;
            if (currentBuilding != null && currentBuilding.IsBuilding())
            {
                int buildCost = currentBuilding.BuildCost();

                if (mostExpensiveCost == -1 || buildCost < mostExpensiveCost)
                {
                    mostExpensiveCost = buildCost;
                    mostExpensive = currentObject;
                    upgradingMostExpensive = false;
                }

                numObjectsBuilding++;
            }

            // This check is independent of the build check, so an object that passes both is
            // counted twice.
            UpgradableObject currentUpgrade = currentObject as UpgradableObject;
            if (currentUpgrade != null && currentUpgrade.IsUpgrading(true))
            {
                int upgradeCost = currentUpgrade.UpgradeCost();

                if (mostExpensiveCost == -1 || upgradeCost < mostExpensiveCost)
                {
                    mostExpensiveCost = upgradeCost;
                    mostExpensive = currentObject;
                    upgradingMostExpensive = true;
                }

                numObjectsBuilding++;
            }
        }

        // Example: with BuildSlots at 3 and 2 objects busy, the caller proceeds without any
        // dialog.
        if (numObjectsBuilding < GameManager.BuildSlots)
        {
            return true;
        }

        // With no candidate and no slot left to buy, the dialog would offer nothing, so Show only
        // logs a warning.
        if (mostExpensive == null && GameManager.BuildSlots == GameManager.MaxBuildSlots)	
        {
            DBG.Warning(L.Log("DialogFinishBuild::Show", "No object found and no build slots to buy!"));
            return false;
        }

        InterfaceController IC = InterfaceController.Instance;
        // Order matters here: the unique id and the data are set before Open starts the price
        // timer.
        DialogFinishBuild dialog = GameObject.Instantiate(IC.prefabFinishBuild);
        dialog.SetUniqueId(UNIQUE_ID);
        dialog.SetData(onOkay, mostExpensive, upgradingMostExpensive);
        dialog.Open();

        return false;
    }

    #endregion
}
