// Stand-in for the Play Game Services plug-in: the licence check fails and nobody is ever signed in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    /// <summary>
    /// An achievement's progress as the service reports it.
    /// </summary>
    public class GPGAchievementMetadata
    {
        public string achievementId;
        public int completedSteps;
        public int numberOfSteps;
    }

    /// <summary>
    /// The service answers. The stand-in raises only the licence check failure and the
    /// authentication failure.
    /// </summary>
    public static class GPGManager
    {
        public static event Action licenseCheckFailedEvent;
        public static event Action<string> authenticationSucceededEvent;
        public static event Action<string> authenticationFailedEvent;

        internal static void RaiseSignInRefused()
        {
            if (licenseCheckFailedEvent != null)
            {
                licenseCheckFailedEvent();
            }
            if (authenticationFailedEvent != null)
            {
                authenticationFailedEvent("SIGN_IN_REQUIRED: the licence check failed");
            }
        }
    }

    public static class PlayGameServices
    {
        /// <summary>
        /// The licence check fails, so the authentication fails, both at once through GPGManager.
        /// </summary>
        public static void authenticate()
        {
            Debug.Log("PlayGameServices: authenticate fails, the licence check fails");
            GPGManager.RaiseSignInRefused();
        }

        public static void attemptSilentAuthentication()
        {
            Debug.Log("PlayGameServices: silent authentication fails, the licence check fails");
            GPGManager.RaiseSignInRefused();
        }

        public static bool isSignedIn()
        {
            return false;
        }

        public static void signOut()
        {
            Debug.Log("PlayGameServices: signOut");
        }

        public static void showLeaderboards()
        {
            Debug.Log("PlayGameServices: showLeaderboards, not signed in");
        }

        public static void showAchievements()
        {
            Debug.Log("PlayGameServices: showAchievements, not signed in");
        }

        public static void submitScore(string leaderboardId, long score, string scoreTag)
        {
            Debug.Log("PlayGameServices: submitScore " + score + " to " + leaderboardId + " not sent");
        }

        public static void incrementAchievement(string achievementId, int numSteps)
        {
            Debug.Log("PlayGameServices: incrementAchievement " + achievementId + " not sent");
        }

        public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
        {
            Debug.Log("PlayGameServices: unlockAchievement " + achievementId + " not sent");
        }

        public static List<GPGAchievementMetadata> getAllAchievementMetadata()
        {
            return new List<GPGAchievementMetadata>();
        }
    }
}
