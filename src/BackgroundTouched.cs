/*
 * A click on this background posts HideAll twice, once as GameEvent.HideAll and once as the UI
 * event flag.
 */
using UnityEngine;

using UnityEngine.EventSystems;

using Tin.Events;
using EventFlag = Tin.Events.EventFlag.UI;

public class BackgroundTouched : MonoBehaviour, IPointerClickHandler {
	public void OnPointerClick (PointerEventData eventData) {
		EventDispatcher.Post(GameEvent.HideAll);
		Tin.Events.EventDispatcher.Post(EventFlag.HideAll);
	}
}
