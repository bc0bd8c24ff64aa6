/*
 * Factory building whose new instances start idle and empty, taking the production time and batch
 * size from their FactoryVO definition.
 */
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
	public class PlayerFactoryVO : PlayerUpgradableBuildingVO, IVOIn
	{
		public string factoryId;
		public int productionStartTime;
		public int productionTime;
		public int quantityMax; // the ready for collection quantity
		public int quantity; 
		
		public PlayerFactoryVO(NewObjectVO vo, GridObjectVO coreData) : base (vo, coreData) 
		{
			this.productionStartTime = 0;
			this.productionTime = ((FactoryVO) coreData).productionTime;
			this.factoryId = vo.coreId;
			this.quantityMax = ((FactoryVO) coreData).producedResourceQuantity;
			this.quantity = 0;
		}
		
		public float ProductionPerHour
		{
			get {
				// Dividing productionTime in seconds by 3600 gives hours per batch, so 7200
				// seconds with a quantityMax of 10 gives 10 / 2 = 5 per hour.
				float unitsPerSec = ((float)this.productionTime / 3600);
				return (this.quantityMax / unitsPerSec);
			}
		}

		public FactoryVO GetCoreData()
		{
			return game.GameManager.GetFactoryCoreData(this.factoryId);
		}

		public PlayerFactoryVO()
		{}
	}
}
