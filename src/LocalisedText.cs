/*
 * Fills a UI Text label with the config string for stringKey and keeps it current. Start looks up
 * the key and applies the regular font when UpdateFontStyle is set. It then registers for font and
 * config-update notifications so both are applied again later. A key with no config string shows
 * "cant find" followed by the key.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalisedText : MonoBehaviour {
	
	public string stringKey;
    public bool UpdateFontStyle;

	private Text textLabel;

	void Start() {
		textLabel = this.gameObject.GetComponent<Text>();
		// With no key the label keeps its authored text and registers no observers, so later
		// notifications never reach it.
		if (stringKey == null || stringKey == string.Empty) {
			return;
		}
		
		SetLabelContentKey(stringKey);
		BBUpdateFont();
		BBNotificationServer.instance.addObserver(this.gameObject, "BBUpdateFont");
		BBNotificationServer.instance.addObserver(this.gameObject, "BBConfigDidUpdate", ConfigDidUpdate);
	}
	
	public void BBUpdateFont() {
        if (UpdateFontStyle) {
            SetFont(FontController.instance.RegularTextFont());
        }
	}
	
	public void ConfigDidUpdate() {
		if (stringKey == null ||stringKey.Length < 1) { return; }
		SetLabelContentKey(stringKey);
	}

	public void AppendContent(string content){
		SetLabelContent(textLabel.text + content);
	}

	public void SetFont(Font font){
		textLabel.font = font;
	}
	
	public void SetColor(Color c){
		textLabel.color = c;
	}

	public void SetLabelContentKey(string key) {
		stringKey = key;
		if (ConfigManager.instance.stringForKey(key) == null) {
			SetLabelContent("cant find "+key);
		} else {
			SetLabelContent(ConfigManager.instance.stringForKey(key));
		}
	}
	
	/// <summary>
	/// Looks up Text again if Start has not run yet, then falls back to a TextMesh; with neither,
	/// the content is dropped.
	/// </summary>
	public void SetLabelContent(string content) {
		if (textLabel == null) {
			textLabel = this.gameObject.GetComponent<Text>();
		}
		if (textLabel == null) {
			TextMesh tm = GetComponent<TextMesh>();
			if (tm != null) {
				tm.text = content;
			}
		} else {
			textLabel.text = content;
		}
	}
	
	public void Clear() {
		textLabel.text = string.Empty;
	}
}
