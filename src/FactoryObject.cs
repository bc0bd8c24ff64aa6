/*
 * Runs a timed resource-producing building whose progress is worked out on demand from the player
 * record's start time, production time and maximum quantity, not kept as a running counter.
 * FactoryThink runs on each update. It periodically rescales the collect-part visuals and moves
 * the building from Working to IconReady once one percent of the time has passed, or to Completed
 * once full. ModifyState sends Completed and Working requests through the same two readiness
 * checks. Selecting the factory requests a collect, and DoCollectFX credits the resource, shows
 * floating text and hides the collect icon for a while.
 */
using UnityEngine;
using System;

using com.raldaRex.dv8;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;

[AddComponentMenu("RaldaRex/Grid Objects/Factory")]
public class FactoryObject : BuildableObject
{
	/// <summary>
	/// A group of visuals shown once the fill fraction reaches minCollectPercent; the optional
	/// scaleObject is stretched along scaleAxis in proportion to that fraction.
	/// </summary>
	[System.Serializable]
	public class FactoryCollectPart
	{
		[Range(0,1)]
		public float minCollectPercent;
		public GameObject[] parts;
		public GameObject scaleObject;
		public Axis scaleAxis;

		/// <summary>
		/// -1 means not yet captured: the first time the part is shown, its current local scale on
		/// the axis is stored and treated as the 100% size from then on.
		/// </summary>
		[HideInInspector]
		public float fullScale = -1;
	};

	[Header("Factory Settings")]
	public StateStruct iconReadyState;
    public StateStruct workingState;
    public FactoryCollectPart[] collectParts;
    public GameObject collectFX;

    /// <summary>
    /// Time.time until which CollectIconHidden reports true; set by HideCollectIcon.
    /// </summary>
    private float collectIconHideTime = 0;
    /// <summary>
    /// Earliest Time.time at which FactoryThink refreshes the collect parts again.
    /// </summary>
    private float nextUpdateCollectParts = 0;

	public void UpdateCollectParts()
	{
		// Fill fraction, e.g. max 200 and produced 50 gives 0.25, so a part with minCollectPercent
		// 0.2 shows and its scale object is a quarter of full size.
		float scale = (1.0f/GetQuantityMax()) * GetProduceAmount();

		if (collectParts == null) return;

		foreach (FactoryCollectPart part in collectParts)
		{
			if (scale >= part.minCollectPercent)
			{
				foreach(GameObject g in part.parts) { g.SetActive(true); }

				if (part.scaleObject != null)
				{
					part.scaleObject.SetActive(true);

					Transform scaleTransform = part.scaleObject.transform;
					Vector3 localScale = scaleTransform.localScale;

					// Capturing once matters: rescaling from the already scaled value each refresh
					// would shrink the object cumulatively.
					if (part.fullScale < 0)
						part.fullScale = localScale.GetAxis(part.scaleAxis);

					scaleTransform.localScale = localScale.SetAxis(part.scaleAxis, part.fullScale*scale);
				}
			}
			else 
			{
				if (part.scaleObject != null)
					part.scaleObject.SetActive(false);

				foreach(GameObject g in part.parts) { g.SetActive(false); }
			}
		}
	}

	public void DoCollectFX(string resource = "", int amount = 0)
	{
        // Without the effect prefab or an FX point, the method returns here, so no resource is
        // credited either.
        if (collectFX == null || FXPoint == null) return;

        GameObject.Instantiate(collectFX, FXPoint.transform.position, Quaternion.identity);

		if (IsLocalPlayers())
		{
			if (!string.IsNullOrEmpty(resource))
			{
                // Update Collect Icon
                HideCollectIcon(5);

                // The floating text shows the amount AddResource returns rather than the requested
                // amount.
                int addAmount = ResourceManager.AddResource(resource, amount);
                AddCollectText(resource, addAmount);
            }
		}
	}

	private void AddCollectText(string resource, int amount)
	{
        GameManager.UI.AddFloatingText(GetPositionFX(), resource, amount);
        
    }

