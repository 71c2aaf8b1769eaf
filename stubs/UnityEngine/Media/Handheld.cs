// Stand-in for Unity's Handheld and Gizmos (UnityEngine): nothing is shown.
namespace UnityEngine
{
    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }

    public static class Handheld
    {
        /// <summary>
        /// Shows nothing and answers true; Unity plays the movie.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            return true;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
