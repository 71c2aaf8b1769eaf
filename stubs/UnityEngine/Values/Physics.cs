// Stands in for UnityEngine.Physics: a ray is tested against the world bounds of the live colliders; nothing moves.
namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static float bounceThreshold = 2f;

        // The nearest enabled collider on a layer in the mask whose box the ray enters within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                float enter = Enter(ray, c.bounds);
                if (enter < 0f || enter > maxDistance || (hitInfo.collider != null && enter >= hitInfo.distance))
                    continue;
                hitInfo = new RaycastHit { collider = c, distance = enter, point = ray.origin + ray.direction * enter };
            }
            return hitInfo.collider != null;
        }

        // Where the ray comes into the box, or -1 when it misses it or starts inside it.
        static float Enter(Ray ray, Bounds b)
        {
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z }, direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] low = { b.min.x, b.min.y, b.min.z }, high = { b.max.x, b.max.y, b.max.z };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = origin[i], d = direction[i], min = low[i], max = high[i];
                if (d == 0f)
                {
                    if (o < min || o > max)
                        return -1f;
                    continue;
                }
                float t1 = (min - o) / d, t2 = (max - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return near >= 0f && near <= far ? near : -1f;
        }
    }
}
