// Part of the engine stand-in: AnimationCurve; its keys are engine data that is not written, so it has none.
namespace UnityEngine
{
    public class AnimationCurve
    {
        /// <summary>A curve without keys is 0 at every time.</summary>
        public float Evaluate(float time)
        {
            return 0f;
        }
    }
}
