using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// Purchase failure response carrying the rejected request and an expected value.
/// </summary>
public class PurchaseErrorVO : ErrorResponseVO
{
    public ActionVO request;
    public int expected;

    public PurchaseErrorVO()
    {}
}
}
