/*
 * General-purpose delegate signatures for parameterless callbacks, typed comparisons and
 * single-object parameters.
 */
namespace com.raldaRex.dv8.util {
    public delegate void ReturnVoid();
    public delegate bool ReturnBool();
    /// <summary>
    /// Generic two-argument predicate that returns a bool.
    /// </summary>
    public delegate bool ReturnBoolCompare<T>(T a, T b);
    public delegate int ReturnNumber();
    public delegate void ObjectParam(object param);
    public delegate void StringParam();
}
