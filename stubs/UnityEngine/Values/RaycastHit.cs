// Stands in for UnityEngine.RaycastHit.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        /// <summary>
        /// Unity lets code set point, distance.
        /// </summary>
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }
}
