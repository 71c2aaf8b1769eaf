using UnityEngine;

/// <summary>
/// A settings asset loaded once from Resources under its class name (e.g. Resources/TinDebug).
/// Init runs on the first access.
/// </summary>
public class ResourceSingleton<T> : ScriptableObject where T : ResourceSingleton<T>
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<T>(typeof(T).Name);
                if (_instance == null)
                {
                    Debug.LogError("Could not load resource " + typeof(T).Name);
                    return null;
                }
                _instance.Init();
            }
            return _instance;
        }
    }

    public virtual void Init()
    {
    }
}
