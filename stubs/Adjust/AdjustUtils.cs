// Stand-in for the Adjust SDK's JSON helpers, as its session answer classes call them.
using System.Collections.Generic;
using System.Text.Json;
using SimpleJSON;

namespace com.adjust.sdk
{
    public static class AdjustUtils
    {
        public const string KeyAdid = "adid";
        public const string KeyMessage = "message";
        public const string KeyTimestamp = "timestamp";
        public const string KeyWillRetry = "will_retry";
        public const string KeyJsonResponse = "json_response";

        /// <summary>
        /// The text of the node's member, or null when it has none.
        /// </summary>
        public static string GetJsonString(JSONNode node, string key)
        {
            JSONNode member = node[key];
            return member == null ? null : member.Value;
        }

        /// <summary>
        /// Copies the object's members into the dictionary: a nested object as a nested dictionary,
        /// an array as its JSON text, anything else as its text. A null object copies nothing.
        /// </summary>
        public static void WriteJsonResponseDictionary(JSONClass jsonObject, Dictionary<string, object> output)
        {
            if (jsonObject == null)
            {
                return;
            }

            foreach (KeyValuePair<string, JSONNode> member in jsonObject)
            {
                JSONClass inner = member.Value as JSONClass;
                if (inner != null)
                {
                    Dictionary<string, object> nested = new Dictionary<string, object>();
                    WriteJsonResponseDictionary(inner, nested);
                    output[member.Key] = nested;
                }
                else if (member.Value is JSONArray)
                {
                    output[member.Key] = member.Value.ToString();
                }
                else
                {
                    output[member.Key] = member.Value == null ? null : member.Value.Value;
                }
            }
        }

        /// <summary>
        /// The dictionary as JSON text without spaces; empty for null.
        /// </summary>
        public static string GetJsonResponseCompact(Dictionary<string, object> dictionary)
        {
            return dictionary == null ? "" : JsonSerializer.Serialize(dictionary);
        }
    }
}
