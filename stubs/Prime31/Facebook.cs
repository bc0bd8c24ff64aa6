// Stand-in for the Facebook plug-in: nobody is ever signed in; a login fails.
using System;
using UnityEngine;

namespace Prime31
{
    /// <summary>
    /// The session answers. The stand-in raises only the login failure.
    /// </summary>
    public static class FacebookManager
    {
        public static event Action sessionOpenedEvent;
        public static event Action<string> loginFailedEvent;

        internal static void RaiseLoginFailed(string error)
        {
            if (loginFailedEvent != null)
            {
                loginFailedEvent(error);
            }
        }
    }

    public static class FacebookCombo
    {
        public static void init()
        {
            Debug.Log("FacebookCombo: init (sign-in stand-in, never signed in)");
        }

        /// <summary>
        /// Fails at once through FacebookManager.loginFailedEvent.
        /// </summary>
        public static void login()
        {
            Debug.Log("FacebookCombo: login fails, no Facebook here");
            FacebookManager.RaiseLoginFailed("Facebook is not available");
        }

        public static void logout()
        {
            Debug.Log("FacebookCombo: logout");
        }

        public static bool isSessionValid()
        {
            return false;
        }

        public static string getAccessToken()
        {
            return "";
        }
    }
}
