/*
 * Wraps a Button with an optional flip animation for enabling and disabling: when a disabled icon
 * is assigned, the icon turns half a revolution and the disabled overlay swaps, otherwise the
 * button object is simply shown or hidden.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIButton : MonoBehaviour {

	[SerializeField] Button button;
	public Image icon;
	public Image ribbon;
    public Image disabledicon;
	public LocalisedText text;
	public ParticleSystem iconparticle;
    Quaternion disabled_rot = Quaternion.Euler(0,180,0);
    Quaternion enabled_rot = Quaternion.Euler(0, 0, 0);
    // Use this for initialization
    void Start () {
		button = GetComponent<Button>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetAnimatedEnable(bool active) {
        // No-op when the button's state already matches: interactable for an animated button, active otherwise.
        if((disabledicon != null ? button.interactable : button.gameObject.activeSelf) == active) {
            return;
        }
        if(disabledicon != null) {
            StartCoroutine(AnimatedEnableRoutine(active));
        } else {
            button.gameObject.SetActive(active);
        }
    }

    IEnumerator AnimatedEnableRoutine(bool a) {
        // Interactability changes at once; only the visuals animate. The icon turns between 180
        // and 0 degrees of yaw over 0.5 seconds, and the disabled icon switches after 0.25
        // seconds, while the icon is edge-on.
        button.interactable = a;
        var total = 0.5f;
        for (float current = 0; (current += Time.deltaTime) < total;) {
            icon.transform.rotation = Quaternion.Slerp(a ? disabled_rot : enabled_rot, a ? enabled_rot : disabled_rot, current / total);
            if(current > total/2) {
                disabledicon.gameObject.SetActive(!a);
            }
            yield return null;
        }
        yield return null;
    }

    public void EmitIcon() {
		iconparticle.Emit(25);
	}
}
