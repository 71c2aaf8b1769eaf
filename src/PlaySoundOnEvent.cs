using UnityEngine;

public class PlaySoundOnEvent : MonoBehaviour
{
	public AudioClip Clip;
	
	void PlaySound()
	{
		// A missing key counts as off, so sounds stay silent until it is set to nonzero.
		if(PlayerPrefs.GetInt("BBSoundEffectsOn", 0) == 0) // Sound Effects Off
		{
			// Don't Play Sound
			return;
		}
		AudioSource.PlayClipAtPoint(Clip, this.transform.position);
	}
}
