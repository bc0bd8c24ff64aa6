/*
 * Wraps Unity's Debug.Log, LogWarning and LogError behind one static switch, so nothing is written
 * while Enabled is false; the scoped overloads prefix a bold UTC time and the scope in light grey
 * rich text.
 */
using System;

namespace UnityEngine
{
    public static class DBG
    {
        /// <summary>
        /// Starts false, so every call is silent until some caller sets it to true.
        /// </summary>
        public static bool Enabled = false;

        public static void Log(string scope, string text)
        {
            // The time string follows the current culture's long time format, in UTC rather than
            // local time.
            if(Enabled) Debug.Log("<b>" + DateTime.UtcNow.ToLongTimeString() + "</b> <color=#E6E6E6>" + scope + "</color> " + text); 
        }

        public static void Log(string text)
        {
            if (Enabled) Debug.Log(text);
        }

        public static void Warning(string scope, string text)
        {
            if (Enabled) Debug.LogWarning("<b>" + DateTime.UtcNow.ToLongTimeString() + "</b> <color=#E6E6E6>" + scope + "</color> " + text);
        }

        public static void Warning(string text)
        {
            if (Enabled) Debug.LogWarning(text);
        }

        public static void Error(string scope, string text)
        {
            if (Enabled) Debug.LogError("<b>" + DateTime.UtcNow.ToLongTimeString() + "</b> <color=#E6E6E6>" + scope + "</color> " + text);
        }

        public static void Error(string text)
        {
            if (Enabled) Debug.LogError(text);
        }
    }
}
