/*
 * Holds the id of the matched alliance territory.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

  
    public class MatchedTerritoryVO : VOBase, IVOIn
    {

        public string allianceTerritoryId;


        public MatchedTerritoryVO()
        {
        }
    }
}
