/*
 * Waits 0.2 seconds, calls Hide on the tween, then deactivates this object after the tween's
 * tweenTime.
 */
using UnityEngine;

public class BlackFade : MonoBehaviour {
	public TweenItemColor tween;
	// Use this for initialization
	void Start () {
		Invoke ("StartTween", 0.2f);
	}

	void StartTween () {
		tween.Hide ();
		Invoke ("DisableObject", tween.tweenTime);
	}

	void DisableObject () {
		gameObject.SetActive (false);
	}
}
