// Part of the engine stand-in: WrapMode, how an animation behaves past its end.
namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Loop = 2
    }
}
