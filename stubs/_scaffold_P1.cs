// TEMPORARY scaffold: bare declarations so that the game's declarations bind. Replace and delete.
namespace Sfs2X { public class SmartFox { } }
namespace Sfs2X.Core { public class BaseEvent { } public class SFSEvent : BaseEvent { } }
namespace Sfs2X.Entities { public interface User { } public interface Room { } }
namespace Sfs2X.Entities.Variables { public interface UserVariable { } }
namespace Sfs2X.Entities.Data
{
    public interface ISFSObject { }
    public interface ISFSArray { }
    public class SFSObject : ISFSObject { }
    public class SFSArray : ISFSArray { }
}
namespace Sfs2X.Requests { public interface IRequest { } public class ExtensionRequest : IRequest { } public class LoginRequest : IRequest { } }
namespace Sfs2X.Protocol.Serialization { public interface SerializableSFSType { } }
namespace MiniJSON { public static class Json { } }
namespace SimpleJSON { public class JSONNode { } }
namespace Algorithms { public struct PathFinderNode { } public interface IPathFinder { } }
public class SpawnPool { }
namespace Algorithms { public struct PathFinderPoint { } }
