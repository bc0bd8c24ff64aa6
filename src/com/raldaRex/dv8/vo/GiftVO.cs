/*
 * A purchasable gift: name, description and display library, coin and cash costs, minimum level,
 * unlock cost and a new flag.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

   
    public class GiftVO : VOBase, IPurchasableItem, IVOIn
    {


        public string id;
        public string name;
        public string description;
        public string libraryName;
        public string className;
        public int costCoins;
        public int costCash;
        public int minLevel;
        public int unlockCost;
        public bool isNew;


        public GiftVO()
        {
        }
    }
}
