// The in-process stand-in of the game server: the peer that the SmartFox stand-in talks to instead of a socket.
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace GameServerStandIn
{
    /// <summary>A message from the server to the client: an extension command and its parameters.</summary>
    public class ServerMessage
    {
        public readonly string Command;
        public readonly ISFSObject Params;

        public ServerMessage(string command, ISFSObject parameters)
        {
            Command = command;
            Params = parameters;
        }
    }

    /// <summary>
    /// The seam that SmartFox calls: Connect, Login and Handle. Each message returned by Login or
    /// Handle reaches the client as an EXTENSION_RESPONSE event {"cmd", "params"}, in order, after
    /// the event of the call itself. Push sends a message that no request asked for.
    /// </summary>
    public class GameServer
    {
        /// <summary>The server that a SmartFox connects to.</summary>
        public static GameServer Instance = new GameServer();

        /// <summary>Raised by Push; the connected SmartFox queues each message as an event.</summary>
        public event Action<ServerMessage> Pushed;

        /// <summary>Accepts a connection from this machine only.</summary>
        public bool Connect(string host, int port)
        {
            return host == "127.0.0.1" || host == "localhost";
        }

        /// <summary>
        /// Accepts every login and then sends "zone.join", which the client waits for. Null would
        /// refuse the login.
        /// </summary>
        public List<ServerMessage> Login(string userName, string password, string zoneName)
        {
            List<ServerMessage> messages = new List<ServerMessage>();
            messages.Add(new ServerMessage("zone.join", new SFSObject()));
            return messages;
        }

        /// <summary>The replies to one extension request; none yet.</summary>
        public List<ServerMessage> Handle(ExtensionRequest request)
        {
            return new List<ServerMessage>();
        }

        public void Push(string command, ISFSObject parameters)
        {
            Action<ServerMessage> pushed = Pushed;
            if (pushed != null)
            {
                pushed(new ServerMessage(command, parameters));
            }
        }
    }
}
