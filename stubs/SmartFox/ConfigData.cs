// Stands in for the SmartFoxServer 2X client: the connection settings of a loaded configuration.
namespace Sfs2X.Util
{
    public class ConfigData
    {
        public string Host;
        public int Port;
    }
}
