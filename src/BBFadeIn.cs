/*
 * Fades a TextMesh in. Start sets the alpha of the font's material to zero, and after fadeDelay
 * seconds a coroutine raises it to one over fadeTime seconds.
 */
using UnityEngine;
using System.Collections;

public class BBFadeIn : MonoBehaviour {

    TextMesh theText;
    public float fadeTime = 1.0f;
    public float fadeDelay = 1.0f;
    public float animFPS = 30.0f;

    // Use this for initialization
    void Start() {
        theText = this.GetComponent<TextMesh>();
        Color c = theText.font.material.color;
        c.a = 0.0f;

        theText.font.material.color = c;
        Invoke("startFade", fadeDelay);
    }

    public void startFade() {
        StartCoroutine(doFade());
    }

    IEnumerator doFade() {
        float fStartTime = Time.time;
        float fLerpLength = fadeTime;
        float fCurrLerp = (Time.time - fStartTime) / fLerpLength;
        Color currentColor = theText.font.material.color;
        currentColor.a = 0.0f;
        // Mathf.Lerp clamps its fraction, so the final pass, where the fraction is above one,
        // leaves alpha at exactly 1.
        while (fCurrLerp <= 1.0f) {
            fCurrLerp = (Time.time - fStartTime) / fLerpLength;
            currentColor.a = Mathf.Lerp(0.0f, 1.0f, fCurrLerp);
            theText.font.material.color = currentColor;
            yield return null;
        }
    }
}
