// Stand-in for the Adjust analytics SDK: an event is logged and nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    /// <summary>
    /// One event to track: its token, callback parameters and revenue.
    /// </summary>
    public class AdjustEvent
    {
        internal readonly string eventToken;
        internal readonly Dictionary<string, string> callbackParameters = new Dictionary<string, string>();
        internal double revenue;
        internal string currency;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public void addCallbackParameter(string key, string value)
        {
            callbackParameters[key] = value;
        }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }
    }

    public static class Adjust
    {
        /// <summary>
        /// Logs the event; nothing is sent.
        /// </summary>
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            string line = "Adjust: event " + adjustEvent.eventToken + " (not sent)";
            if (adjustEvent.currency != null)
            {
                line += " revenue " + adjustEvent.revenue + " " + adjustEvent.currency;
            }
            foreach (KeyValuePair<string, string> p in adjustEvent.callbackParameters)
            {
                line += " " + p.Key + "=" + p.Value;
            }
            Debug.Log(line);
        }
    }
}
