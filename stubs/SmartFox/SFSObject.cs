// Stands in for the SmartFoxServer 2X client: SFSObject, typed values under string keys, kept in insertion order.
using System.Collections.Generic;

namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// Each value is stored with its SFSDataType code. A null reference is stored as NULL. A typed
    /// getter gives the default of its type for a missing key or a NULL value, and throws
    /// InvalidCastException when the key holds a value of another type.
    /// </summary>
    public class SFSObject : ISFSObject
    {
        /// <summary>
        /// The SmartFox class also offers SFSObject.NewInstance, ToBinary, GetDump and ToJson,
        /// which this stub does not have, so code built against it can only put and read values.
        /// </summary>
        private readonly OrderedDictionary<string, SFSDataWrapper> values = new OrderedDictionary<string, SFSDataWrapper>();

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        public string[] GetKeys()
        {
            string[] keys = new string[values.Count];
            values.Keys.CopyTo(keys, 0);
            return keys;
        }

        /// <summary>Null for a missing key.</summary>
        public SFSDataWrapper GetData(string key)
        {
            SFSDataWrapper wrapper;
            values.TryGetValue(key, out wrapper);
            return wrapper;
        }

        private T Get<T>(string key)
        {
            SFSDataWrapper wrapper;
            if (!values.TryGetValue(key, out wrapper) || wrapper.Data == null)
            {
                return default(T);
            }
            return (T)wrapper.Data;
        }

        private void Put(string key, SFSDataType type, object value)
        {
            values[key] = new SFSDataWrapper(value == null ? (int)SFSDataType.NULL : (int)type, value);
        }

        public bool GetBool(string key) => Get<bool>(key);
        public int GetInt(string key) => Get<int>(key);
        public long GetLong(string key) => Get<long>(key);
        public string GetUtfString(string key) => Get<string>(key);
        public ISFSObject GetSFSObject(string key) => Get<ISFSObject>(key);
        public ISFSArray GetSFSArray(string key) => Get<ISFSArray>(key);

        public void PutNull(string key) => Put(key, SFSDataType.NULL, null);
        public void PutBool(string key, bool value) => Put(key, SFSDataType.BOOL, value);
        public void PutByte(string key, byte value) => Put(key, SFSDataType.BYTE, value);
        public void PutShort(string key, short value) => Put(key, SFSDataType.SHORT, value);
        public void PutInt(string key, int value) => Put(key, SFSDataType.INT, value);
        public void PutLong(string key, long value) => Put(key, SFSDataType.LONG, value);
        /// <summary>
        /// A value put with PutFloat, PutDouble, PutByte, PutShort or an array putter can be read
        /// back here only through GetData, since this stub has no typed getter for it.
        /// </summary>
        public void PutFloat(string key, float value) => Put(key, SFSDataType.FLOAT, value);
        public void PutDouble(string key, double value) => Put(key, SFSDataType.DOUBLE, value);
        public void PutUtfString(string key, string value) => Put(key, SFSDataType.UTF_STRING, value);
        public void PutBoolArray(string key, bool[] value) => Put(key, SFSDataType.BOOL_ARRAY, value);
        public void PutByteArray(string key, byte[] value) => Put(key, SFSDataType.BYTE_ARRAY, value);
        public void PutShortArray(string key, short[] value) => Put(key, SFSDataType.SHORT_ARRAY, value);
        public void PutIntArray(string key, int[] value) => Put(key, SFSDataType.INT_ARRAY, value);
        public void PutLongArray(string key, long[] value) => Put(key, SFSDataType.LONG_ARRAY, value);
        public void PutFloatArray(string key, float[] value) => Put(key, SFSDataType.FLOAT_ARRAY, value);
        public void PutDoubleArray(string key, double[] value) => Put(key, SFSDataType.DOUBLE_ARRAY, value);
        public void PutUtfStringArray(string key, string[] value) => Put(key, SFSDataType.UTF_STRING_ARRAY, value);
        public void PutSFSObject(string key, ISFSObject value) => Put(key, SFSDataType.SFS_OBJECT, value);
        public void PutSFSArray(string key, ISFSArray value) => Put(key, SFSDataType.SFS_ARRAY, value);
    }
}
