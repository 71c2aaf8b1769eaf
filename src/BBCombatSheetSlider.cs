/*
 * Slides a sheet panel between its starting local position and a show position, tweening its
 * position and z tilt each way. showCombatSheet restores full scale, asks the controller delegate
 * to run updateDisplay, marks children changed, then tweens in. hideCombatSheet tweens back to the
 * parked position and, once slideOutTime has passed, shrinks the object through smash. Nothing in
 * this class calls either method.
 */
using UnityEngine;
using UnityEngine.UI;

public class BBCombatSheetSlider : MonoBehaviour
{
	public float showPositionX;
	private Vector3 parkingPosition;
	public GameObject controllerDelegate;

	public float slideInTime = 0.35f;
	public float slideOutTime = 0.2f;

	public float skewAngle = 3f;

	public float slideOffset = 65f;
	
	private Vector3 showPosition = Vector3.zero;
	
	// Use this for initialization
	void Start () {
		// Without a delegate, the object sends updateDisplay to itself.
		if (controllerDelegate == null) {
			controllerDelegate = gameObject;
		}
		// The position at Start is where the sheet returns when hidden.
		parkingPosition = transform.localPosition;
	}

	private void showCombatSheet() {
		transform.localScale = Vector3.one;
		Vector3 newAngle = transform.localEulerAngles;
		// Only z changes; the tween keeps the current x and y angles.
		newAngle.z = skewAngle;
		controllerDelegate.SendMessage("updateDisplay",SendMessageOptions.DontRequireReceiver);

		showPosition = Vector3.zero;
		showPosition.x = showPositionX;
		// The target is (showPositionX, -slideOffset, 0); the default offset gives y = -65.
		showPosition.y -= slideOffset;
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
		// The object is scaled to a thousandth, not deactivated; showCombatSheet sets it back to
		// one.
		transform.localScale = new Vector3(0.001f,0.001f,0.001f);
		BroadcastMessage("MarkAsChanged", SendMessageOptions.DontRequireReceiver);

	}
}
