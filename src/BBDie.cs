/*
 * Holds two alternative visual models of a die: it colors both, shows one of them for the skin the
 * thrower sends, and plays one of two clips at a random lower pitch on hard collisions.
 */
using UnityEngine;

public class BBDie : MonoBehaviour {
   
    public AudioClip sound1;
    public AudioClip sound2;

    public GameObject normalDiceObject;
    public GameObject retroDiceObject;

    public void setDieColor(Color aColor){
        normalDiceObject.GetComponent<Renderer>().material.color = aColor;
        retroDiceObject.GetComponent<Renderer>().material.color = aColor;
    }

    /// <summary>
    /// Reached through SendMessage from the thrower; it only turns on the chosen model and never
    /// turns off the other.
    /// </summary>
    void activateDieForSkin(int skinNumber) {
        // 0 is default.

        if(skinNumber == 0) {
            normalDiceObject.SetActive(true);
        } else {
            retroDiceObject.SetActive(true);
        }
    }

	void OnCollisionEnter(Collision collision) {

        //dont do the collision sound if sound setting is off.
        if(PlayerPrefs.GetInt ("BBSoundEffectsOn") == 0) {
            return;
        } 

        if (collision.relativeVelocity.magnitude > 1) {

            float pitch = Random.value;
            if(Random.value > 0.5) {
                GetComponent<AudioSource>().clip = sound1;
            } else {
                GetComponent<AudioSource>().clip = sound2;
            }

            // A random value in 0–1 becomes -1–0, then -0.25–0, so the final pitch falls between
            // 0.75 and 1.
            pitch -= 1f;
            pitch *= 0.25f;

            GetComponent<AudioSource>().pitch = 1 + pitch;

            GetComponent<AudioSource>().Play();
        }

    }
}
