// Stands in for the SmartFoxServer 2X client: one stored value together with its SFSDataType code.
namespace Sfs2X.Entities.Data
{
    public class SFSDataWrapper
    {
        private readonly int type;
        private readonly object data;

        public SFSDataWrapper(int type, object data)
        {
            this.type = type;
            this.data = data;
        }

        /// <summary>The SFSDataType code of the value, as an int.</summary>
        public int Type
        {
            get { return type; }
        }

        public object Data
        {
            get { return data; }
        }
    }
}
