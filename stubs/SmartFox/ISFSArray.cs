// Stands in for the SmartFoxServer 2X client: the interface of an ordered list of typed values.
namespace Sfs2X.Entities.Data
{
    public interface ISFSArray
    {
        int Count { get; }
        object GetElementAt(int index);

        /// <summary>
        /// The only typed getter here; the SmartFox interface also has GetInt, GetUtfString,
        /// GetSFSArray and the rest by index.
        /// </summary>
        ISFSObject GetSFSObject(int index);

        void AddNull();
        void AddBool(bool value);
        void AddByte(byte value);
        void AddShort(short value);
        void AddInt(int value);
        void AddLong(long value);
        void AddFloat(float value);
        void AddDouble(double value);
        void AddUtfString(string value);
        void AddBoolArray(bool[] value);
        void AddByteArray(byte[] value);
        void AddShortArray(short[] value);
        void AddIntArray(int[] value);
        void AddLongArray(long[] value);
        void AddFloatArray(float[] value);
        void AddDoubleArray(double[] value);
        void AddUtfStringArray(string[] value);
        void AddSFSObject(ISFSObject value);
        void AddSFSArray(ISFSArray value);
    }
}
