// Stands in for UnityEngine.Collision (the argument of OnCollisionEnter).
namespace UnityEngine
{
    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
    }
}
