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
    /// Listens on 127.0.0.1 only and answers one request per connection:
    /// POST .../account/ (form field "json"): a login ("action":"auth") gets
    /// {success:"true", userId, accessToken}, any other action {success:"true"};
    /// GET .../server/ (whatever its query): {host, port, zone} of the game server;
    /// POST .../logger/: {success:"true"}; anything else: 404.
    /// </summary>
    public class Broker
    {
        private readonly TcpListener listener;
        private readonly ServerSettings settings;

        private Broker(TcpListener listener, ServerSettings settings)
        {
            this.listener = listener;
            this.settings = settings;
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>The address that GameSettings.brokerConfig.url takes.</summary>
        public string Url
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        /// <summary>On the port of the settings file.</summary>
        public static Broker Start()
        {
            return Start(ServerSettings.Load().BrokerPort);
        }

        /// <summary>On the given port; 0 takes a free one.</summary>
        public static Broker Start(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Broker broker = new Broker(listener, ServerSettings.Load());
            Thread thread = new Thread(broker.Accept);
            thread.IsBackground = true;
            thread.Start();
            return broker;
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                try
                {
                    Serve(client);
                }
                catch (IOException)
                {
                    // The client went away; the next one is served.
                }
                finally
                {
                    client.Close();
                }
            }
        }

        private void Serve(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            string[] head = ReadHead(stream).Split("\r\n");
            string[] requestLine = head[0].Split(' ');
            string method = requestLine[0];
            string path = requestLine.Length > 1 ? requestLine[1] : "/";
            int query = path.IndexOf('?');
            if (query >= 0)
            {
                path = path.Substring(0, query);
            }

            int length = 0;
            foreach (string line in head)
            {
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                {
                    length = int.Parse(line.Substring("Content-Length:".Length).Trim());
                }
            }
            byte[] body = new byte[length];
            int read = 0;
            while (read < length)
            {
                int count = stream.Read(body, read, length - read);
                if (count == 0)
                {
                    break;
                }
                read += count;
            }

            string answer = Answer(method, path, Encoding.UTF8.GetString(body, 0, read));
            string status = answer == null ? "404 Not Found" : "200 OK";
            byte[] content = Encoding.UTF8.GetBytes(answer ?? string.Empty);
            string header = "HTTP/1.1 " + status + "\r\nContent-Type: application/json\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n";
            byte[] headerBytes = Encoding.ASCII.GetBytes(header);
            stream.Write(headerBytes, 0, headerBytes.Length);
            stream.Write(content, 0, content.Length);
        }

        /// <summary>The request line and headers, up to the blank line.</summary>
        private static string ReadHead(NetworkStream stream)
        {
            StringBuilder head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                int next = stream.ReadByte();
                if (next < 0)
                {
                    break;
                }
                head.Append((char)next);
            }
            return head.ToString().TrimEnd();
        }

        private string Answer(string method, string path, string body)
        {
            Dictionary<string, object> reply = new Dictionary<string, object>();
            if (method == "POST" && path.EndsWith("/account/"))
            {
                reply["success"] = "true";
                if (ReadAction(body) == "auth")
                {
                    reply["userId"] = settings.UserId;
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

        /// <summary>The "action" of the JSON in the form field "json".</summary>
        private static string ReadAction(string form)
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
                    JsonElement action;
                    if (document.RootElement.TryGetProperty("action", out action))
                    {
                        return action.GetString();
                    }
                }
            }
            return null;
        }
    }
}
