/*
 * Plays lightning in an endless loop. After a random wait of 0.75 to 13.75 seconds, it plays
 * thunder at a random pitch between 0.5 and 1.5. It then flashes the image effect for one frame,
 * pauses six frames, flashes one frame, pauses a random time under 0.2 s and flashes one more
 * frame.
 */
using UnityEngine;
using System.Collections;

public class BBLightningEffect : MonoBehaviour {

    public ImageEffectBase effect;
    public AudioSource thunder;
    
    // Use this for initialization
	void Start () {
        // The coroutine is started by name, so StopCoroutine("boomCrash") can end the loop.
        StartCoroutine("boomCrash");
	}
	
	IEnumerator boomCrash(){
        while (true){
            yield return new WaitForSeconds(0.75f + Random.value * 13.0f);
            thunder.pitch = 0.5f + Random.value * 1.0f;
            thunder.Play();
            effect.enabled = true;
            yield return null;
            effect.enabled = false;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            effect.enabled = true;
            yield return null;
            effect.enabled = false;
            yield return new WaitForSeconds(Random.value * 0.2f);
            effect.enabled = true;
            yield return null;
            effect.enabled = false;
        }
    }
}
