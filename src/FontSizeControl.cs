/*
 * Steps the saved font size up or down one point at a time within config limits. Each accepted
 * step is saved through FontController and shown in sizeTMP.
 */
using UnityEngine;
using UnityEngine.UI;
using Tin;
using TMPro;

public class FontSizeControl : MonoBehaviour {

	public Text sizeLabel;

	public Text nameLabel;
	
	int fontSize;

	public TextMeshProUGUI sizeTMP;

	int minFontSize = 15;
	int maxFontSize = 45;

	// Use this for initialization
	void Start () {
		fontSize = FontController.GetFontSize();
		sizeTMP.text = fontSize.ToString();

		// These config values replace the 15 and 45 defaults, after the size has already been
		// read.
		minFontSize = ConfigManager.instance.intForKey("minFontSize");
		maxFontSize = ConfigManager.instance.intForKey("maxFontSize");
	}

	public void SetItemFontColor(Color color) {
		sizeTMP.color = color;
		
		nameLabel.color = color;
	}

	public void PlusSize() {
		fontSize ++;

		// At a limit the counter is clamped, nothing is saved and the label keeps its text.
		if (fontSize > maxFontSize) {
			fontSize = maxFontSize;
		} else {
	
			FontController.SetFontSize(fontSize);
			sizeTMP.text = fontSize.ToString();
			
		}
	}

	public void MinusSize() {
		fontSize --;
		
		if (fontSize < minFontSize) {
			fontSize = minFontSize;
		} else {

			FontController.SetFontSize(fontSize);
			sizeTMP.text = fontSize.ToString();
		}
	}
}
