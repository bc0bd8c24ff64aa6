/*
 * An error response that also names an object type, an action and an id.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class DeadVO : ErrorResponseVO, IVOIn
    {
        public string objectType;
        public string action;
        public string id;

        public DeadVO()
        {
        }
    }
}
