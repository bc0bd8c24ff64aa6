/*
 * Base error response that carries only a reason string.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

 
    public class ErrorResponseVO : VOBase, IVOIn
    {

        public string reason;


        public ErrorResponseVO()
        {
        }
    }
}
