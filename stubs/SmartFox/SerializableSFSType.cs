// Stands in for the SmartFoxServer 2X client: the marker interface of classes meant to travel as SFS objects.
namespace Sfs2X.Protocol.Serialization
{
    public interface SerializableSFSType
    {
    }
}
