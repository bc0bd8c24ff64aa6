// Stands in for the game's login broker: the HTTP service that BrokerConnector asks for an account and for the game server's address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServerStandIn
{
    /// <summary>
    /// Listens on 127.0.0.1 only (the framework's HttpListener does the HTTP) and answers:
    /// POST .../account/ (form field "json"): a login ("action":"auth") gets
    /// {success:"true", userId, accessToken} (the walkthrough account for a "walkthrough." login, else
    /// the one account), any other action {success:"true"};
    /// GET .../server/ (whatever its query): {host, port, zone} of the game server;
    /// POST .../logger/: {success:"true"}; anything else: 404.
    /// </summary>
    public class Broker
    {
        private readonly HttpListener listener;
        private readonly ServerSettings settings;

        /// <summary>The address that GameSettings.brokerConfig.url takes.</summary>
        public readonly string Url;

        private Broker(int port, ServerSettings settings)
        {
            this.settings = settings;
            Url = "http://127.0.0.1:" + port;
            listener = new HttpListener();
            listener.Prefixes.Add(Url + "/");
        }

        /// <summary>On the port of the settings file.</summary>
        public static Broker Start()
        {
            return Start(ServerSettings.Load().BrokerPort);
        }

        /// <summary>On the given port; 0 takes a free one.</summary>
        public static Broker Start(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Broker broker = new Broker(port, ServerSettings.Load());
            broker.listener.Start();
            Thread thread = new Thread(broker.Serve);
            thread.IsBackground = true;
            thread.Start();
            return broker;
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
                {
                    return;
                }

                HttpListenerRequest request = context.Request;
                string body;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                string answer = Answer(request.HttpMethod, request.Url.AbsolutePath, body);
                byte[] content = Encoding.UTF8.GetBytes(answer ?? string.Empty);
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = content.Length;
                context.Response.OutputStream.Write(content, 0, content.Length);
                context.Response.Close();
            }
        }

        private string Answer(string method, string path, string body)
        {
            Dictionary<string, object> reply = new Dictionary<string, object>();
            if (method == "POST" && path.EndsWith("/account/"))
            {
                reply["success"] = "true";
                if (Read(body, "action") == "auth")
                {
                    string login = Read(body, "login") ?? string.Empty;
                    reply["userId"] = login.StartsWith("walkthrough.") ? settings.WalkthroughUserId : settings.UserId;
                    reply["accessToken"] = Guid.NewGuid().ToString("N");
                }
            }
            else if (method == "GET" && path.EndsWith("/server/"))
            {
                reply["host"] = settings.SmartFoxHost;
                reply["port"] = settings.SmartFoxPort;
                reply["zone"] = settings.Zone;
            }
            else if (method == "POST" && path.EndsWith("/logger/"))
            {
                reply["success"] = "true";
            }
            else
            {
                return null;
            }
            return JsonSerializer.Serialize(reply);
        }

        /// <summary>A member of the JSON in the form field "json".</summary>
        private static string Read(string form, string member)
        {
            foreach (string field in form.Split('&'))
            {
                int equals = field.IndexOf('=');
                if (equals < 0 || Uri.UnescapeDataString(field.Substring(0, equals)) != "json")
                {
                    continue;
                }
                string json = Uri.UnescapeDataString(field.Substring(equals + 1).Replace('+', ' '));
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    JsonElement value;
                    if (document.RootElement.TryGetProperty(member, out value))
                    {
                        return value.GetString();
                    }
                }
            }
            return null;
        }
    }
}
