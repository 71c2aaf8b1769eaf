/*
 * Holds a keyed set of combat button objects and an info text, letting callers look up a button by
 * key, set the info text, or change a button's enabled state through its UIButton.
 */
using Tin.Dictionaries;
using Tin.Events;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CombatButtonsMenu : MonoBehaviour {
	public UnityObjectSet Buttons;
	public TextMeshProUGUI Info;
	public bool ShowChoiceInfo;
	public GameObject UnlockParticle;

    public Tin.TweeningPanel tweener;

    // Use this for initialization
    void Start() {
	}

	//Get a specific button out
	public UIButton GetButton(string s) {
		if (Buttons.ContainsKey(s)) {
			return (Buttons[s] as GameObject).GetComponent<UIButton>();
		}
		else {
			return null;
		}
	}

	// Update is called once per frame
	void Update() {

	}

	public void SetInfo(string s) {
		Info.text = s;
	}

	public void SetChoiceInfo(string choice, string s, bool visible = true) {
    }

    /// <summary>
    /// choice must be a key in Buttons, because GetButton returns null for unknown keys.
    /// </summary>
    public void SetButtonActive(string choice, bool active) {
        UIButton button = GetButton(choice);
        button.SetAnimatedEnable(active);
    }
}
