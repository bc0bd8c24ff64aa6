/*
 * Runs a storage silo on the grid. It registers the silo's capacity with the resource manager on
 * the local player's map, gives the silo a share of a total available amount in proportion to its
 * capacity, and shows loot-part visuals that scale and slide with how full it is.
 * CalculateAvailable stores availableResource and then calls UpdateLootParts, which reads it back
 * through GetAvailableAmount. AddCapacity and TakeCapacity share the didAddCapacity flag, so the
 * capacity is counted once and removed only after it was added. For a silo whose resource is
 * "population", the per-frame update shows a training timer and an auxiliary object while units
 * train.
 */
using System;
using DG.Tweening;
using UnityEngine;

//------------------------------------------------------------------------------
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.manager;
using com.raldaRex.dv8.vo;

//------------------------------------------------------------------------------
[AddComponentMenu("RaldaRex/Grid Objects/Silo")]
public class SiloObject : BuildableObject
{
    /// <summary>
    /// One visual tier of the silo, set in the inspector. It is shown while the upgrade level lies
    /// between minLevel and maxLevel inclusive and the fill ratio is at least minFilledPercent. Its
    /// scaleObject grows along scaleAxis and its translateObject slides toward translateFull as the
    /// silo fills.
    /// </summary>
    [System.Serializable]
    public class SiloLootPart
    {
        public int minLevel, maxLevel;
        [Range(0, 1)]
        public float minFilledPercent;
        public GameObject[] parts;
        public GameObject scaleObject;
        public Axis scaleAxis;
        public GameObject translateObject;
        public Vector3 translateFull;
        [HideInInspector]
        public Vector3 translateEmpty;
        [HideInInspector]
        public float fullScale = -1; // cached
        [NonSerialized]
        public bool translateEmptyCached;

        public SiloLootPart()
        {
            if (translateObject != null)
                translateEmpty = translateObject.transform.localPosition;
        }
    }

    [Header("Silo Settings")]
    public GameObject auxiliaryObject;
    public SiloLootPart[] lootParts;
    /// <summary>
    /// The amount this silo holds, or offers as loot when viewed by another player; only
    /// CalculateAvailable writes it.
    /// </summary>
    int availableResource;
    /// <summary>
    /// True while this silo's capacity is counted in ResourceManager; it keeps AddCapacity and
    /// TakeCapacity paired.
    /// </summary>
    bool didAddCapacity;
    /// <summary>
    /// Remembers that SiloObjectThink put up a training timer, so the timer is removed once when
    /// training stops.
    /// </summary>
    bool _didShowTrainTimer;

    //----------------------------------------------------------------------
    public void UpdateLootParts()
    {
        int upgradeLevel = GetUpgradeLevel();
        // Fill ratio of held amount to capacity; 250 of 1000 gives 0.25, so a part with
        // minFilledPercent 0.3 stays hidden.
        float filledPercent = (float)GetAvailableAmount() / (float)GetMaxCapacity();
        if (lootParts == null)
            return;

        foreach (SiloLootPart p in lootParts)
        {
            if (upgradeLevel >= p.minLevel && upgradeLevel <= p.maxLevel && filledPercent >= p.minFilledPercent)
            {
                foreach (GameObject go in p.parts)
                    go.SetActive(true);

                if (p.scaleObject != null)
                {
                    p.scaleObject.SetActive(true);

                    Transform t = p.scaleObject.transform;
                    Vector3 scale = t.localScale;
                    if (p.fullScale < 0)
                        p.fullScale = GameUtil.GetAxis(scale, p.scaleAxis);
                    // Only the chosen axis changes, to the full size times the ratio; a full scale
                    // of 2.0 at 0.25 fill gives 0.5.
                    t.localScale = GameUtil.SetAxis(scale, p.scaleAxis, p.fullScale * filledPercent);
                }

                if (p.translateObject != null)
                {
                    p.translateObject.SetActive(true);

                    // The rest position is captured once, before the first move, so the Lerp
                    // always starts from the original local position.
                    if (!p.translateEmptyCached)
                    {
                        p.translateEmpty = p.translateObject.transform.localPosition;
                        p.translateEmptyCached = true;
                    }

                    // A fill of 0 puts the object at translateEmpty and a fill of 1 at
                    // translateFull.
                    p.translateObject.transform.localPosition = Vector3.Lerp(p.translateEmpty, p.translateFull, filledPercent);
                }
            }
            else
            {
                // Parts outside their level range or below their fill threshold are all switched
                // off.
                if (p.scaleObject != null)
                    p.scaleObject.SetActive(false);

                if (p.translateObject != null)
                    p.translateObject.SetActive(false);

                foreach (GameObject go in p.parts)
                    go.SetActive(false);
            }
        }
    }

