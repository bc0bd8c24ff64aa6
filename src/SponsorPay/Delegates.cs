/*
 * Declares the callback delegate types for errors, coin-delta responses, interstitial and
 * brand-engage requests and status, native exceptions and offer-wall results, so callers can
 * subscribe with matching method signatures.
 */
namespace SponsorPay
{
    // Delegate for Error Handling callbacks
    public delegate void ErrorHandler(RequestError error);
    // Delegate for Responses with response data
    public delegate void DeltaOfCoinsResponseReceivedHandler(double deltaOfCoins, string transactionId);
    // --------------------------------------------------------------------------------------------
    public delegate void InterstitialRequestResponseReceivedHandler(bool offersAvailable);
    /// <summary>
    /// Unlike ErrorHandler, these request and status failures arrive as a plain string, not a
    /// RequestError.
    /// </summary>
    public delegate void InterstitialRequestErrorReceivedHandler(string message);
    public delegate void InterstitialStatusCloseHandler(string closeReason);
    public delegate void InterstitialStatusErrorHandler(string message);
    // --------------------------------------------------------------------------------------------
    public delegate void BrandEngageRequestResponseReceivedHandler(bool offersAvailable);
    /// <summary>
    /// Brand-engage handlers mirror the interstitial ones: a bool for offer availability, or a
    /// string message.
    /// </summary>
    public delegate void BrandEngageRequestErrorReceivedHandler(string message);
    public delegate void BrandEngageResultHandler(string message);
    // --------------------------------------------------------------------------------------------
    public delegate void NativeExceptionHandler(string message);
    public delegate void OfferWallResultHandler(string message);
}
