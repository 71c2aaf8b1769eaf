/*
 * Moves through FontController's font sets and relabels itself with the current set's localised
 * name.
 */
using UnityEngine;
using TMPro;
public class FontStyleControl : MonoBehaviour {

	public LocalisedText styleLabel;

	public LocalisedTMP styleTMP;

	// Use this for initialization
	public void Start () {
		// The label key is the set's font key followed by " font name".
		styleTMP.SetLabelContentKey(FontController.instance.KeyForTextFont()+" font name");
	}

	public void NextFont()
	{
		FontController.instance.IncrementFontSetIndex(1);

		UpdateFont();
	}

	public void LastFont()
	{
		FontController.instance.IncrementFontSetIndex(-1);

		UpdateFont();
	}

	void UpdateFont(){
		styleTMP.SetLabelContentKey(FontController.instance.KeyForTextFont()+" font name");
		// Other listeners are told about the change before this label switches to the new font
		// asset.
		BBNotificationServer.instance.postNotification("BBUpdateFont");
		styleTMP.SetFont(FontController.instance.RegularFontAsset());
	}
}
