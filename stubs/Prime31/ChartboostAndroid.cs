// Stand-in for the Chartboost ads plug-in: the call is logged and no ad is shown.
using UnityEngine;

namespace Prime31
{
    public static class ChartboostAndroid
    {
        public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession)
        {
            Debug.Log("ChartboostAndroid: init (ads stand-in, no ad)");
        }
    }
}
