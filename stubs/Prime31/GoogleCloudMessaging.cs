// Stand-in for the Google Cloud Messaging push plug-in: calls are logged, nothing registers and no notification comes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    /// <summary>
    /// The push answers; the stand-in raises none of them.
    /// </summary>
    public static class GoogleCloudMessagingManager
    {
        public static event Action<Dictionary<string, object>> notificationReceivedEvent;
        public static event Action<string> registrationSucceededEvent;
        public static event Action<string> registrationFailedEvent;
        public static event Action unregistrationSucceededEvent;
        public static event Action<string> unregistrationFailedEvent;
    }

    public static class GoogleCloudMessaging
    {
        public static void register(string gcmSenderId)
        {
            Debug.Log("GoogleCloudMessaging: register " + gcmSenderId + " (push stand-in, not sent)");
        }

        public static void unRegister()
        {
            Debug.Log("GoogleCloudMessaging: unRegister (push stand-in, not sent)");
        }

        public static void checkForNotifications()
        {
            Debug.Log("GoogleCloudMessaging: checkForNotifications (push stand-in, none)");
        }
    }
}