	/// <summary>
	/// Falls back to the core definition's produced quantity when no player record is attached.
	/// </summary>
	public int GetQuantityMax()
	{
		if (PlayerFactory != null)
			return PlayerFactory.quantityMax;
		else
			return CoreFactory.producedResourceQuantity;
	}

	
	/// <summary>
	/// Amount grows linearly with elapsed time, is full once the window ends, then is scaled by the
	/// collect multiplier. Example: start 1000, production 600, max 120, at 1150 remain is 450,
	/// perc 150/600 = 0.25, amount 30, times 1.0 gives 30.
	/// </summary>
	public int GetProduceAmount (int timeStamp = -1)
	{
		if (PlayerFactory == null) return 0;

		if (timeStamp == -1)
				timeStamp = GameManager.GetTime();

		// Production Start Time
		int startTime 		= PlayerFactory.productionStartTime;
		int productionTime 	= PlayerFactory.productionTime;
		int endTime			= (startTime + productionTime);
		int remainTime		= (endTime - timeStamp);

		int amount = 0;
		// Reaching or passing the end time counts as full.
		if (remainTime <= 0)
			amount = PlayerFactory.quantityMax;
		else
		{
			float perc 	= (float)(productionTime - remainTime) / (float)productionTime;
			amount = Mathf.FloorToInt(perc * PlayerFactory.quantityMax);
		}


		return (Mathf.FloorToInt(amount*GameManager.FactoryCollectMultiplier()));
	}

	/// <summary>
	/// XP is the upgrade level scaled by the fraction produced, floored; half full at level 5 gives
	/// floor(2.5) = 2.
	/// </summary>
	public int GetCollectXP(int timeStamp = -1)
	{
		int collect = GetProduceAmount(timeStamp);
		float perc = (float)collect / (float)PlayerFactory.quantityMax;

		int xp = Mathf.FloorToInt(perc * PlayerFactory.upgradeLevel);
		
		return xp;
	}

	public string GetProduceName()
	{
        return ResourceManager.ResourceToName(CoreFactory.producedResource);
	}

    /// <summary>
    /// With bJustState the existing start time is kept so progress continues; otherwise the clock
    /// restarts at now, which makes GetProduceAmount return 0.
    /// </summary>
    public void ResetProduction(bool bJustState = false)
	{
        if (!bJustState)
            PlayerFactory.productionStartTime = GameManager.GetTime();

        SetState(BuildingState.Working);
    }

	/// <summary>
	/// Partial readiness needs one percent of productionTime, e.g. 600 s gives floor(6) = 6 s.
	/// </summary>
	public bool ReadyToCollect(bool fullCollection = false)
	{
		if (IsDead()) return false;
		if (IsBuilding()) return false;
		if (IsRepairing() || IsUpgrading()) return false;
		if (PlayerFactory == null || PlayerFactory.quantityMax == 0) return false;
		if (IsTutorialObject()) return false;

		int startTime 		= PlayerFactory.productionStartTime;
		int productionTime 	= PlayerFactory.productionTime; 

		if (!fullCollection)
		{ 
			productionTime = Mathf.FloorToInt(productionTime*0.01f);
		}

        return GameManager.GetTime() >= (startTime + productionTime);
	}

    /// <summary>
    /// Seconds until full, clamped to 0.
    /// </summary>
    public int GetCollectTimeLeft()
    {
        int startTime = PlayerFactory.productionStartTime;
        int productionTime = PlayerFactory.productionTime;
        int totalTime = startTime + productionTime ;
        int remainTime = totalTime - GameManager.GetTime();
        return Math.Max(remainTime, 0);
    }

    public string GetCollectTimeString()
    {
        int remainTime = GetCollectTimeLeft();
        if (remainTime <= 0)
        {
            return "00m 00s";
        }else
        {
            // TimeSpan.Minutes is only the minutes component, so 3725 s formats as 02m 05s.
            TimeSpan time = TimeSpan.FromSeconds(remainTime);
            return string.Format("{0:D2}m {1:D2}s", time.Minutes, time.Seconds);
        }
    }

	public string GetProduceType()
	{
		return CoreFactory.producedResource;
	}

	/// <summary>
	/// Null when the player data is not a PlayerFactoryVO.
	/// </summary>
	public PlayerFactoryVO PlayerFactory 
	{
		get { return PlayerData as PlayerFactoryVO; }
	}

	public FactoryVO CoreFactory
	{ 
		get { return CoreData as FactoryVO; }
	}

