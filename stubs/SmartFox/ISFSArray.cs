// Stands in for the SmartFoxServer 2X client: the interface of an ordered list of typed values.
namespace Sfs2X.Entities.Data
{
    public interface ISFSArray
    {
        int Count { get; }
        int Size();
        bool Contains(object value);
        bool IsNull(int index);
        object GetElementAt(int index);

        bool GetBool(int index);
        byte GetByte(int index);
        short GetShort(int index);
        int GetInt(int index);
        long GetLong(int index);
        float GetFloat(int index);
        double GetDouble(int index);
        string GetUtfString(int index);
        bool[] GetBoolArray(int index);
        byte[] GetByteArray(int index);
        short[] GetShortArray(int index);
        int[] GetIntArray(int index);
        long[] GetLongArray(int index);
        float[] GetFloatArray(int index);
        double[] GetDoubleArray(int index);
        string[] GetUtfStringArray(int index);
        ISFSObject GetSFSObject(int index);
        ISFSArray GetSFSArray(int index);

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
