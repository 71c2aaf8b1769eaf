using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's notification hub. Objects registered for late load are sent lateLoad once, at the
/// end of the frame they registered in, after every Start of that frame has run.
/// </summary>
public class BBNotificationServer : Tin.NotificationCenter
{
    private static BBNotificationServer sharedInstance = null;
    private List<GameObject> lateLoaders = new List<GameObject>();

    /// <summary>
    /// Finds the scene instance lazily and caches it; it stays null and is logged when none
    /// exists.
    /// </summary>
    public static BBNotificationServer instance
    {
        get
        {
            if (sharedInstance == null)
            {
                sharedInstance = (BBNotificationServer)FindObjectOfType(typeof(BBNotificationServer));

                if (sharedInstance == null)
                    Debug.Log("Could not locate a BBNotificationServer object. You have to have exactly one BBNotificationServer in the scene.");
            }

            return sharedInstance;
        }
    }

    public void registerForLateLoad(GameObject obj)
    {
        if (!lateLoaders.Contains(obj))
            lateLoaders.Add(obj);
    }

    void LateUpdate()
    {
        if (lateLoaders.Count == 0)
            return;

        GameObject[] loading = lateLoaders.ToArray();
        lateLoaders.Clear();
        foreach (GameObject obj in loading)
        {
            if (obj != null)
                obj.SendMessage("lateLoad", SendMessageOptions.DontRequireReceiver);
        }
    }
}
