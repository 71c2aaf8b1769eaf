/*
 * Keeps a list of GameObjects that receive one message name through Unity SendMessage. Each
 * observer is added only once, and removals requested while a notice is being sent are queued and
 * applied after the send.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mercury
{
	public class NotifyList
	{
	    private bool isSending;
        private List<GameObject> objectList = new List<GameObject>();
	    private List<GameObject> objectsToRemove = new List<GameObject>();
	    public string notificationMessage = string.Empty;
		
		public void AddObserver(GameObject obj)
		{
		    if (!objectList.Contains(obj))
		    {
		        objectList.Add(obj);
		    }
		}

	    public void RemoveObserver(GameObject obj)
	    {
	        // Removal during a send is deferred so the list being looped over in SendNotice keeps
	        // its size.
	        if (isSending)
	        {
	            objectsToRemove.Add(obj);
	        }
	        else if (objectList.Contains(obj))
	        {
	            objectList.Remove(obj);
	        }
	    }

	    //send notice of a change to all observers
	    // notificationObject is usually the notifier ... (many to one)
	    public void SendNotice(object notificationObject)
	    {
	        isSending = true;
            if (notificationMessage == string.Empty) return;
	        for (int i = 0; i < objectList.Count; i++)
	        {
	            GameObject obj = objectList[i];
	            // The null check skips observers whose GameObject has been destroyed.
	            // DontRequireReceiver lets objects without a matching method be passed over
	            // silently, and a null notificationObject sends the message without an argument.
	            if (obj != null)
	            {
	                if (notificationObject == null) obj.SendMessage(notificationMessage, SendMessageOptions.DontRequireReceiver);
	                else obj.SendMessage(notificationMessage, notificationObject, SendMessageOptions.DontRequireReceiver);
	            }
	        }

	        isSending = false;
	        // Applies removals queued during sending, then empties the queue.
	        for (int i = 0; i < objectsToRemove.Count; i++)
	            if (objectList.Contains(objectsToRemove[i])) objectList.Remove(objectsToRemove[i]);
	        objectsToRemove.Clear();
        }
	}

}//namespace
