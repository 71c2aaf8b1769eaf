/*
 * Shows the current ambient track name each frame and passes cycle requests to the game's sound
 * controller.
 */
using TMPro;
using UnityEngine;

public class ChangeAmbience : MonoBehaviour {

	public TextMeshProUGUI ambienceValue;

	void Update(){
		ambienceValue.text = BBGameController.instance.SoundFX.AmbientTrack_current.name;
	}

	public void CycleAmbience(int i){
		BBGameController.instance.SoundFX.CycleAmbience(i);
	}
}
