/*
 * Serializable configuration types; BrokerConfig builds the broker's account and server endpoints
 * from its base url.
 */
using System;

namespace com.raldaRex.dv8 {
    [System.Serializable]
    public class BaseConfig
    {

    }

    [System.Serializable]
    public class BrokerConfig : BaseConfig
    {
        public string url;

        /// <summary>
        /// Appends a fixed path: url "a" gives "a/account/", and a url already ending in a slash
        /// yields a double slash.
        /// </summary>
        public String GetAuthUrl()
        {
            return url + "/account/";
        }

        public String GetServerUrl()
        {
            return url + "/server/";
        }
    }
}
