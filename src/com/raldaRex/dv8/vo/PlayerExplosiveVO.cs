/*
 * Repairable grid object identified by an explosive definition id.
 */
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
	public class PlayerExplosiveVO : PlayerRepairableGridObjectVO, IVOIn
	{
		public string explosiveId;
	}
}
