// Stands in for SimpleJSON: JSON text parsed into a tree of nodes (objects, arrays and values).
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// Parse gives the root node, or null for text that is not JSON; the parsing is done by
    /// System.Text.Json. A JSON null becomes a null node.
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null)
            {
                return null;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(aJSON))
                {
                    return JSONNode.From(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// A node of the tree. The string indexer gives null for a key that an object does not hold and
    /// on any node that is not an object. Value is the text of a string, number or bool, and empty
    /// for an object or an array. ToString gives the node as JSON text.
    /// </summary>
    public abstract class JSONNode
    {
        public virtual JSONNode this[string aKey]
        {
            get { return null; }
        }

        public virtual string Value
        {
            get { return string.Empty; }
        }

        public JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        internal static JSONNode From(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass node = new JSONClass();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        node.Add(property.Name, From(property.Value));
                    }
                    return node;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.Add(From(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JSONData(element.GetString(), true);
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return null;
                default:
                    return new JSONData(element.GetRawText(), false);
            }
        }

        internal static string Quote(string text)
        {
            return JsonSerializer.Serialize(text, QuoteOptions);
        }

        private static readonly JsonSerializerOptions QuoteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        internal static string Text(JSONNode node)
        {
            return node == null ? "null" : node.ToString();
        }
    }

    /// <summary>A JSON object: its members in the order of the text, enumerated as key and node.</summary>
    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        private readonly List<KeyValuePair<string, JSONNode>> members = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string aKey]
        {
            get
            {
                foreach (KeyValuePair<string, JSONNode> member in members)
                {
                    if (member.Key == aKey)
                    {
                        return member.Value;
                    }
                }
                return null;
            }
        }

        internal void Add(string aKey, JSONNode aItem)
        {
            members.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return members.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder("{");
            for (int i = 0; i < members.Count; i++)
            {
                if (i > 0)
                {
                    text.Append(',');
                }
                text.Append(Quote(members[i].Key)).Append(':').Append(Text(members[i].Value));
            }
            return text.Append('}').ToString();
        }
    }

    /// <summary>A JSON array: its items by index, enumerated in order.</summary>
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        internal void Add(JSONNode aItem)
        {
            items.Add(aItem);
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder("[");
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    text.Append(',');
                }
                text.Append(Text(items[i]));
            }
            return text.Append(']').ToString();
        }
    }

    /// <summary>A string, number or bool; a number or bool keeps the text it was written with.</summary>
    public class JSONData : JSONNode
    {
        private readonly string value;
        private readonly bool isString;

        internal JSONData(string value, bool isString)
        {
            this.value = value;
            this.isString = isString;
        }

        public override string Value
        {
            get { return value; }
        }

        public override string ToString()
        {
            return isString ? Quote(value) : value;
        }
    }
}
