// Stands in for the SmartFoxServer 2X client: the type codes of the values held by SFSObject and SFSArray.
namespace Sfs2X.Entities.Data
{
    public enum SFSDataType
    {
        NULL = 0,
        BOOL,
        BYTE,
        SHORT,
        INT,
        LONG,
        FLOAT,
        DOUBLE,
        UTF_STRING,
        BOOL_ARRAY,
        BYTE_ARRAY,
        SHORT_ARRAY,
        INT_ARRAY,
        LONG_ARRAY,
        FLOAT_ARRAY,
        DOUBLE_ARRAY,
        UTF_STRING_ARRAY,
        SFS_ARRAY,
        SFS_OBJECT,
        CLASS
    }
}
