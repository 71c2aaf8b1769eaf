using System.Collections;
using UnityEngine;

/// <summary>
/// Fades one music source in to a volume, or out to silence and stop.
/// </summary>
public class BBSoundFader : MonoBehaviour
{
    public AudioSource source;
    public float fadeTime = 1.0f;

    Coroutine fading;

    void Awake() {
        if (source == null) source = GetComponent<AudioSource>();
    }

    /// <summary>
    /// A silent source starts playing from volume 0.
    /// </summary>
    public void FadeToVolume(float volume) {
        if (!source.isPlaying) {
            source.volume = 0;
            source.Play();
        }
        Fade(volume, false);
    }

    public void fadeOut() {
        if (!source.isPlaying) return;
        Fade(0, true);
    }

    void Fade(float volume, bool stop) {
        if (fading != null) StopCoroutine(fading);
        fading = StartCoroutine(FadeRoutine(volume, stop));
    }

    IEnumerator FadeRoutine(float volume, bool stop) {
        float from = source.volume;
        float t = 0;
        while (t < fadeTime) {
            t += Time.deltaTime;
            source.volume = Mathf.Lerp(from, volume, t / fadeTime);
            yield return null;
        }
        source.volume = volume;
        if (stop) source.Stop();
        fading = null;
    }
}
