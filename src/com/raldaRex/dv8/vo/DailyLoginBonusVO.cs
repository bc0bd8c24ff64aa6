/*
 * A named daily login bonus with a day count and one amount per day.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

   
    public class DailyLoginBonusVO : VOBase, IVOIn
    {

        // [0] = Day 1, [1] = Day 2 etc
        public int[] amounts;
        public string name;
        public int numDays;

        public DailyLoginBonusVO()
        {
        }

    }
}
