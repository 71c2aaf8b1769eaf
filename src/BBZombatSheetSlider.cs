/*
 * Slides a zombie combat sheet in and out in the same way as the plain sheet slider. It takes its
 * vertical offset from a zombies controller and has that controller lay out its zombies before
 * each slide-in. Setup waits for late load: Start only registers, and lateLoad finds the
 * controller and records the parking position. Until lateLoad runs, the parking position stays at
 * zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class BBZombatSheetSlider : MonoBehaviour
{
	
	public float showPositionX;
	private Vector3 parkingPosition;
	public BBZombatZombiesController zombiesController;

	public float slideInTime = 0.35f;
	public float slideOutTime = 0.2f;
	
	public float skewAngle = 3f;
	
	private Vector3 showPosition = Vector3.zero;
	
	// Use this for initialization
	public void Start ()
	{		
		
		BBNotificationServer.instance.registerForLateLoad(gameObject);
	}
	
	public void lateLoad() {
		if (zombiesController == null) {
			// Falls back to a controller on the same object; showCombatSheet needs one.
			zombiesController = GetComponent<BBZombatZombiesController>();
		}
		
		parkingPosition = transform.localPosition;
	}
	
	private void showCombatSheet() {
		transform.localScale = Vector3.one;
		Vector3 newAngle = transform.localEulerAngles;
		newAngle.z = skewAngle;
		// Runs first because it recomputes slideOffset, which the next lines read.
		zombiesController.updateZombies();
		
		showPosition = Vector3.zero;
		showPosition.x = showPositionX;
		showPosition.y -= zombiesController.slideOffset;
		// The logged value is the offset the sheet is about to use.
		Debug.Log("slide offset " + zombiesController.slideOffset);
		BroadcastMessage("MarkAsChanged", SendMessageOptions.DontRequireReceiver);
		transform.localPositionTo(slideInTime,showPosition);
		transform.localEularAnglesTo(slideInTime,newAngle);
		
	}
	
	private void hideCombatSheet() {
		Vector3 newAngle = transform.localEulerAngles;
		
		newAngle.z = 0f;
		transform.localPositionTo(slideOutTime,parkingPosition);
		transform.localEularAnglesTo(slideOutTime,newAngle);
		Invoke("smash",slideOutTime);
	}
	
	private void smash() {
		transform.localScale = new Vector3(0.001f,0.001f,0.001f);
		BroadcastMessage("MarkAsChanged", SendMessageOptions.DontRequireReceiver);
		
	}
}
