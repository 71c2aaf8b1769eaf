/*
 * Fades the UI Graphic on the same object, as Page does with its text, images and link buttons.
 * Each method looks the Graphic up on first use, and TextMeshPro text is routed through TMP_Text.
 */
using Tin;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Graphic))]
public class PageFade : MonoBehaviour {
	Graphic graphic;
	public void SetAlpha (float amt) {
		if (!graphic) {
			graphic = GetComponent<Graphic> ();
		}
		if (graphic is TMP_Text) {
			(graphic as TMP_Text).SetAlpha (amt);
		}
		else {
			graphic.SetAlpha (amt);
		}
	}

	/// <summary>
	/// The third argument makes each cross-fade ignore time scale, so it still runs when the game
	/// is paused.
	/// </summary>
	public void FadeOut (float duration) {
		if (!graphic) {
			graphic = GetComponent<Graphic> ();
		}
		if (graphic is TMP_Text) {
			(graphic as TMP_Text).CrossFadeAlpha (0f, duration, true);
		}
		else {
			graphic.CrossFadeAlpha (0f, duration, true);
		}
	}

	public void FadeIn (float duration, bool ignore_if_at_target = false) {
		if (!graphic) {
			graphic = GetComponent<Graphic> ();
		}
		if (graphic is TMP_Text) {
			(graphic as TMP_Text).CrossFadeAlpha (1f, duration, true);
		}
		else {
			graphic.CrossFadeAlpha (1f, duration, true);
		}
	}

	/// <summary>
	/// Fades to any opacity between 0 and 1 instead of fully in or out.
	/// </summary>
	public void FadeTo (float opacity, float duration) {
		if (!graphic) {
			graphic = GetComponent<Graphic> ();
		}
		if (graphic is TMP_Text) {
			(graphic as TMP_Text).CrossFadeAlpha (opacity, duration, true);
		}
		else {
			graphic.CrossFadeAlpha (opacity, duration, true);
		}
	}
}
