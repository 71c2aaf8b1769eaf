/*
 * Routes named notifications to observers through a single scene-wide NotifyServer. The instance
 * property finds it with FindObjectOfType on first use and caches it. GetList keeps one NotifyList
 * per message name, creating it the first time an add, remove or post uses that name. A post goes
 * to that list's observers at once, or on the next frame through BBAnimationHelper, which
 * bootstrap uses to announce NotifyServerLoaded.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Mercury
{
    public class NotifyServer : MonoBehaviour
	{
		private static NotifyServer sharedInstance = null;
	    private List<NotifyList> notifications = new List<NotifyList>();

	    public static NotifyServer instance
	    {
            get
            {
                if (sharedInstance == null)
                {
                    sharedInstance = (NotifyServer)FindObjectOfType(typeof(NotifyServer));

                    // If no object is found, only a log is written and null is returned; the next
                    // access searches again.
                    if (sharedInstance == null)
                        Debug.Log("Could not locate a NotifyServer object. You have to have exactly one NotifyServer in the scene.");
                }

                return sharedInstance;
            }
        }

        // Ensure that the instance is destroyed when the game is stopped in the editor.
        void OnApplicationQuit()
        {
            sharedInstance = null;
        }

	    public void bootstrap()
	    {
            BBAnimationHelper.playOnNextFrame(this, () => PostNotification("NotifyServerLoaded"));
        }
	    
	    /// <summary>
	    /// Checks only the cached field, so it returns false until instance has been read
	    /// successfully.
	    /// </summary>
	    public static bool Exists()
	    {
            return sharedInstance != null;
	    }

        public void AddObserver(GameObject obj, string notificationMessage)
		{
            NotifyList list = GetList (notificationMessage);
			list.AddObserver(obj);
		}

	    public void RemoveObserver(GameObject obj, string notificationMessage)
	    {
            NotifyList list = GetList(notificationMessage);
            list.RemoveObserver(obj);
		}

	    public void PostNotification(string notificationMessage)
	    {
	        NotifyList list = GetList(notificationMessage);
	        list.SendNotice(null);
	    }

	    public void PostNotificationNextFrame(string notificationMessage)
	    {
            // The list is looked up inside the delayed callback, so observers added before that
            // frame receive the notice.
            BBAnimationHelper.playOnNextFrame(this, () =>
            {
                NotifyList list = GetList(notificationMessage);
                list.SendNotice(null);
            });
	    }

	    public void PostNotification(string notificationMessage, object notificationObject)
	    {
            NotifyList list = GetList (notificationMessage);
			list.SendNotice (notificationObject);
		}

        NotifyList GetList (string message)
        {
		
            // Linear search that matches messages by exact string value.
            foreach (NotifyList existingList in notifications)
            {
                if (existingList.notificationMessage == message)
                {
                    return existingList;
                }
            }
		
		
            //we havent found a list already made for this message
            NotifyList myList = new NotifyList();
            myList.notificationMessage = message;
            notifications.Add(myList);
            return myList;
        }
	}
}//namespace
