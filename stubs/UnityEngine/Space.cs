// Part of the engine stand-in: Space, the frame a Transform moves or turns in.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }
}
