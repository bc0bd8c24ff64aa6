// Stand-in for the SponsorPay SDK's request error, the type its error delegate takes.
namespace SponsorPay
{
    public class RequestError
    {
    }
}
