// Stands in for the SmartFoxServer 2X client: users, rooms and user variables.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    public interface User
    {
        int Id { get; }
        string Name { get; }

        /// <summary>Null when the user has no variable of that name.</summary>
        UserVariable GetVariable(string name);
    }

    public interface Room
    {
        string Name { get; }
        List<User> UserList { get; }
    }

    /// <summary>The user that SmartFox reports on login: a name and an id, without variables.</summary>
    public class SFSUser : User
    {
        private readonly int id;
        private readonly string name;

        public SFSUser(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public int Id
        {
            get { return id; }
        }

        public string Name
        {
            get { return name; }
        }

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
        string Name { get; }
        int GetIntValue();
    }
}
