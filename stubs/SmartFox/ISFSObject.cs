// Stands in for the SmartFoxServer 2X client: the interface of a keyed collection of typed values.
namespace Sfs2X.Entities.Data
{
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        string[] GetKeys();
        SFSDataWrapper GetData(string key);

        /// <summary>
        /// Only six typed getters here; the SmartFox interface also has GetDouble, GetFloat,
        /// GetByte, GetShort and the array getters.
        /// </summary>
        bool GetBool(string key);
        int GetInt(string key);
        long GetLong(string key);
        string GetUtfString(string key);
        ISFSObject GetSFSObject(string key);
        ISFSArray GetSFSArray(string key);

        void PutNull(string key);
        void PutBool(string key, bool value);
        void PutByte(string key, byte value);
        void PutShort(string key, short value);
        void PutInt(string key, int value);
        void PutLong(string key, long value);
        void PutFloat(string key, float value);
        void PutDouble(string key, double value);
        void PutUtfString(string key, string value);
        void PutBoolArray(string key, bool[] value);
        void PutByteArray(string key, byte[] value);
        void PutShortArray(string key, short[] value);
        void PutIntArray(string key, int[] value);
        void PutLongArray(string key, long[] value);
        void PutFloatArray(string key, float[] value);
        void PutDoubleArray(string key, double[] value);
        void PutUtfStringArray(string key, string[] value);
        void PutSFSObject(string key, ISFSObject value);
        void PutSFSArray(string key, ISFSArray value);
    }
}
