// Stands in for UnityEngine.Caching. The stand-in keeps no download cache, so there is nothing to clear.
namespace UnityEngine
{
    public static class Caching
    {
        public static bool ClearCache()
        {
            return true;
        }
    }
}
