/*
 * A single message with a type string and a content string.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

  
    public class MessageVO : VOBase, IVOIn
    {

        public string type;
        public string content;


        public MessageVO()
        {
        }
    }
}
