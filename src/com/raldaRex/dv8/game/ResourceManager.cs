/*
 * Keeps the player's string-keyed resources ("meat", "wood", "insects", "veg", "coins", "cash",
 * "infamy", "xp", "population") on GameManager.PlayerData and works out their caps, per-map limits
 * and display data. Gains and spends go through AddX or AddResource into TickResource. That method
 * caps the amount at level limit plus silo capacity, draws it from the current map's remaining
 * limit, and writes it through SetResource to a SetX method. TickResource then runs task checks,
 * raises UI and update events and uploads positive gains to the server. ServerUpdate raises
 * isNotRequest around the same path, so limits are not consumed and nothing is uploaded. The
 * static constructor seeds every silo key to 0. That first use already calls MapManager and
 * GameManager for the "population" key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.raldaRex.dv8.net;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game {
	public static class ResourceManager {
		/// <summary>
		/// Extra capacity per type that GetMaxX adds on top of the level limit. ResetSiloCapacity
		/// creates all six keys, and GetSiloCapacity logs an error and returns 0 for any other key.
		/// </summary>
		private static Dictionary<string, int> siloCapacity; // Resource limit through sillos only..
		/// <summary>
		/// Running per-type totals fed by AddToSession and SetSessionData and emptied by
		/// ResetSession. TickResource never writes here.
		/// </summary>
		private static Dictionary<string, int> sessionData;
		/// <summary>
		/// Amount of each type the current campaign map still allows, filled by SetLimits and drawn
		/// down by SubtractLimit. A type with no key is unlimited.
		/// </summary>
		private static Dictionary<string, int> limits;
		/// <summary>
		/// True only while ServerUpdate runs. TickResource then skips the map limit and the server
		/// upload.
		/// </summary>
		private static bool isNotRequest;
		
		static ResourceManager() {
			siloCapacity = new Dictionary<string, int>();
			sessionData = new Dictionary<string, int>();
			limits = new Dictionary<string, int>();
			
			ResetSiloCapacity();
		}

		/// <summary>
		/// Every SetX method clamps a negative amount to 0, writes one PlayerData field and raises
		/// OnResourceUpdated with its key. The pairs are: Hardware writes wood, Lucid writes
		/// insects, Ammo writes meat, Power writes veg and Infamy writes totalScorePoints.
		/// </summary>
		public static void SetHardware(int amount) {
			PlayerDataVO playerData = GameManager.PlayerData;
			playerData.wood = Math.Max(amount, 0);
			EventManager.OnResourceUpdated("wood");
		}
		
		public static void SetLucid(int amount) {
			PlayerDataVO playerData = GameManager.PlayerData;
			playerData.insects = Math.Max(amount, 0);
			EventManager.OnResourceUpdated("insects");
		}

		public static void SetAmmo(int amount) {
			PlayerDataVO playerData = GameManager.PlayerData;
			playerData.meat = Math.Max(amount, 0);
			EventManager.OnResourceUpdated("meat");
		}

		public static void SetCoins(int amount) {
			PlayerDataVO playerData = GameManager.PlayerData;
			playerData.coins = Math.Max(amount, 0);
			EventManager.OnResourceUpdated("coins");
		}

		public static void SetCash(int amount) {
			PlayerDataVO playerData = GameManager.PlayerData;
			playerData.cash = Math.Max(amount, 0);
			EventManager.OnResourceUpdated("cash");
		}

		public static void SetPower(int amount) {
			PlayerDataVO playerData = GameManager.PlayerData;
			playerData.veg = Math.Max(amount, 0);
			EventManager.OnResourceUpdated("veg");
		}

		public static void SetInfamy(int amount) {
			PlayerDataVO playerData = GameManager.PlayerData;
			playerData.totalScorePoints = Math.Max(amount, 0);
			EventManager.OnResourceUpdated("infamy");
		}

		/// <summary>
		/// Levels up at most once per call. Example: at level 3 with levelUpXP 100, setting XP 250
		/// gives level 4 and levelUpXP becomes level 4's numXp. If level 4 has no data, levelUpXP
		/// stays 100, so the next SetXP levels up again.
		/// </summary>
		public static void SetXP(int amount) {
			PlayerDataVO playerData = GameManager.PlayerData;
			playerData.XP = Math.Max(amount, 0);
			EventManager.OnResourceUpdated("xp");
			
			// Update level
			if(HasXP(playerData.levelUpXP)) {
				playerData.level++;
				LevelVO levelData = GameManager.GetLevelData(playerData.level);
				if(levelData != null) {
					playerData.levelUpXP = levelData.numXp;
				}
				
				// Broadcast level up event
				EventManager.OnScenarioEvent(EventManager.PLAYER_LEVEL_UP);
			}
		}
		
		/// <summary>
		/// Types not listed, "population" included, are ignored without any error.
		/// </summary>
		public static void SetResource(string type, int amount) {
			if(type == "meat") {
				ResourceManager.SetAmmo(amount);
			} else if(type == "wood") {
				ResourceManager.SetHardware(amount);
			} else if(type == "insects") {
				ResourceManager.SetLucid(amount);
			} else if(type == "veg") {
				ResourceManager.SetPower(amount);
			} else if(type == "coins") {
				ResourceManager.SetCoins(amount);
			} else if(type == "cash") {
				ResourceManager.SetCash(amount);
			} else if(type == "infamy") {
				ResourceManager.SetInfamy(amount);
			} else if(type == "xp") {
				ResourceManager.SetXP(amount);
			}
		}

		/// <summary>
		/// A negative amount lowers the tally. The first call for a type starts it at amount.
		/// </summary>
		public static void AddToSession(string type, int amount) {
			if(sessionData.ContainsKey(type)) {
				sessionData[type] += amount;
			} else {
				sessionData[type] = amount;
			}
		}

		/// <summary>
		/// Returns the amount actually applied, which may be smaller than requested. Example:
		/// current 90, max 100, limit 4, request 25. The cap cuts it to 10, the limit cuts it to 4,
		/// the limit falls to 0, the value becomes 94 and the method returns 4. A negative request
		/// skips both cuts, and SetX floors the stored value at 0 while the requested negative is
		/// still returned. Cash, xp and infamy have max -1, so they are never capped.
		/// </summary>
		public static int TickResource(string type, int amount) {
			if(string.IsNullOrEmpty(type)) {
				return 0;
			}

			int currentResource = ResourceManager.GetResource(type);
			int maxResource = ResourceManager.GetMaxResource(type);
			int futureResource = currentResource + amount;
			bool isServerUpdate = LocalServer.IsLoaded();

            // Adjust amount if max resource is reached..
            if (amount >= 0 && maxResource >= 0 && futureResource > maxResource)
            {
                // If the value already meets or exceeds the cap, for example after a silo shrank,
                // amount ends at 0 or below and nothing is added.
                amount = maxResource - currentResource;

                if(amount <= 0)
                {
                    return 0;
                }
            }

            // Local server testing? Return 0 and ignore the update..
            if (isServerUpdate && LocalServer.FalseResources)
            {
                return 0;
            }
			
			// Limit resource?
			int limit = ResourceManager.GetLimit(type);
			// Only positive gains draw from the limit, and only when a limit exists and
			// ServerUpdate is not running. A limit of 0 rejects the gain, and a smaller limit
			// trims it.
			if(amount > 0 && limit != -1 && !ResourceManager.isNotRequest) {
				
				// Adjust amount..if running out..
				if(limit == 0) {
					return 0;
				} else if(amount > limit) {
					amount = limit;
				}
				
				ResourceManager.SubtractLimit(type, amount);
			}
			
			// Writes through the dispatcher so clamping and the per-type update event apply.
			// Listeners therefore also get the second, amount-bearing OnResourceUpdated below.
			ResourceManager.SetResource(type, currentResource + amount);
			
			// Task manager action..
			if(type == "xp") {
				TaskManager.CheckTasks("levelUp");
			} else {
				TaskManager.CheckTasks("playerResourceTotal");
			}

			EventManager.OnResourceUpdated(type, amount);
			GameManager.UI.ResourceUpdateEffect(type, currentResource, (currentResource + amount));

			// Server event upload..
			if(isServerUpdate && amount > 0 && !ResourceManager.isNotRequest) {
				ActionManager.DoUpdateServerResource(type, amount);
			}
			
			return (amount);
		}
		
		public static int AddHardware(int amount) {
			return ResourceManager.TickResource("wood", amount);
		}
		
		public static int AddLucid(int amount) {
			return ResourceManager.TickResource("insects", amount);
		}
		
		public static int AddAmmo(int amount) {
			return ResourceManager.TickResource("meat", amount);
		}
		
		public static int AddCoins(int amount) {	
			return ResourceManager.TickResource("coins", amount);
		}
		
		/// <summary>
		/// noSound only affects sound. A zero amount plays nothing, and a negative one plays the
		/// spend sound before the tick.
		/// </summary>
		public static int AddCash(int amount, bool noSound = false) {
			if(amount > 0 && !noSound) {
				ResourceManager.GetCollectColor("cash");
			} else if(amount < 0 && !noSound) {
				AudioManager.PlayUI("SpendDiamonds");
			}
			return ResourceManager.TickResource("cash", amount);
		}
		
		public static int AddPower(int amount) {
			return ResourceManager.TickResource("veg", amount);
		}
		
		public static int AddXP(int amount) {
			return ResourceManager.TickResource("xp", amount);
		}
		
		public static int AddInfamy(int amount) {
			return ResourceManager.TickResource("infamy", amount);
		}
		
		/// <summary>
		/// Only "cash" uses noSound. Other types go straight to TickResource, which returns 0 for a
		/// null or empty type.
		/// </summary>
		public static int AddResource(string type, int amount, bool noSound = false) {
			if(type == "cash") {
				return ResourceManager.AddCash(amount, noSound);
			}
			
			return ResourceManager.TickResource(type, amount);
		}

		// Server update method..
		public static int ServerUpdate(string type, int amount, bool noSound = false) {
			// The flag is restored to false after AddResource returns, so only this one call
			// bypasses limits and upload.
			int returnValue = 0;
			ResourceManager.isNotRequest = true;
			returnValue = ResourceManager.AddResource(type, amount, noSound);
			ResourceManager.isNotRequest = false;
			return returnValue;
		}
		
		/// <summary>
		/// "shield" has a display name even though no other method here handles it. Unknown types
		/// get the literal "Undefined".
		/// </summary>
		public static string ResourceToName(string type) {
			if(type == "meat") {
				return LangManager.GetString("meatText");
			} else if(type == "wood") {
				return LangManager.GetString("woodText");
			} else if(type == "insects") {
				return LangManager.GetString("insectsText");
			} else if(type == "veg") {
				return LangManager.GetString("vegText");
			} else if(type == "coins") {
				return LangManager.GetString("coinsText");
			} else if(type == "cash") {
				return LangManager.GetString("cashText");
			} else if(type == "shield") {
				return LangManager.GetString("shieldText");
			}
			return "Undefined";
		}

		/// <summary>
		/// insects and veg share one icon. Every type not listed gets the credits icon.
		/// </summary>
		public static string GetCollectIcon(string type) {
			if(type == "meat") {
				return "collectAmmo";
			} else if(type == "wood") {
				return "collectHardware";
			} else if(type == "insects") {
				return "collectPower";
			} else if(type == "veg") {
				return "collectPower";
			}
			return "collectCredits";
		}
		
		/// <summary>
		/// Picks the smallest kit of the resource whose quantity covers amount. Example: kits of
		/// 100, 500 and 1000 for a request of 300 give the 500 kit, and a request of 2000 gives
		/// null. List.Sort is not stable, so kits with equal quantity may come back in any order.
		/// </summary>
		public static ResourceKitVO GetNearestResourceKit(string resource, int amount) {
			List<ResourceKitVO> vos = new List<ResourceKitVO>();
			foreach(ResourceKitVO vo in GameManager.resourceKitVOs.Values) {
				if(vo.resource == resource) {
					vos.Add(vo);
				}
			}
			
			vos.Sort(delegate(ResourceKitVO a, ResourceKitVO b) {
				return a.resourceQuantity.CompareTo(b.resourceQuantity);
			});
			
			foreach(ResourceKitVO vo in vos) {
				if(vo.resourceQuantity >= amount) {
					return vo;
				}
			}
			
			return null;
		}
		
		public static string GetSimpleIconHUD(string type) {
			if(type == "meat") {
				return "hudAmmoIcon";
			} else if(type == "wood") {
				return "hudResource1Icon";
			} else if(type == "veg") {
				return "hudResource2Icon";
			} else if(type == "cash") {
				return "hudDiamondIcon";
			} else if(type == "xp") {
				return "hudXPIcon";
			} else if(type == "infamy") {
				return "hudInfamyIcon";
			}
			
			return "hudCoinIcon";
		}
		
		/// <summary>
		/// Three store-specific icons. Other types fall back to GetSimpleIcon.
		/// </summary>
		public static string GetSimpleIconStore(string type) {
			if(type == "coins") {
				return "storeIconCoin";
			} else if(type == "wood") {
				return "storeIconResource1";
			} else if(type == "veg") {
				return "storeIconResource2";
			}
			
			return GetSimpleIcon(type);
		}
		
		/// <summary>
		/// Four button-specific icons. Other types fall back to GetSimpleIcon.
		/// </summary>
		public static string GetButtonIcon(string type) {
			if(type == "wood") {
				return "buttonResource1Icon";
			} else if(type == "veg") {
				return "buttonResource2Icon";
			} else if(type == "cash") {
				return "buttonDiamondIcon";
			} else if(type == "coins") {
				return "buttonCoinIcon";
			}
			
			return GetSimpleIcon(type);
		}

		public static string GetSimpleIcon(string type, bool bBorder = false) {
			if(type == "wood") {
				return "hudResource1Icon";
			} else if(type == "veg") {
				return "hudResource2Icon";
			} else if(type == "cash") {
				return "hudDiamondIcon";
			} else if(type == "xp") {
				return "hudXpIcon";
			} else if(type == "infamy") {
				return "hudInfamyIcon";
			} else if(type == "population") {
				return "populationIcon";
			}
			return "hudCoinIcon";
		}
		
		/// <summary>
		/// Uncapped types get a max of -1, so cash, xp and infamy always read as at max. Unknown
		/// types do too, since GetResource returns -1 for them.
		/// </summary>
		public static bool IsAtMax(string resource) {
			int count = ResourceManager.GetResource(resource);
			return (count >= ResourceManager.GetMaxResource(resource));
		}

		public static Color GetCollectColor(string type) {
			if(type == "meat") {
				return GameSettings.Resource.ammoColor;
			} else if(type == "wood") {
				return GameSettings.Resource.hardwareColor;
			} else if(type == "insects") {
				return Color.cyan;
			} else if(type == "veg") {
				return GameSettings.Resource.powerColor;
			} else if(type == "xp") {
				return GameSettings.Resource.xpColor;
			} else if(type == "infamy") {
				return GameSettings.Resource.infamyColor;
			} else if(type == "cash") {
				return GameSettings.Resource.cashColor;
			}
			return Color.yellow;
		}

		public static int GetXP() {
			return GameManager.PlayerData.XP;
		}
		
		public static int GetCash() {
			return GameManager.PlayerData.cash;
		}
		
		public static int GetCoins() {
			return GameManager.PlayerData.coins;
		}
		
		public static int GetAmmo() {
			return GameManager.PlayerData.meat;
		}
		
		public static int GetLucid() {
			return GameManager.PlayerData.insects;
		}
		
		public static int GetPower() {
			return GameManager.PlayerData.veg;
		}
		
		public static int GetHardware() {
			return GameManager.PlayerData.wood;
		}
		
		public static int GetTargetXP() {
			return GameManager.PlayerData.levelUpXP;
		}

		public static int GetInfamy() {
			return GameManager.PlayerData.totalScorePoints;
		}
		
		public static int GetPopulation() {
			return GameManager.PlayerData.population;
		}
		
		/// <summary>
		/// Looks up the current level's data and returns its minXp. The call expects level data for
		/// that level to exist.
		/// </summary>
		public static int GetMinXP() {
			PlayerDataVO playerData = GameManager.PlayerData;
			LevelVO levelData = GameManager.GetLevelData(playerData.level);
			return levelData.minXp;
		}
		
		/// <summary>
		/// Every GetMaxX follows this pattern. A levelToUse of -1 means the current level. Missing
		/// level data leaves only the silo capacity, and bLevelOnly drops the silo capacity.
		/// Example: coinsLimit 5000 plus silo 2000 gives 7000, or 5000 with bLevelOnly.
		/// </summary>
		public static int GetMaxCoins(bool bLevelOnly = false, int levelToUse = -1) {
			LevelVO levelData = GameManager.CurrentLevelData;
			if(levelToUse != -1)
			{
				levelData = GameManager.GetLevelData(levelToUse);
			}

			if(levelData == null)
			{
				return GetSiloCapacity("coins");
			}
			
			if(bLevelOnly) {
				return levelData.coinsLimit;
			}
			
			return (levelData.coinsLimit + GetSiloCapacity("coins"));
		}

		public static int GetMaxPopulation(bool bLevelOnly = false, int levelToUse = -1) {
			// Same rule as the other caps, using the "population" silo entry as the bonus.
			int balloonCap = ResourceManager.GetSiloCapacity("population");
			LevelVO levelData = GameManager.CurrentLevelData;
			if(levelToUse != -1)
			{
				levelData = GameManager.GetLevelData(levelToUse);
			}
			
			if(levelData == null)
			{
				return balloonCap;
			}
			
			if(bLevelOnly)
			{
				return levelData.populationLimit;
			}
			
			return (levelData.populationLimit + balloonCap);
		}
		
		public static int GetMaxAmmo(bool bLevelOnly = false, int levelToUse = -1) {
			LevelVO levelData = GameManager.CurrentLevelData;
			if(levelToUse != -1)
			{
				levelData = GameManager.GetLevelData(levelToUse);
			}
			
			if(levelData == null)
			{
				return GetSiloCapacity("meat");
			}
			
			if(bLevelOnly) {
				return levelData.meatLimit;
			}
			
			return (levelData.meatLimit + GetSiloCapacity("meat"));
		}
		
		public static int GetMaxLucid(bool bLevelOnly = false, int levelToUse = -1) {
			LevelVO levelData = GameManager.CurrentLevelData;
			if(levelToUse != -1)
			{
				levelData = GameManager.GetLevelData(levelToUse);
			}
			
			if(levelData == null)
			{
				return GetSiloCapacity("insects");
			}
			
			if(bLevelOnly) {
				return levelData.insectLimit;
			}
			
			return (levelData.insectLimit + GetSiloCapacity("insects"));
		}
		
		public static int GetMaxPower(bool bLevelOnly = false, int levelToUse = -1) {
			LevelVO levelData = GameManager.CurrentLevelData;
			if(levelToUse != -1)
			{
				levelData = GameManager.GetLevelData(levelToUse);
			}
			
			if(levelData == null)
			{
				return GetSiloCapacity("veg");
			}
			
			if(bLevelOnly) {
				return levelData.vegLimit;
			}
			
			return (levelData.vegLimit + GetSiloCapacity("veg"));
		}
		
		public static int GetMaxHardware(bool bLevelOnly = false, int levelToUse = -1) {
			LevelVO levelData = GameManager.CurrentLevelData;
			if(levelToUse != -1)
			{
				levelData = GameManager.GetLevelData(levelToUse);
			}
			
			if(levelData == null)
			{
				return GetSiloCapacity("wood");
			}
			
			if(bLevelOnly) {
				return levelData.woodLimit;
			}
			
			return (levelData.woodLimit + GetSiloCapacity("wood"));
		}
		
		public static void SetSessionData(string type, int amount) {
			sessionData[type] = amount;
		}

		public static int GetSessionData(string type) {
			if(sessionData.ContainsKey(type)) {
				return sessionData[type];
			}
			return 0;
		}

		/// <summary>
		/// Formats the absolute value and adds the sign afterwards, so the short formatter only
		/// sees non-negative input. Example: a tally of -1500 gives "-" followed by the short form
		/// of 1500.
		/// </summary>
		public static string GetSessionString(string type) {
			int v = GetSessionData(type);
			bool n = (v < 0);
			string r = GameUtil.ToShortAmountString(Math.Abs(v));
			if(n) {
				return ("-" + r);
			}
			return r;
		}
		
		/// <summary>
		/// Returns the live dictionary itself. Changes made by the caller change the session
		/// tallies.
		/// </summary>
		public static Dictionary<string, int> GetSessionData() {
			return sessionData;
		}
		
		/// <summary>
		/// cash, xp, infamy and unknown types return -1. TickResource and IsAtMax read that as no
		/// cap.
		/// </summary>
		public static int GetMaxResource(string type, bool bLevelOnly = false, int levelToUse = -1) {
			if(type == "meat") {
				return ResourceManager.GetMaxAmmo(bLevelOnly, levelToUse);
			} else if(type == "wood") {
				return ResourceManager.GetMaxHardware(bLevelOnly, levelToUse);
			} else if(type == "insects") {
				return ResourceManager.GetMaxLucid(bLevelOnly, levelToUse);
			} else if(type == "veg") {
				return ResourceManager.GetMaxPower(bLevelOnly, levelToUse);
			} else if(type == "coins") {
				return ResourceManager.GetMaxCoins(bLevelOnly, levelToUse);
			} else if(type == "population") {
				return ResourceManager.GetMaxPopulation(bLevelOnly, levelToUse);
			}
			
			return -1;
		}
		
		/// <summary>
		/// For "population" on the local player's map, capacity also becomes
		/// PlayerData.maxPopulation. On any other map the silo copies PlayerData.maxPopulation and
		/// returns at once, ignoring capacity and raising no event.
		/// </summary>
		public static void SetSiloCapacity(string type, int capacity, bool doUpdate = false) {
			if(type == "population")
			{
				if(MapManager.IsLocalPlayersMap())
				{
					GameManager.PlayerData.maxPopulation = capacity;
				} else {
					siloCapacity[type] = GameManager.PlayerData.maxPopulation;
					return;
				}
			}

			// Do update = remove the existing silo capacity.. but update what you can't within that change
			if(doUpdate) {
				
				// This only applies when the player holds more than the level-only cap, that is,
				// when the silo capacity is in use. The new capacity is stored without doUpdate,
				// and the difference is then added to the resource. Example: level cap 1000, old
				// silo 500, new silo 200 and 1400 held. The capacity becomes 200 and
				// AddResource(-300) leaves 1100.
				if((ResourceManager.GetResource(type)) > GetMaxResource(type, true)) {
					int existing = siloCapacity[type];
					ResourceManager.SetSiloCapacity(type, capacity, false);
					ResourceManager.AddResource(type, (capacity - existing), false);
					return;
				}
			}
			
			siloCapacity[type] = capacity;
			// Raised on every store, including each call from ResetSiloCapacity.
			EventManager.OnScenarioEvent(EventManager.SILO_CAPACITY_UPDATED, type);
		}
		
		public static int GetSiloCapacity(string type) {
			if(!siloCapacity.ContainsKey(type)) {
				DBG.Error("[ResourceManager::GetSiloCapacity] Unknown silo type: " + type);
				return 0;
			}
			
			return siloCapacity[type];
		}
		
		public static void AddSiloCapacity(string type, int amount) {
			// The sum is floored at 0. SetSiloCapacity is called without doUpdate, so held
			// resources are left unchanged.
			ResourceManager.SetSiloCapacity(type, Math.Max((ResourceManager.GetSiloCapacity(type) + amount), 0));
			if(type == "population")
			{
				EventManager.OnScenarioEvent(EventManager.POPULATION_UPDATED, null);
			}
		}
		
		/// <summary>
		/// Creates every key GetSiloCapacity expects. That is why the static constructor calls it
		/// before any lookup.
		/// </summary>
		public static void ResetSiloCapacity() {
			ResourceManager.SetSiloCapacity("coins", 0);
			ResourceManager.SetSiloCapacity("wood", 0);
			ResourceManager.SetSiloCapacity("meat", 0);
			ResourceManager.SetSiloCapacity("insects", 0);
			ResourceManager.SetSiloCapacity("veg", 0);
			ResourceManager.SetSiloCapacity("population", 0);
			EventManager.OnScenarioEvent(EventManager.POPULATION_UPDATED, null);
		}
		
		public static void ResetSession() {
			ResourceManager.sessionData.Clear();
		}

		/// <summary>
		/// Returns -1 for an unknown type, which HasResource-style comparisons treat as having
		/// nothing.
		/// </summary>
		public static int GetResource(string type) {
			if(type == "population") {
				return GetPopulation();
			} else if(type == "meat") {
				return GetAmmo();
			} else if(type == "wood") {
				return GetHardware();
			} else if(type == "insects") {
				return GetLucid();
			} else if(type == "veg") {
				return GetPower();
			} else if(type == "cash") {
				return GetCash();
			} else if(type == "coins") {
				return GetCoins();
			} else if(type == "infamy") {
				return GetInfamy();
			} else if (type == "xp"){
				return GetXP();
			}
			return -1;
		}
		
		/// <summary>
		/// -1 means unlimited. That covers an unloaded local server and any type SetLimits never
		/// stored.
		/// </summary>
		public static int GetLimit(string type) {
			
			// Not loaded? No limits at all..
			if(!LocalServer.IsLoaded()) {
				return -1;
			}

			// Linked to map limits? return amount..
			if(limits.ContainsKey(type)) {
				return limits[type];
			}
			
			// No limit!
			return -1;
		}
		
		/// <summary>
		/// Floors at 0, so a limit reads as exhausted rather than going negative.
		/// </summary>
		public static void SubtractLimit(string type, int amount) {
			if(!LocalServer.IsLoaded()) {
				return;
			}
			
			// Linked to map limits? Subtract amount..
			if(limits.ContainsKey(type)) {
				limits[type] -= amount;
				limits[type] = Math.Max(limits[type], 0);
			}
		}
		
		/// <summary>
		/// Overwrites the remaining amounts for seven types. cash and population never get a key
		/// here, so they stay unlimited unless set some other way.
		/// </summary>
		public static void SetLimits(PlayerCampaignMapVO vo) {
			limits["xp"] = vo.xpLeft;
			limits["coins"] = vo.coinsLeft;
			limits["meat"] = vo.meatLeft;
			limits["veg"] = vo.vegLeft;
			limits["infamy"] = vo.pointsLeft;
			limits["wood"] = vo.woodLeft;
			limits["insects"] = vo.insectsLeft;
		}

		public static bool HasXP(int amount) {
			return (ResourceManager.GetXP() >= amount);
		}

		public static bool HasCash(int amount) {
			return (ResourceManager.GetCash() >= amount);
		}
		
		public static bool HasCoins(int amount) {
			return (ResourceManager.GetCoins() >= amount);
		}
		
		public static bool HasAmmo(int amount) {
			return (ResourceManager.GetAmmo() >= amount);
		}
		
		public static bool HasLucid(int amount) {
			return (ResourceManager.GetLucid() >= amount);
		}
		
		public static bool HasPower(int amount) {
			return (ResourceManager.GetPower() >= amount);
		}
		
		public static bool HasHardware(int amount) {
			return (ResourceManager.GetHardware() >= amount);
		}
		
		/// <summary>
		/// Rounds up after applying the multiplier. Example: a base of 7 with a multiplier of 1.5
		/// gives 10.5, which becomes 11.
		/// </summary>
		public static int ResourcesToCash(string type, int resources) {
			float buyMultiplier = ResourceManager.GetBuyMultiplier(type);
			return Mathf.CeilToInt((GameUtil.ResourcesToCash(resources) * buyMultiplier));
		}
		
		public static float GetBuyMultiplier(string type) {
			if(type == "meat") {
				return GameManager.SetupData.meatBuyDirectMultiplier;
			} else if(type == "wood") {
				return GameManager.SetupData.woodBuyDirectMultiplier;
			} else if(type == "insects") {
				return GameManager.SetupData.insectsBuyDirectMultiplier;
			} else if(type == "veg") {
				return GameManager.SetupData.vegBuyDirectMultiplier;
			} else if(type == "coins") {
				return GameManager.SetupData.coinsBuyDirectMultiplier;
			}
			
			// Types without a setup multiplier use the base conversion unchanged.
			return 1.0f;
		}

		public static bool HasResource(string type, int amount) {
			if(type == "meat") {
				return ResourceManager.HasAmmo(amount);
			} else if(type == "wood") {
				return ResourceManager.HasHardware(amount);
			} else if(type == "insects") {
				return ResourceManager.HasLucid(amount);
			} else if(type == "veg") {
				return ResourceManager.HasPower(amount);
			} else if(type == "coins") {
				return ResourceManager.HasCoins(amount);
			} else if(type == "cash") {
				return ResourceManager.HasCash(amount);
			} else if(type == "xp") {
				return ResourceManager.HasXP(amount);
			}
			
			// infamy, population and unknown types always report false.
			return false;
		}

		// Resource from VO..
		public static void FromVO(ResourcesVO vo) {
			// Uses the SetX methods directly, bypassing TickResource. No caps, limits, task
			// checks, UI effects or server uploads apply. SetXP can still trigger one level-up.
			DBG.Warning("Resource::FromVO", "Updating resources from ResourceVO..");

			ResourceManager.SetXP(vo.xp);
			ResourceManager.SetCash(vo.cash);
			ResourceManager.SetCoins(vo.coins);
			ResourceManager.SetAmmo(vo.meat);
			ResourceManager.SetPower(vo.veg);
			ResourceManager.SetLucid(vo.insects);
			ResourceManager.SetHardware(vo.wood);
			ResourceManager.SetInfamy(vo.totalScorePoints);
		}
	}
}
