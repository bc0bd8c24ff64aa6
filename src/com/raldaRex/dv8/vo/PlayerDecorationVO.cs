/*
 * Upgradable decoration whose decorationId is the new object's core id; the constructor leaves the
 * removal cost fields unset.
 */
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
	public class PlayerDecorationVO : PlayerUpgradableBuildingVO, IVOIn
	{
		public string decorationId;
		public string removalCostResource;
		public int removalCost;

		public PlayerDecorationVO(NewObjectVO vo, GridObjectVO coreData) : base (vo, coreData) 
		{
			this.decorationId = vo.coreId;
		}
		public PlayerDecorationVO() {}
	}
}
