/*
 * Upgradable building with attack values; on creation, its blast radius, attack and attack radius
 * are copied from its ContributorVO definition.
 */
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
	public class PlayerContributorVO : PlayerUpgradableBuildingVO, IVOIn
	{
		public string contributorId;
		public int disabledUntil;

		public int attackCooldown;
		public int attackRadius;
		public int accuracy;
		public int attack;
		public int lastAttackTime;
		public int blastRadius;
		
		public PlayerContributorVO(NewObjectVO vo, GridObjectVO coreData) : base (vo, coreData)
		{
			// coreData must be a ContributorVO; any other type makes these casts throw
			// InvalidCastException.
			this.blastRadius = ((ContributorVO) coreData).blastRadius;
			this.attack = ((ContributorVO) coreData).attack;
			this.lastAttackTime = 0;
			this.attackRadius = ((ContributorVO) coreData).attackRadius;
			this.contributorId = vo.coreId;
		}
		
		public PlayerContributorVO() 
		{}
	}
}
