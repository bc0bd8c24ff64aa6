/*
 * Reads and changes the player's general and defense population counts and caps, held on
 * GameManager.PlayerData or read from ResourceManager, and raises POPULATION_UPDATED on changes.
 * Caps are enforced only when both the setup flag and the service setting are on; otherwise
 * CanHave and CanDefenseHave allow any amount. Defense losses during alert mode are held back and
 * applied later by TakeLostDefense.
 */
namespace com.raldaRex.dv8.game
{
	public class PopulationService : BaseService
	{
		private UpgradableObject populationObject;
		private int totalDefenseLost;

		public PopulationService()
		{
		}

		public override bool IsActive()
		{
			if (!GameManager.SetupData.usePopulationCaps) return false;
			return GameSettings.Services.populationService;
		}

		public int GetDefenseCap()
		{
			return GameManager.PlayerData.defenseMaxPopulation;
		}

		public void SetDefenseCap(int newCap)
		{
			GameManager.PlayerData.defenseMaxPopulation = newCap;
			EventManager.OnScenarioEvent(EventManager.POPULATION_UPDATED);
		}

		public void AddLostDefense(int amount)
		{
			if (GameManager.IsAlertMode())
			{
				// In alert mode losses accumulate here instead of lowering the count;
				// TakeLostDefense applies the whole total once and zeroes it.
				totalDefenseLost += amount;
				return;
			}

			AddDefenseAmount(-amount);
		}

		public void TakeLostDefense()
		{
			AddDefenseAmount(-totalDefenseLost);
			totalDefenseLost = 0;
		}

		public int GetDefenseAmount()
		{
			return GameManager.PlayerData.defensePopulation;
		}

		public int GetCap()
		{
			return ResourceManager.GetMaxPopulation(false, -1);
		}

		public int GetAmount()
		{
			return ResourceManager.GetPopulation();
		}

		public void SetDefenseAmount(int population)
		{
			int before = GetDefenseAmount();
			GameManager.PlayerData.defensePopulation = population;
			// The event fires only when the value actually changes, unlike SetDefenseCap, which
			// always fires.
			if (population != before)
			{
				EventManager.OnScenarioEvent(EventManager.POPULATION_UPDATED);
			}
		}

		public void SetAmount(int population)
		{
			int before = GetAmount();
			GameManager.PlayerData.population = population;
			if (population != before)
			{
				EventManager.OnScenarioEvent(EventManager.POPULATION_UPDATED);
			}
		}

		public void AddDefenseAmount(int amount)
		{
			int before = GetDefenseAmount();

			// The result is clamped at zero: 5 defenders with an amount of -8 gives 0, not -3.
			GameManager.PlayerData.defensePopulation = System.Math.Max(GameManager.PlayerData.defensePopulation + amount, 0);
			if (GetDefenseAmount() != before)
			{
				EventManager.OnScenarioEvent(EventManager.POPULATION_UPDATED);
			}
		}

		public void AddAmount(int amount)
		{
			int before = GetAmount();

			GameManager.PlayerData.population = System.Math.Max(GameManager.PlayerData.population + amount, 0);
			if (GetAmount() != before)
			{
				EventManager.OnScenarioEvent(EventManager.POPULATION_UPDATED);
			}
		}

		public bool CanDefenseHave(int amount)
		{
			if (!IsActive()) return true;
			// Example: 8 defenders with a cap of 10 allows adding 2 but not 3, since 11 exceeds
			// 10.
			return GetDefenseAmount() + amount <= GetDefenseCap();
		}

		public bool CanHave(int amount)
		{
			if (!IsActive()) return true;
			return GetAmount() + amount <= GetCap();
		}

		public void FindObject()
		{
			// Keeps the first silo on the grid whose resource is population; with none, the field
			// stays null.
			populationObject = null;
			var gridObjects = MapManager.GetGridObjects();
			foreach (GridObject gridObject in gridObjects)
			{
				SiloObject silo = gridObject as SiloObject;
				if (silo == null) continue;
				if (silo.GetResource() != "population") continue;

				populationObject = silo;
				break;
			}
		}

		public UpgradableObject GetObject()
		{
			return populationObject;
		}

		public bool IsObject(UpgradableObject upgradable)
		{
			return populationObject == upgradable;
		}
	}
}
