/*
 * Animates a renderer's material colour between two colours over fadeDuration seconds. The fade
 * starts fadeDelay seconds after Start, or when startFade or startFadeIn is called, and the object
 * can be removed once it ends.
 */
using UnityEngine;
using System.Collections;

public class BBFader : MonoBehaviour {

    public bool fadeOnStart;
    public Color startColor = Color.grey;
    public Color endColor = Color.grey;
    public float fadeDuration = 1.0f;
    public float fadeDelay = 1.0f;
    public bool destroyAfterFade = true;

    // Use this for initialization
    void Start() {
        if (fadeOnStart) {
            Invoke("startFade", fadeDelay);
        }
    }

    public void startFade() {
        StartCoroutine(doFade(fadeDuration, startColor, endColor, destroyAfterFade));
    }

    /// <summary>
    /// The reverse fade, from endColor back to startColor.
    /// </summary>
    public void startFadeIn(bool destroy) {
        StartCoroutine(doFade(fadeDuration, endColor, startColor, destroy));
    }

    /// <summary>
    /// These parameters shadow the fields of the same names, which lets startFadeIn run the same
    /// fade with the colours swapped.
    /// </summary>
    IEnumerator doFade(float duration, Color startColor, Color endColor, bool destroyAfterFade) {
        float fStartTime = Time.time;
        float fLerpLength = duration;
        float fCurrLerp = (Time.time - fStartTime) / fLerpLength;
        GetComponent<Renderer>().material.color = startColor;
        while (fCurrLerp <= 1.0f) {
            fCurrLerp = (Time.time - fStartTime) / fLerpLength;
            GetComponent<Renderer>().material.color = Color.Lerp(startColor, endColor, fCurrLerp);
            yield return null;
        }
        // deleteSprite is broadcast to this object and its children before Destroy, so they can
        // respond before the object goes away.
        if (destroyAfterFade) {
            gameObject.BroadcastMessage("deleteSprite", SendMessageOptions.DontRequireReceiver);
            Destroy(gameObject);
        }
    }
}
