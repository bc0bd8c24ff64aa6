/*
 * An array of player messages plus a total count field.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

  
    public class MessagesVO : VOBase, IVOIn
    {

        public PlayerMessageVO[] messages;
        public int totalCount;


        public MessagesVO()
        {
        }
    }
}
