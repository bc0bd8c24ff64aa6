/*
 * A player as shown on a map: id, name, palette color, avatar, alliance and a hidden flag.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class MapPlayerVO : VOBase, IVOIn
    {
        public string playerId;
        public string paletteColor;
        public string avatarId;
        public string name;
        public int allianceId;
        public bool isHiddenPlayer;
   

        public MapPlayerVO()
        {
        }
    }
}
