// Stand-in for the Unity engine: Random.
namespace UnityEngine
{
    public static partial class Random
    {
        static System.Random s_Rng = new System.Random();

        public static int Range(int min, int max) { return max == min ? min : max > min ? s_Rng.Next(min, max) : s_Rng.Next(max + 1, min + 1); }
        /// <summary>
        /// Unity's float Range may return max; NextDouble stays below 1, so here max is reached
        /// only through float rounding or when min equals max.
        /// </summary>
        public static float Range(float min, float max) { return min + (max - min) * (float)s_Rng.NextDouble(); }
    }
}