	/// <summary>
	/// Shown only on the local player's map and only when something has been produced; the icon is
	/// created lazily on first show.
	/// </summary>
	public void ShowCollectIcon()
	{
		if(!MapManager.IsLocalPlayersMap()) return;
		
		if(PlayerData == null) return;
		if(GetProduceAmount () == 0) return;

		if(!GameManager.UI.HasCollectIcon(this))
			GameManager.UI.CreateCollectIcon(this);

		GameManager.UI.ShowCollectIcon(this, true);
	}

	public bool CollectIconHidden()
	{
		return (Time.time < collectIconHideTime);
	}

	/// <summary>
	/// Has no effect unless an icon exists; delay sets how long CollectIconHidden stays true.
	/// </summary>
	public void HideCollectIcon(float delay = 0) 
	{
		if(GameManager.UI.HasCollectIcon(this))
		{
			collectIconHideTime = (Time.time + delay);
			GameManager.UI.ShowCollectIcon(this, false);
		}	
	}

	/// <summary>
	/// Base result Completed or Working is replaced by progress: full gives Completed, past one
	/// percent gives IconReady, otherwise Working. Other states pass through.
	/// </summary>
	public override BuildingState ModifyState(BuildingState state)
	{
		state = base.ModifyState(state);

        if (state == BuildingState.Completed || state == BuildingState.Working)
        {
            if (ReadyToCollect(true))
                return BuildingState.Completed;
            else if (ReadyToCollect(false))
                return BuildingState.IconReady;
            else
                return BuildingState.Working;
        }else
        {
            return state;
        }
    }
    
    /// <summary>
    /// Level stats are copied into the player record before the base handling runs.
    /// </summary>
    protected override void FromBuildingLevelVO (BuildingLevelVO vo)
    {
        PlayerFactory.quantityMax = vo.factoryQuantity;
        PlayerFactory.productionTime = vo.productionTime;
        base.FromBuildingLevelVO(vo);
    }

	/// <summary>
	/// Floored product of the produced amount, a loot multiplier built from both upgrade dependency
	/// levels, and the setup loot percentage.
	/// </summary>
	public int GetLootAvailble()
	{
        float multiplier = GameManager.GetLootMultiplier(GameManager.GetUpgradeDependencyLevel(), MapManager.GetUpgradeDependencyLevel());
        
        return Mathf.FloorToInt(GetProduceAmount() * multiplier * GameManager.SetupData.factoryLootPercentage);
    }

    protected override void DoLootEffect(string resource, int amount)
    {
        // Loot the factory would give if full, passed with the actual amount.
        int maxAmount = Mathf.FloorToInt(GetQuantityMax() * GameManager.SetupData.factoryLootPercentage);
        GameManager.UI.ResourceCollectEffect(GetPositionFX(), resource, amount, maxAmount);
    }

    public override string GetPortraitName()
	{
		return CoreFactory.GetPortraitName();
	}

	public override string GetLargePortrait()
	{
		return CoreFactory.GetLargePortrait();
	}

	public override string GetPortraitAtlas()
	{
        return "FactoryPortrait";
	}

	/// <summary>
	/// IconReady uses the working visuals when no icon-ready visuals are set; collect parts and the
	/// base display update for every state.
	/// </summary>
	public override void OnShowState(BuildingState state)
	{
		switch (state)
		{
			case BuildingState.Completed:
			{
                ShowCollectIcon();
				break;
			}
			case BuildingState.IconReady:
			{
                if(iconReadyState != null && iconReadyState.HasNormal())
                {
                    iconReadyState.Show(this);
                }else
                {
                    workingState.Show(this);
				}

                // Still needs to update the icon otherwise it won't know when it becomes disabled
                ShowCollectIcon();
                break;
			}
			case BuildingState.Working:
			{
                workingState.Show(this);                
				break;
			}
		}

        UpdateCollectParts();
        base.OnShowState(state);
    }

	public override void OnPurchased()
	{
		if( IsLocalPlayers() && GameManager.IsResearchDependency(this))
		{
            GameManager.SetResearchDependencyLevel(this);

        }

		base.OnPurchased();
    }

