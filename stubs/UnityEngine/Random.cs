// Part of the engine stand-in: Random, the engine's shared random number source.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        /// <summary>A number from 0 up to 1.</summary>
        public static float value
        {
            get { return (float)generator.NextDouble(); }
        }

        /// <summary>A number from min up to max.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>A whole number from min (included) to max (excluded); min when they are equal.
        /// When max is below min, a number from max (excluded) to min (included).</summary>
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            if (min < max)
            {
                return generator.Next(min, max);
            }
            return generator.Next(max + 1, min + 1);
        }
    }
}
