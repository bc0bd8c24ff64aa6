/*
 * A list of clans tagged with a data type and the current rank.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class ClanListVO : VOBase, IVOIn
    {


        public string dataType;
        public ClanVO[] list;
        public int currentRank;

        public ClanListVO()
        {
        }
    }
}
