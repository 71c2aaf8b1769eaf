/*
 * Keeps a TextMeshPro label showing the config string under stringKey. Start applies the key and,
 * when UpdateFontStyle is set, the regular font. It then registers with the notification server
 * for font and config updates, so a label with no key at Start never registers. A key with no
 * config entry shows "cant find" followed by the key.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// LocalisedText for TextMeshPro labels: the text comes from a config key.
/// </summary>
[RequireComponent(typeof(TMP_Text))]
public class LocalisedTMP : MonoBehaviour {

	public string stringKey;
	public bool UpdateFontStyle;

	private TMP_Text textLabel;

	void Start() {
		textLabel = GetComponent<TMP_Text>();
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
			SetFont(FontController.instance.RegularFontAsset());
		}
	}

	public void ConfigDidUpdate() {
		if (stringKey == null || stringKey.Length < 1) { return; }
		SetLabelContentKey(stringKey);
	}

	public void SetFont(TMP_FontAsset font) {
		// SetFont and SetLabelContent can run before Start, so each fetches the component itself.
		if (textLabel == null) {
			textLabel = GetComponent<TMP_Text>();
		}
		textLabel.font = font;
	}

	public void SetLabelContentKey(string key) {
		stringKey = key;
		if (ConfigManager.instance.stringForKey(key) == null) {
			SetLabelContent("cant find " + key);
		} else {
			SetLabelContent(ConfigManager.instance.stringForKey(key));
		}
	}

	public void SetLabelContent(string content) {
		if (textLabel == null) {
			textLabel = GetComponent<TMP_Text>();
		}
		textLabel.text = content;
	}
}
