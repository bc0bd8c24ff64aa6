/*
 * Pairs a battle arena type id with its name.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

  
    public class BattleArenaTypeVO : VOBase, IVOIn
    {

        public string id;
        public string name;


        public BattleArenaTypeVO()
        {
        }

    }
}
