// Stands in for the SmartFoxServer 2X client: the names of the events that SmartFox raises.
using System.Collections.Generic;

namespace Sfs2X.Core
{
    public class SFSEvent : BaseEvent
    {
        /// <summary>
        /// Only some of the event names are here; the SmartFox class also has others, such as
        /// LOGOUT, PUBLIC_MESSAGE and ROOM_ADD.
        /// </summary>
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string CONNECTION_RETRY = "connectionRetry";
        public const string CONNECTION_RESUME = "connectionResume";
        public const string SOCKET_ERROR = "socketError";
        public const string CONFIG_LOAD_SUCCESS = "configLoadSuccess";
        public const string CONFIG_LOAD_FAILURE = "configLoadFailure";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string USER_ENTER_ROOM = "userEnterRoom";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string ADMIN_MESSAGE = "adminMessage";
        public const string PING_PONG = "pingPong";

        public SFSEvent(string type, Dictionary<string, object> parameters) : base(type, parameters)
        {
        }
    }
}
