/*
 * Wires the attached Button's click to opening the native achievements screen through
 * AchievementController.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class AchievementsButton : MonoBehaviour {

	void Start() {
		GetComponent<Button>().onClick.AddListener(OpenAchievements);
	}

	void OpenAchievements() {
		AchievementController.instance.ShowNativeAchievements();
	}
}
