/*
 * Describes an avatar equipment item: its unlock level, purchase and equip costs, and the combat
 * stats it grants.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;
    using com.raldaRex.dv8.game;

    public class AvatarItemVO : PurchasableGridObjectVO, IVOIn
    {
        public string equipType;
        public int unlockLevel;
        public string costResource;
        public int cost;
        public string equipCostResource;
        public int equipCost;
        public int attackVsBuilding;
        public int attackVsUnit;
        public int attackAPCost;
        public int attackAmmoCost;
        public int attackRadius;
        public int accuracy;
        public int ammoQuantity;
        public int maxActionPoints;
        public int actionPointTime;
        public int blastRadius;

        public AvatarItemVO()
        {
            _type = "avataritem";
        }

        /// <summary>
        /// Joins equipType and id with a colon; for example, equipType "x" and id "7" give "x:7". A
        /// null part becomes an empty string.
        /// </summary>
        public string GetSignature()
        {
            return this.equipType + ":" + this.id;
        }

        /// <summary>
        /// The level gate comes from unlockLevel.
        /// </summary>
        public override int GetLevelRequired()
        {
            return this.unlockLevel;
        }
    }
}
