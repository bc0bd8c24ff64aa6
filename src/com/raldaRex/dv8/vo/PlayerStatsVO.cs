/*
 * Per-player lifetime statistics: counts of objects destroyed and bought in each category, earned
 * and spent totals per resource, play time, damage and recent scores. It has no logic of its own;
 * the explicit IVOIn member forwards to the PopulateFromSFObject inherited from VOBase.
 */
namespace com.raldaRex.dv8.vo{
	using com.raldaRex.dv8.util;
	using Sfs2X.Entities.Data;
	
	public class PlayerStatsVO : VOBase, IVOIn
	{
		public string		id;
		public string		playerId;
		public int			avatarsKilled;
		public int			contributorsDestroyed;
		public int			decorationsDestroyed;
		public int			factoriesDestroyed;
		public int			silosDestroyed;
		public int			teleportersDestroyed;
		public int			trapsDestroyed;
		public int			unitsKilled;
		
		public int			contributorsBought;
		public int			decorationsBought;
		public int			factoriesBought;
		public int			silosBought;
		public int			teleportersBought;
		public int			trapsBought;
		public int			unitsBought;
		public int			shieldsBought;
		
		/// <summary>
		/// Unlike the int counters for bought and destroyed objects, the sold values are strings,
		/// so they arrive and are kept as text.
		/// </summary>
		public string		contributorsSold;
		public string		decorationsSold;
		public string		factoriesSold;
		public string		silosSold;
		public string		teleportersSold;
		public string		trapsSold;
		public string		unitsSold;
		
		/// <summary>
		/// Coin and cash totals come first, followed by earned and spent totals for each of four
		/// resources.
		/// </summary>
		public int			totalCoinsEarned;
		public int			totalCoinsSpent;
		public int			totalCashEarned;
		public int			totalCashSpent;

		public int			totalInsectsEarned;
		public int			totalInsectsSpent;
		public int			totalVegEarned;
		public int			totalVegSpent;
		public int			totalMeatEarned;
		public int			totalMeatSpent;
		public int			totalWoodEarned;
		public int			totalWoodSpent;
		
		public int			trapsSet;
		public int			unitsDeployed;
		public int			unitsNamed;
		public int			numMapsVisited;
		public int			firstSessionTime;
		public int			totalPlayTime;
		public int			totalDamageDealt;
		public int			totalDamageSustained;
		
		public int			lastDailyScore;
		public int			lastWeeklyScore;
		
		public PlayerStatsVO()
		{
		
		}
		
		void IVOIn.PopulateFromSFObject(ISFSObject data)
		{
		    this.PopulateFromSFObject( data );
		}
		
	}
}
