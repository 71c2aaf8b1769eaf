namespace Tin
{
    public static class Math
    {
        /// <summary>
        /// Maps v from the range in to the range out, without clamping: Map(0, 1, 10, 20, 0.5f)
        /// gives 15.
        /// </summary>
        public static float Map(float inMin, float inMax, float outMin, float outMax, float v)
        {
            return outMin + (v - inMin) * (outMax - outMin) / (inMax - inMin);
        }

        public static bool Approximately(float a, float b)
        {
            return UnityEngine.Mathf.Approximately(a, b);
        }
    }
}
