using System.Collections.Generic;
using UnityEngine;

public static partial class EventDispatcher {

	
	static List<EventListener> receivers = new List<EventListener>();

	public static void AddReceiver(EventListener aListener) {
		lock(receivers){
			receivers.Add(aListener);
		}
	}

	public static void RemoveReceiver(EventListener aListener) {
		lock(receivers){
			receivers.Remove(aListener);
		}
	}

	/// <summary>
	/// Post iterates a copy taken under the lock, so a listener may add or remove receivers.
	/// </summary>
	public static void Post(GameEvent context) {
		EventListener[] listeners;
		lock(receivers){
			listeners = receivers.ToArray();
		}
		foreach(EventListener listener in listeners) {
			listener.Invoke(context);
		}
	}
}
