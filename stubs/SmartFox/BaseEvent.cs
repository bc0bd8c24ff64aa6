// Stands in for the SmartFoxServer 2X client: an event with its type name and its parameters.
using System.Collections.Generic;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        private readonly string type;
        private readonly Dictionary<string, object> parameters;

        public BaseEvent(string type, Dictionary<string, object> parameters)
        {
            this.type = type;
            this.parameters = parameters ?? new Dictionary<string, object>();
        }

        public string Type
        {
            get { return type; }
        }

        public Dictionary<string, object> Params
        {
            get { return parameters; }
        }
    }
}
