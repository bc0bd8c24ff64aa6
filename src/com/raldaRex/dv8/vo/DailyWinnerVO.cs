/*
 * The daily winner: player and avatar ids, name, palette color, alliance id, score, and the date
 * as an integer.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

  
    public class DailyWinnerVO : VOBase, IVOIn
    {

        public string paletteColor;
        public int scorePoints;
        public int allianceId;
        public string playerId;
        public string avatarId;
        public string name;
        public int date;


        public DailyWinnerVO()
        {
        }
    }
}
