// Stand-in for the Supersonic rewarded-video SDK: no video is ever available and none is shown.
using System;
using UnityEngine;

/// <summary>
/// Why a request failed.
/// </summary>
public class SupersonicError
{
    readonly string description;

    public SupersonicError(string description)
    {
        this.description = description;
    }

    public string getDescription()
    {
        return description;
    }
}

/// <summary>
/// The placement a reward was earned in; no reward is ever earned here.
/// </summary>
public class SupersonicPlacement
{
}

/// <summary>
/// The SDK's callbacks, on the component the game adds. The stand-in raises only the video
/// availability, as false.
/// </summary>
public class SupersonicEvents : MonoBehaviour
{
    public static event Action onRewardedVideoInitSuccessEvent;
    public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
    public static event Action<bool> onVideoAvailabilityChangedEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;

    internal static void RaiseVideoAvailabilityChanged(bool available)
    {
        if (onVideoAvailabilityChangedEvent != null)
        {
            onVideoAvailabilityChangedEvent(available);
        }
    }
}

/// <summary>
/// The SDK's calls, through the one Agent.
/// </summary>
public class Supersonic
{
    public static readonly Supersonic Agent = new Supersonic();

    public void start()
    {
        Debug.Log("Supersonic: start (ads stand-in, no video)");
    }

    public void shouldTrackNetworkState(bool track)
    {
    }

    /// <summary>
    /// Answers at once that no video is available.
    /// </summary>
    public void initRewardedVideo(string appKey, string userId)
    {
        Debug.Log("Supersonic: initRewardedVideo for " + userId + ": no video available");
        SupersonicEvents.RaiseVideoAvailabilityChanged(false);
    }

    public void onPause()
    {
    }

    public void onResume()
    {
    }

    public void showRewardedVideo()
    {
        Debug.Log("Supersonic: showRewardedVideo: no video to show");
    }
}
