/*
 * Wraps an array of news stories.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

  
    public class NewsStoriesVO : VOBase, IVOIn
    {

        public NewsStoryVO[] newsStories;


        public NewsStoriesVO()
        {
        }
    }
}
