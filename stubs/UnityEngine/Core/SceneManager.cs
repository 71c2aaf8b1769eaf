// Stand-in for Unity's SceneManagement (UnityEngine.SceneManagement): scenes are builders the host registers.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int m_Index;
        internal string m_Name;

        public string name
        {
            get { return m_Name; }
        }

        public int buildIndex
        {
            get { return m_Index; }
        }

        internal bool valid
        {
            get { return m_Name != null; }
        }
    }

    public static class SceneManager
    {
        /// <summary>
        /// Until the host loads one, the active scene has build index -1 and no name, while a Unity
        /// player always has a loaded active scene.
        /// </summary>
        internal static Scene active = new Scene { m_Index = -1 };

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Host.QueueScene(Host.SceneAt(sceneBuildIndex), null);
        }

        public static void LoadScene(string sceneName)
        {
            Host.QueueScene(Host.SceneNamed(sceneName), null);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation op = new AsyncOperation();
            Host.QueueScene(Host.SceneAt(sceneBuildIndex), op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Host.QueueScene(Host.SceneNamed(sceneName), op);
            return op;
        }
    }
}
