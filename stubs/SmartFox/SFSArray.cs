// Stands in for the SmartFoxServer 2X client: SFSArray, an ordered list of typed values.
using System.Collections.Generic;

namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// Each element is stored with its SFSDataType code; a null reference is stored as NULL. A typed
    /// getter gives the default of its type for a NULL element, and throws InvalidCastException for
    /// an element of another type and ArgumentOutOfRangeException for an index past the end.
    /// </summary>
    public class SFSArray : ISFSArray
    {
        private readonly List<SFSDataWrapper> elements = new List<SFSDataWrapper>();

        public int Count => elements.Count;

        public object GetElementAt(int index)
        {
            return elements[index].Data;
        }

        private T Get<T>(int index)
        {
            object data = elements[index].Data;
            if (data == null)
            {
                return default(T);
            }
            return (T)data;
        }

        private void Add(SFSDataType type, object value)
        {
            elements.Add(new SFSDataWrapper(value == null ? (int)SFSDataType.NULL : (int)type, value));
        }

        public ISFSObject GetSFSObject(int index) => Get<ISFSObject>(index);

        public void AddNull() => Add(SFSDataType.NULL, null);
        public void AddBool(bool value) => Add(SFSDataType.BOOL, value);
        public void AddByte(byte value) => Add(SFSDataType.BYTE, value);
        public void AddShort(short value) => Add(SFSDataType.SHORT, value);
        public void AddInt(int value) => Add(SFSDataType.INT, value);
        public void AddLong(long value) => Add(SFSDataType.LONG, value);
        public void AddFloat(float value) => Add(SFSDataType.FLOAT, value);
        public void AddDouble(double value) => Add(SFSDataType.DOUBLE, value);
        public void AddUtfString(string value) => Add(SFSDataType.UTF_STRING, value);
        public void AddBoolArray(bool[] value) => Add(SFSDataType.BOOL_ARRAY, value);
        public void AddByteArray(byte[] value) => Add(SFSDataType.BYTE_ARRAY, value);
        public void AddShortArray(short[] value) => Add(SFSDataType.SHORT_ARRAY, value);
        public void AddIntArray(int[] value) => Add(SFSDataType.INT_ARRAY, value);
        public void AddLongArray(long[] value) => Add(SFSDataType.LONG_ARRAY, value);
        public void AddFloatArray(float[] value) => Add(SFSDataType.FLOAT_ARRAY, value);
        public void AddDoubleArray(double[] value) => Add(SFSDataType.DOUBLE_ARRAY, value);
        public void AddUtfStringArray(string[] value) => Add(SFSDataType.UTF_STRING_ARRAY, value);
        public void AddSFSObject(ISFSObject value) => Add(SFSDataType.SFS_OBJECT, value);
        public void AddSFSArray(ISFSArray value) => Add(SFSDataType.SFS_ARRAY, value);
    }
}
