using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Caches its Button in Start; the other fields are set in the inspector.
/// </summary>
public class BookButton : MonoBehaviour {

	Button button;
	public Image icon;
	public Image ribbon;
	public LocalisedText text;
	// Use this for initialization
	void Start() {
		button = GetComponent<Button>();
	}

	// Update is called once per frame
	void Update() {

	}
}
