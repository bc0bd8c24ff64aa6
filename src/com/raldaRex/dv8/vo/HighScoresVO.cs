/*
 * Score entries for one mini game, identified by its id.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class HighScoresVO : VOBase, IVOIn
    {
        public string miniGameId;
        public ScoreVO[] scores;

        public HighScoresVO()
        {
        }
    }
}
