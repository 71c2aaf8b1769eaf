// Stand-in for Unity's Mesh (UnityEngine): only its bounds are held.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }
}
