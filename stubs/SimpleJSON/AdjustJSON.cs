// Stands in for the copy of SimpleJSON that the Adjust SDK carries in its own namespace: JSON.Parse, handed on to SimpleJSON.
namespace com.adjust.sdk
{
    public static class JSON
    {
        public static SimpleJSON.JSONNode Parse(string aJSON)
        {
            return SimpleJSON.JSON.Parse(aJSON);
        }
    }
}
