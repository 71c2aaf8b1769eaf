// Stands in for UnityEngine.Random, backed by System.Random.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            // A seed repeats the same sequence, but its numbers differ from those Unity gives for
            // that seed, because System.Random makes them.
            generator = new System.Random(seed);
        }

        // Inclusive at both ends.
        public static float value
        {
            get { return (float)(generator.Next(0, 0x1000000 + 1) / (double)0x1000000); }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // Excludes max; with max below min the result lies in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + (long)(generator.NextDouble() * ((long)maxExclusive - minInclusive)));
            if (minInclusive > maxExclusive)
                return (int)(minInclusive - (long)(generator.NextDouble() * ((long)minInclusive - maxExclusive)));
            return minInclusive;
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = insideUnitSphere;
                    float sqr = v.sqrMagnitude;
                    if (sqr > 0.0001f) return v / Mathf.Sqrt(sqr);
                }
            }
        }

        // Uniform over all rotations (Shoemake's method).
        public static Quaternion rotation
        {
            get
            {
                double u1 = generator.NextDouble();
                double u2 = generator.NextDouble() * System.Math.PI * 2.0;
                double u3 = generator.NextDouble() * System.Math.PI * 2.0;
                double a = System.Math.Sqrt(1.0 - u1);
                double b = System.Math.Sqrt(u1);
                return new Quaternion((float)(a * System.Math.Sin(u2)), (float)(a * System.Math.Cos(u2)),
                    (float)(b * System.Math.Sin(u3)), (float)(b * System.Math.Cos(u3)));
            }
        }
    }
}
