using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Forwards a tap or left-click release to doTouchUp on this object only when the raycast's first
/// hit is this object.
/// </summary>
public class BBStandaloneButton : MonoBehaviour
{

	public Camera raycastCamera;
	public LayerMask cullingMask;
	private RaycastHit  hit = new RaycastHit();
	
	public void Update()
	{
		if (Input.touchCount == 1)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Ended)
			{

				// Only a single-finger touch counts, and only on release, so multi-touch gestures
				// never fire the button.
				if (Physics.Raycast(raycastCamera.ScreenPointToRay(Input.GetTouch(0).position), out hit, Mathf.Infinity, cullingMask.value))
				{
					didHit(hit.transform.gameObject);
				}
			}
		}

		// Mouse release is checked only without touches, as touches also arrive as simulated mouse
		// events and would send doTouchUp twice.
		if (Input.touchCount == 0 && Input.GetMouseButtonUp(0))
		{
			if (Physics.Raycast(raycastCamera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, cullingMask.value))
			{
				didHit(hit.transform.gameObject);
			}			
		}
	}

	public void didHit(GameObject hitObject) {
		if (hitObject != gameObject) {
			return;
		}
		gameObject.SendMessage("doTouchUp", SendMessageOptions.DontRequireReceiver);
	}
}
