/*
 * Holds the array of player units on a map.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class MapUnitsVO : VOBase, IVOIn
    {
  
        public PlayerUnitVO[] units;


        public MapUnitsVO()
        {
        }
    }
}
