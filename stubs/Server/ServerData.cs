// Part of the server stand-ins (the login broker and the game server): their settings and data files, JSON read into the SmartFox wire form.
using System;
using System.IO;
using System.Text.Json;
using Sfs2X.Entities.Data;

namespace GameServerStandIn
{
    /// <summary>
    /// The data files under ServerData/ beside the program. A JSON object becomes an SFSObject, an
    /// array an SFSArray, a whole number an Int (a Long when it does not fit), any other number a
    /// Double. Comments are allowed.
    /// </summary>
    public static class ServerData
    {
        private static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "ServerData");

        public static bool Exists(string name)
        {
            return File.Exists(Path.Combine(Folder, name + ".json"));
        }

        /// <summary>A new copy of the file's object on each call.</summary>
        public static ISFSObject Load(string name)
        {
            JsonDocumentOptions options = new JsonDocumentOptions();
            options.CommentHandling = JsonCommentHandling.Skip;
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(Path.Combine(Folder, name + ".json")), options))
            {
                return ToObject(document.RootElement);
            }
        }

        private static ISFSObject ToObject(JsonElement element)
        {
            SFSObject result = new SFSObject();
            foreach (JsonProperty property in element.EnumerateObject())
            {
                JsonElement value = property.Value;
                switch (value.ValueKind)
                {
                    case JsonValueKind.Object:
                        result.PutSFSObject(property.Name, ToObject(value));
                        break;
                    case JsonValueKind.Array:
                        result.PutSFSArray(property.Name, ToArray(value));
                        break;
                    case JsonValueKind.String:
                        result.PutUtfString(property.Name, value.GetString());
                        break;
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        result.PutBool(property.Name, value.GetBoolean());
                        break;
                    case JsonValueKind.Number:
                        int whole;
                        long wide;
                        if (value.TryGetInt32(out whole))
                        {
                            result.PutInt(property.Name, whole);
                        }
                        else if (value.TryGetInt64(out wide))
                        {
                            result.PutLong(property.Name, wide);
                        }
                        else
                        {
                            result.PutDouble(property.Name, value.GetDouble());
                        }
                        break;
                    default:
                        result.PutNull(property.Name);
                        break;
                }
            }
            return result;
        }

        private static ISFSArray ToArray(JsonElement element)
        {
            SFSArray result = new SFSArray();
            foreach (JsonElement value in element.EnumerateArray())
            {
                switch (value.ValueKind)
                {
                    case JsonValueKind.Object:
                        result.AddSFSObject(ToObject(value));
                        break;
                    case JsonValueKind.Array:
                        result.AddSFSArray(ToArray(value));
                        break;
                    case JsonValueKind.String:
                        result.AddUtfString(value.GetString());
                        break;
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        result.AddBool(value.GetBoolean());
                        break;
                    case JsonValueKind.Number:
                        int whole;
                        long wide;
                        if (value.TryGetInt32(out whole))
                        {
                            result.AddInt(whole);
                        }
                        else if (value.TryGetInt64(out wide))
                        {
                            result.AddLong(wide);
                        }
                        else
                        {
                            result.AddDouble(value.GetDouble());
                        }
                        break;
                    default:
                        result.AddNull();
                        break;
                }
            }
            return result;
        }
    }

    /// <summary>The settings file of the stand-ins (ServerData/settings.json).</summary>
    public class ServerSettings
    {
        /// <summary>The login broker's port on 127.0.0.1.</summary>
        public int BrokerPort;

        /// <summary>The game server that the broker hands out.</summary>
        public string SmartFoxHost;
        public int SmartFoxPort;
        public string Zone;

        /// <summary>The account that every device login gets.</summary>
        public string UserId;

        /// <summary>The account that the walkthrough logins get.</summary>
        public string WalkthroughUserId;

        public static ServerSettings Load()
        {
            ISFSObject file = ServerData.Load("settings");
            ServerSettings settings = new ServerSettings();
            settings.BrokerPort = file.GetInt("brokerPort");
            settings.SmartFoxHost = file.GetUtfString("smartFoxHost");
            settings.SmartFoxPort = file.GetInt("smartFoxPort");
            settings.Zone = file.GetUtfString("zone");
            settings.UserId = file.GetUtfString("userId");
            settings.WalkthroughUserId = file.GetUtfString("walkthroughUserId");
            return settings;
        }
    }
}
