using UnityEngine;

namespace Tin
{
    /// <summary>
    /// Axis-aligned bounding-box helpers built on min and max corners.
    /// </summary>
    public static class UtilityBounds
    {
        /// <summary>
        /// Find the Axis Aligned Bounding Box for a given set of points.
        /// </summary>
        /// <param name="positions">Positions.</param>
        public static Bounds GetBounds(Vector3[] positions)
        {
            // An empty array gives a zero-size box at the origin rather than throwing.
            Vector3 first = positions.Length > 0 ? positions[0] : Vector3.zero;

            Vector3 min = first, max = first;
            float xmin = first.x, xmax = min.x,
                  ymin = first.y, ymax = min.y,
                  zmin = first.z, zmax = min.z;

            // Starts at 1 because the first point already seeds every min and max.
            for (int i = 1; i < positions.Length; i++)
            {
                Vector3 p = positions[i];
                xmin = Mathf.Min(xmin, p.x);
                xmax = Mathf.Max(xmax, p.x);
                ymin = Mathf.Min(ymin, p.y);
                ymax = Mathf.Max(ymax, p.y);
                zmin = Mathf.Min(zmin, p.z);
                zmax = Mathf.Max(zmax, p.z);
            }

            // Example: points (0,0,0) and (2,4,6) give centre (1,2,3) and size (2,4,6).
            return MinMax(new Vector3(xmin, ymin, zmin), new Vector3(xmax, ymax, zmax));
        }

        /// <summary>
        /// Returns 8 corners for the provided bounds
        /// </summary>
        public static void GetCorners(Bounds bounds, ref Vector3[] corners)
        {
            // Resize keeps an existing array of eight and creates one if corners is null.
            System.Array.Resize(ref corners, 8);

            Vector3 min = bounds.min, max = bounds.max;
            // Indices 0 to 3 are the bottom face and 4 to 7 the top, each face walked around its
            // edge.
            corners[0] = min;
            corners[1] = new Vector3(max.x, min.y, min.z);
            corners[2] = new Vector3(max.x, min.y, max.z);
            corners[3] = new Vector3(min.x, min.y, max.z);
            corners[4] = max;
            corners[5] = new Vector3(max.x, max.y, min.z );
            corners[6] = new Vector3(min.x, max.y, min.z);
            corners[7] = new Vector3(min.x, max.y, max.z);
        }

        /// <summary>
        ///	Find the average and difference between min & max
        /// </summary>
        public static Bounds MinMax(Vector3 min, Vector3 max)
        {
            // Bounds takes a full size, so the difference is passed whole, not halved.
            Vector3 middle = (min + max) / 2f;
            Vector3 difference = max - min;
            return new Bounds(middle, difference);
        }

        /// <summary>
        /// Combines the bounds into a single large set of encompassing bounds
        /// </summary>
        /// <param name="bounds">Bounds.</param>
        public static Bounds CombineBounds(Bounds[] bounds)
        {
            // An empty array returns a zero-size box at the origin.
            if (bounds.Length == 0) return new Bounds();

            Bounds first = bounds[0];

            Vector3 center = first.center, extent = first.extents;

            Vector3 min = center - extent, max = center + extent;

            float xmin = min.x, xmax = max.x,
                  ymin = min.y, ymax = max.y,
                  zmin = min.z, zmax = max.z;

            //Get the distance for the min and max from each bound 
            for (int i = 1; i < bounds.Length; i++)
            {
                Bounds b = bounds[i];
                Vector3 c = b.center, e = b.extents;
                Vector3 m = c - e, p = c + e;

                xmin = Mathf.Min(xmin, m.x);
                xmax = Mathf.Max(xmax, p.x);
                ymin = Mathf.Min(ymin, m.y);
                ymax = Mathf.Max(ymax, p.y);
                zmin = Mathf.Min(zmin, m.z);
                zmax = Mathf.Max(zmax, p.z);
            }

            return UtilityBounds.MinMax(new Vector3(xmin, ymin, zmin), new Vector3(xmax, ymax, zmax));
        }

        /// Provides a bounds aligned to the world with the proper bounds of the input
        public static Bounds AABB(Mesh mesh, Matrix4x4 transform)
        {
            Bounds bounds = mesh != null ? mesh.bounds : new Bounds();
            return AABB(bounds, transform);
        }

        /// Provides a bounds aligned to the world with the proper bounds of the input
        public static Bounds AABB(Bounds input, Matrix4x4 transform)
        {
            Vector3[] corners = null;
            GetCorners(input, ref corners);

            // All eight corners are transformed, so a rotation or reflection still gives the
            // world-aligned box around them.
            for (int i = 0; i < corners.Length; i++)
                corners[i] = transform.MultiplyPoint3x4(corners[i]);

            return GetBounds(corners);
        }

        /// Finds the center point of the lowest plane of the given bounds.
        public static Vector3 FindBase(Bounds input)
        {
            // Keeps the centre's x and z and drops y to the lowest face.
            Vector3 c = input.center;
            return new Vector3(c.x, input.min.y, c.z);
        }
    }
}