	/// <summary>
	/// The collect request is made whenever the factory is alive; base selection is skipped only
	/// when it was also ready and the request started.
	/// </summary>
	public override bool OnPreSelect()
	{
		if (!IsDead())
		{
			bool readyToCollect = ReadyToCollect ();
			bool startedCollecting = ActionManager.DoRequestFactoryCollect(this);
			if (readyToCollect && startedCollecting)
				return false;
		}

		return base.OnPreSelect();
	}

	public override float OnGetTileSpacing(GridObject mover = null)
	{
		// If a factory of same type is moving, don't tile!
		if (mover != null && mover.GetCoreId() == GetCoreId())
			return 0;

		return 0;
	}

    /// <summary>
    /// An upgrade restarts production from zero with the new level's stats already applied.
    /// </summary>
    protected override void OnUpgradeFinished()
    {
        ResetProduction(false);
        UpdateCollectParts();
        base.OnUpgradeFinished();
    }

	protected override void OnRepairFinished()
	{
		UpdateCollectParts();
		base.OnRepairFinished();
	}

	protected override void OnKilled()
	{
		int lootAvail	= GetLootAvailble();
		int prodTime	= PlayerFactory.productionTime;
		int quantMax	= GetQuantityMax();

		// Zero production time or zero max quantity leaves the start time unchanged.
		if(prodTime > 0 && quantMax > 0)
		{
			float percentProduced	= (prodTime/GetQuantityMax())*lootAvail;
			PlayerFactory.productionStartTime	= GameManager.GetTime() - Mathf.FloorToInt(percentProduced);
		}

		base.OnKilled();
	}

	public override void OnUpdate()
	{
		FactoryThink();
		base.OnUpdate();
	}

	protected override void OnRemoved(bool bClearingMap)
	{
        GameManager.UI.RemoveCollectIcon(this);
        base.OnRemoved(bClearingMap);
    }

	/// <summary>
	/// Puts the root and every object carrying a child MeshRenderer on the structure layer.
	/// </summary>
	protected override void OnSetDefaultLayer()
	{
		gameObject.layer = GridLayers.STRUCTURE;
		MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer mr in mrs)
		{
			mr.gameObject.layer = GridLayers.STRUCTURE;
		}
	}

	/// <summary>
	/// New player data refreshes the visuals and shows the icon once the one percent threshold has
	/// passed.
	/// </summary>
	protected override void OnSetPlayerData()
	{
		base.OnSetPlayerData();
		
		UpdateCollectParts();

		if (ReadyToCollect())
            ShowCollectIcon();
    }

    /// <summary>
    /// A finished build starts its first production cycle at the current time.
    /// </summary>
    protected override void OnBuildComplete()
    {
		ResetProduction(false);
		UpdateCollectParts();
    }

	/// <summary>
	/// The duplicate takes this building's current state.
	/// </summary>
	protected override void OnDuplicate (GridObject duplicate)
	{
		(duplicate as FactoryObject).SetState(buildingState);
	}

	public override int GetMaxHealth()
	{
		return PlayerFactory.healthMax;
	}

	public override bool OnShouldIgnoreSpacing()
	{
		return false;
	}

	/// <summary>
	/// Does nothing until the object is initialised.
	/// </summary>
	protected void FactoryThink()
	{
		if(!initialised)
			return;

		if(buildingState == BuildingState.Working || buildingState == BuildingState.IconReady || buildingState == BuildingState.Completed)
		{
			// Refresh interval is productionTime/1000 seconds, so 600 s gives 0.6 s; a zero
			// production time skips refreshing.
			if(Time.time >= nextUpdateCollectParts && PlayerFactory.productionTime > 0)
			{
				UpdateCollectParts();	
				
				// Make sure it's updated when the factory is full
				nextUpdateCollectParts = Time.time + (PlayerFactory.productionTime/1000f);
			}
		}

		// Readiness checks below run only from other states, such as Working.
		if (buildingState == BuildingState.Completed || buildingState == BuildingState.IconReady)
			return;

        // The full check comes first so a factory past both thresholds goes straight to Completed.
        if (ReadyToCollect(true))
        {
            SetState(BuildingState.Completed);
        }else if (ReadyToCollect())
        {
            SetState(BuildingState.IconReady);
        }
    }
}
