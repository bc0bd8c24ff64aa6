// Stands in for the SmartFoxServer 2X client: the requests that the game sends.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public interface IRequest
    {
    }

    /// <summary>A command for the server's extension, with its parameters.</summary>
    public class ExtensionRequest : IRequest
    {
        private readonly string command;
        private readonly ISFSObject parameters;

        public ExtensionRequest(string extCmd, ISFSObject parameters)
        {
            command = extCmd;
            this.parameters = parameters;
        }

        public string Command
        {
            get { return command; }
        }

        public ISFSObject Params
        {
            get { return parameters; }
        }
    }

    /// <summary>A login to a zone; the stand-in's server accepts any user name and password.</summary>
    public class LoginRequest : IRequest
    {
        private readonly string zoneName;

        public LoginRequest(string userName, string password, string zoneName)
        {
            this.zoneName = zoneName;
        }

        public string ZoneName
        {
            get { return zoneName; }
        }
    }
}
