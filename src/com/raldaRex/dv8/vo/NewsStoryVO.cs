/*
 * One news story: title, subtitle and content, create and expiry times as integers, image type,
 * source and size, and a show-once flag.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;
 
    public class NewsStoryVO : VOBase, IVOIn
    {

        public string id;
        public int createDate;
        public int expiryDate;
        public string title;
        public string subtitle;
        public string content;
        public string imageType;
        public string imageSource;
        public int imageWidth;
        public int imageHeight;
        public bool showOnce;


        public NewsStoryVO()
        {
        }
    }
}
