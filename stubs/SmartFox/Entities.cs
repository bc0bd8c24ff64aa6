// Stands in for the SmartFoxServer 2X client: users, rooms and user variables.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    public interface User
    {
        /// <summary>Null when the user has no variable of that name.</summary>
        UserVariable GetVariable(string name);
    }

    public interface Room
    {
        List<User> UserList { get; }
    }

    /// <summary>The user that SmartFox reports on login, without variables.</summary>
    public class SFSUser : User
    {
        public UserVariable GetVariable(string name)
        {
            return null;
        }
    }
}

namespace Sfs2X.Entities.Variables
{
    public interface UserVariable
    {
        int GetIntValue();
    }
}