    //----------------------------------------------------------------------
    protected override void FromBuildingLevelVO(BuildingLevelVO vo)
    {
        // Order matters here: the old maximum is subtracted before capacityMax changes, and the
        // new maximum is added afterwards. Doing it in another order would subtract the wrong
        // amount.
        TakeCapacity();
        PlayerSilo.capacityMax = vo.siloCapacity;
        AddCapacity();
        base.FromBuildingLevelVO(vo);
    }

    //----------------------------------------------------------------------
    protected override void DoLootEffect(string resource, int amount)
    {
        GameManager.UI.ResourceCollectEffect(GetPositionFX(), resource, amount, GetMaxCapacity());
    }

    //----------------------------------------------------------------------
    protected override void OnSetDefaultLayer()
    {
        gameObject.layer = GridLayers.STRUCTURE;
        MeshRenderer[] childs = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mr in childs)
            mr.gameObject.layer = GridLayers.STRUCTURE;
    }

    //----------------------------------------------------------------------
    public override float OnGetTileSpacing(GridObject mover = null)
    {
        // spacing between core and hq
        if (mover.GetCoreId() == GetCoreId())
            return 0f;

        return 0f;
    }

    //----------------------------------------------------------------------
    public void CalculateAvailable(int totalAvailable, int totalCapacity)
    {
        // Ownership decides whether the silo keeps its full share or only a raid fraction of it.
        bool bLocalPlayers = IsLocalPlayers(false);
        // A zero or negative total sets 0 before any division takes place.
        if (totalAvailable <= 0)
        {
            availableResource = 0;
        }
        else
        {
            // Get capacity percentage
            float p = (float)GetMaxCapacity() / (float)totalCapacity;
            // Our available resource is the total available times our silos capacity percentage
            int q = Mathf.FloorToInt(totalAvailable * p);

            // A silo of 2000 capacity out of 8000 in total gets p = 0.25, so a total of 1000
            // available gives q = 250.
            if (bLocalPlayers || SingleplayerCampaign.IsLoaded())
            {
                availableResource = q;
            }
            else
            {
                // raid loot % * our silos available resource * loot multiplier set by the player
                float loot = q * GameManager.SetupData.siloLootPercentage;
                float lootMuliplier = GameManager.GetLootMultiplier(GameManager.GetUpgradeDependencyLevel(), MapManager.GetUpgradeDependencyLevel());
                // With q = 250, a loot percentage of 0.2 and a multiplier of 1.5, the silo offers
                // floor(250 × 0.2 × 1.5) = 75.
                availableResource = Mathf.FloorToInt(loot * lootMuliplier);
            }
        }

        // Every recalculation refreshes the visuals. A dead silo hides its tooltip, and a living
        // silo that belongs to another player shows it.
        UpdateLootParts();
        if (IsDead()) HideTooltip();
        else if (!bLocalPlayers) ShowTooltip();
    }

    //----------------------------------------------------------------------
    protected override bool OnCanShowTooltip()
    {
        // Population silos never show a tooltip, whoever owns them.
        if (GetResource() == "population")
            return false;

        // hide tooltip if viewing your own base
        if (IsLocalPlayers() && !SingleplayerCampaign.IsLoaded())
            return false;

        // hide tooltips if viewing ally base
        if (!IsLocalPlayers() && PlayerManager.IsInLocalAlliance(playerData.playerId))
            return false;

        return base.OnCanShowTooltip();
    }

    //----------------------------------------------------------------------
    protected override void OnInitialise()
    {
        // A silo still under construction adds no capacity yet; OnBuildComplete adds it later, and
        // didAddCapacity stops it being counted twice.
        if (!IsBuilding())
            AddCapacity();

        base.OnInitialise();
    }

    //----------------------------------------------------------------------
    protected override void OnBuildComplete()
    {
        base.OnBuildComplete();
        AddCapacity();
    }

    //----------------------------------------------------------------------
    public override int GetMaxHealth()
    {
        return PlayerSilo.healthMax;
    }

    //----------------------------------------------------------------------
    public override void OnSelected()
    {
        base.OnSelected();
    }//OnSelected

    //----------------------------------------------------------------------
    public override void OnUpdate()
    {
        // Only the population silo runs the training-timer logic.
        if (!IsResourceSilo())
            SiloObjectThink();

        base.OnUpdate();
    }

    //----------------------------------------------------------------------
    protected override void OnRevive()
    {
        ShowTooltip();
        
        base.OnRevive();
    }

    //----------------------------------------------------------------------
    protected override void OnKilled()
    {
        HideTooltip();
        
        base.OnKilled();
    }

    //----------------------------------------------------------------------
    public override string GetPortraitName()
    {
        return CoreSilo.GetPortraitName();
    }

    //----------------------------------------------------------------------
    public override string GetLargePortrait()
    {
        return CoreSilo.GetLargePortrait();
    }

    //----------------------------------------------------------------------
    public override string GetPortraitAtlas()
    {
        return "FactoryPortrait";
    }

    //----------------------------------------------------------------------
    public override bool OnShouldIgnoreSpacing()
    {
        return false;
    }

    //----------------------------------------------------------------------
    void SiloObjectThink()
    {
        // Fix to the Silo still showing the loading timer
        if (!initialised || PlayerSilo == null || !IsLocalPlayers())
            return;

        // auxiliary stuff
        int trainCount = GameManager.GetTrainingUnitCount();
        // When no units are training, any timer this silo showed is removed and the auxiliary
        // object is hidden.
        if (trainCount == 0)
        {
            if (_didShowTrainTimer)
            {
                RemoveTimeProgress();
                _didShowTrainTimer = false;
            }

            HideAuxiliary();
            return;
        }

        ShowAuxiliary();
        int totalTime = GameManager.GetFinalTrainDuration();
        int finishTime = GameManager.GetFinalTrainTime();
        // Despite its name, this is the time left until training finishes; a finish time of 500 at
        // time 420 gives 80.
        int elapsedTime = finishTime - GameManager.GetTime();
                
        // When the finish time has passed, the timer is removed, but the auxiliary object stays
        // shown because ShowAuxiliary has already run.
        if (elapsedTime <= 0)
        {
            RemoveTimeProgress();
            _didShowTrainTimer = false;
            return;
        }

        CreateTimeProgress(TimeProgressType.TRAIN, false);
        SetTimeProgress(totalTime, elapsedTime);
        ShowTimeProgress();

        _didShowTrainTimer = true;
    }

    //----------------------------------------------------------------------
    public void ShowAuxiliary()
    {
        // The activeSelf checks avoid calling SetActive when the object is already in the wanted
        // state.
        if (auxiliaryObject != null && !auxiliaryObject.activeSelf)
            auxiliaryObject.SetActive(true);
    }

    //----------------------------------------------------------------------
    public void HideAuxiliary()
    {
        if (auxiliaryObject != null && auxiliaryObject.activeSelf)
            auxiliaryObject.SetActive(false);
    }

    //----------------------------------------------------------------------
    public int GetMaxCapacity()
    {
        // The capacity is read from the player record, which FromBuildingLevelVO updates when the
        // level changes.
        return PlayerSilo.capacityMax;
    }

    //----------------------------------------------------------------------
    public bool IsResourceSilo()
    {
        // Any resource name other than "population" counts as a resource silo.
        return CoreSilo.resource != "population";
    }

    //----------------------------------------------------------------------
    public string GetResource()
    {
        return CoreSilo.resource;
    }

    //----------------------------------------------------------------------
    public void AddCapacity()
    {
        // Capacity is only counted on the local player's map; on other maps the flag stays false
        // and the totals are left alone.
        if (!didAddCapacity && MapManager.IsLocalPlayersMap())
        {
            ResourceManager.AddSiloCapacity(GetResource(), GetMaxCapacity());
            didAddCapacity = true;
        }
    }

    //----------------------------------------------------------------------
    public string GetAvailableString()
    {
        return GameUtil.ToShortAmountString(availableResource, "[fffac6]");
    }

    //----------------------------------------------------------------------
    public int GetAvailableAmount()
    {
        return availableResource;
    }

    //----------------------------------------------------------------------
    public void TakeCapacity(bool doUpdate = false)
    {
        if (MapManager.IsLocalPlayersMap() && didAddCapacity)
        {
            // Adds the negative of the capacity to undo an earlier AddCapacity.
            ResourceManager.AddSiloCapacity(GetResource(), -GetMaxCapacity());
            didAddCapacity = false;
        }
    }

    //----------------------------------------------------------------------
    public PlayerSiloVO PlayerSilo { get { return PlayerData as PlayerSiloVO; } }
    /// <summary>
    /// Both casts use "as", so each property returns null if the data is of another type.
    /// </summary>
    public SiloVO CoreSilo { get { return CoreData as SiloVO; } }
}//SiloObject
