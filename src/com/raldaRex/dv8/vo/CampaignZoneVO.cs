/*
 * A campaign zone with a minimum level, its list of map ids and a lookup of map data keyed by
 * string.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;
    using System.Collections.Generic;

    public class CampaignZoneVO : VOBase, IVOIn
    {
       
        public string id;
        public string name;
        public int minLevel;
        public string[] mapIds;
        public Dictionary<string, CampaignMapVO> mapData;


        public CampaignZoneVO()
        {
        }
    }
}
