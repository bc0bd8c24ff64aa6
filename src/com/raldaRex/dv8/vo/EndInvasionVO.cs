/*
 * Result of an ended invasion: removed unit ids, defender shield duration, the invader's info,
 * infamy changes for both sides, loot per resource, cash award, stars earned and an end type code.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

   
    public class EndInvasionVO : VOBase, IVOIn
    {

        public string[] unitsRemoved;
        public int defenderShieldDuration;
        public PlayerAttackInfoVO invader;
        public int attackerInfamyAdjustment;
        public int defenderInfamyAdjustment;
        public string attackerId;
        public string playerMapId;
        public int coinsLooted;
        public int insectsLooted;
        public int cashAward;
        public int vegLooted;
        public int meatLooted;
        public int woodLooted;
        public int starsEarned;
        public int endType;

        public EndInvasionVO()
        {
        }
    }
}
