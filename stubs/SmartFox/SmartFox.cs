// Stands in for the SmartFoxServer 2X client: the SmartFox connection, here talking to the in-process game server stand-in.
using System.Collections.Generic;
using GameServerStandIn;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
    /// <summary>
    /// Every event is queued, whatever ThreadSafeMode says, and ProcessEvents delivers the events
    /// queued before the call, in order, to the listeners of their type. Events raised while they are
    /// delivered wait for the next call.
    /// Connect asks GameServer.Instance and queues CONNECTION {"success"}. Once connected, a
    /// LoginRequest queues LOGIN {"user", "zone"}, and each server message (the replies to a login
    /// or an ExtensionRequest) queues EXTENSION_RESPONSE {"cmd", "params"}. Disconnect and
    /// KillConnection queue CONNECTION_LOST {"reason"}. A request sent while not connected is dropped.
    /// </summary>
    public class SmartFox
    {
        private readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
        private readonly Queue<BaseEvent> events = new Queue<BaseEvent>();
        private readonly ConfigData config = new ConfigData();
        private GameServer server;

        public bool UseBlueBox { get; set; }

        public bool ThreadSafeMode { get; set; }

        public ConfigData Config
        {
            get { return config; }
        }

        public bool IsConnected
        {
            get { return server != null; }
        }

        /// <summary>Always null: the stand-in joins no room.</summary>
        public Room LastJoinedRoom
        {
            get { return null; }
        }

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            List<EventListenerDelegate> list;
            if (!listeners.TryGetValue(eventType, out list))
            {
                list = new List<EventListenerDelegate>();
                listeners[eventType] = list;
            }
            list.Add(listener);
        }

        public void RemoveAllEventListeners()
        {
            listeners.Clear();
        }

        public void Connect(string host, int port)
        {
            GameServer target = GameServer.Instance;
            bool accepted = target.Connect(host, port);
            if (accepted)
            {
                server = target;
            }
            Raise(SFSEvent.CONNECTION, "success", accepted);
        }

        public void Disconnect()
        {
            Close("manual");
        }

        public void KillConnection()
        {
            Close("unknown");
        }

        private void Close(string reason)
        {
            if (server == null)
            {
                return;
            }
            server = null;
            Raise(SFSEvent.CONNECTION_LOST, "reason", reason);
        }

        /// <summary>Keeps the setting only: the stand-in raises no PING_PONG.</summary>
        public void EnableLagMonitor(bool enabled)
        {
        }

        public void Send(IRequest request)
        {
            if (server == null)
            {
                return;
            }

            LoginRequest login = request as LoginRequest;
            if (login != null)
            {
                Dictionary<string, object> success = new Dictionary<string, object>();
                success["user"] = new SFSUser();
                success["zone"] = login.ZoneName;
                Enqueue(new SFSEvent(SFSEvent.LOGIN, success));
                EnqueueAll(server.Login());
                return;
            }

            ExtensionRequest extension = request as ExtensionRequest;
            if (extension != null)
            {
                EnqueueAll(server.Handle(extension));
            }
        }

        public void ProcessEvents()
        {
            BaseEvent[] pending = events.ToArray();
            events.Clear();

            foreach (BaseEvent evt in pending)
            {
                List<EventListenerDelegate> list;
                if (!listeners.TryGetValue(evt.Type, out list))
                {
                    continue;
                }
                // A copy, so that a listener may add or remove listeners.
                foreach (EventListenerDelegate listener in list.ToArray())
                {
                    listener(evt);
                }
            }
        }

        private void EnqueueAll(List<ServerMessage> messages)
        {
            foreach (ServerMessage message in messages)
            {
                EnqueueMessage(message);
            }
        }

        private void EnqueueMessage(ServerMessage message)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["cmd"] = message.Command;
            parameters["params"] = message.Params;
            Enqueue(new SFSEvent(SFSEvent.EXTENSION_RESPONSE, parameters));
        }

        private void Raise(string type, string key, object value)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters[key] = value;
            Enqueue(new SFSEvent(type, parameters));
        }

        private void Enqueue(BaseEvent evt)
        {
            events.Enqueue(evt);
        }
    }
}
