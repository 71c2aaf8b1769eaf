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
	/// Post iterates without the lock, so adding or removing receivers from inside a listener
	/// alters the list mid-loop.
	/// </summary>
	public static void Post(GameEvent context) {
		foreach(EventListener listener in receivers) {
			listener.Invoke(context);
		}
	}
}
