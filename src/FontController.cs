/*
 * Holds the selectable font sets and a scene singleton found lazily. It also persists the chosen
 * set index under "Font Set" and the font size under "Font Size" through Data. Size changes are
 * broadcast as "BBUpdateFont".
 */
using UnityEngine;
using TMPro;
using Tin;

[System.Serializable]
public class BBFontSet {
	public string fontKey;
	public Font regular;
	public Font bold;
	public Font italic;
}

[System.Serializable]
public class TinFont {
	public string fontKey;
	public TMP_FontAsset fontAsset;
}

public class FontController : MonoBehaviour {

	public static float staticFontCharacterSize = 0.5f;

	public bool dynamicFonts = true;

	public int currentFontSetIndex;
	public BBFontSet[] fontSets;
	public BBFontSet[] fontSetsLOW;
	public TinFont[] TinFonts;

	public TMP_FontAsset Default;

	private static FontController sharedInstance;

	public static FontController instance {
		get {
			// The search runs only while no instance is cached. Without one the getter returns
			// null, so the static font helpers below throw.
			if (sharedInstance == null) {
				sharedInstance = FindObjectOfType (typeof(FontController)) as FontController;
				if (sharedInstance == null) {
					Debug.Log ("Could not locate a BBFontController object. You have to have exactly one BBFontController in the scene.");
					return null;
				}
			}
			return sharedInstance;
		}
	}

	public Font labelFont;
	public Font handwrittenFont;

	// Use this for initialization
	void Start () {
			// Restores the saved set index.
			currentFontSetIndex = Data.Get<int>("Font Set");
	}

	public void IncrementFontSetIndex(int increment){
		
		// Wraps around TinFonts: with 3 fonts, index 2 plus 1 gives 0, and 0 minus 1 gives 2.
		currentFontSetIndex += increment;
		
		if (currentFontSetIndex >= TinFonts.Length) {
			currentFontSetIndex = 0;
		}

		if (currentFontSetIndex < 0) {
			currentFontSetIndex = TinFonts.Length -1;
		}
		Data.Set("Font Set", currentFontSetIndex);

	}

	public Font RegularTextFont(){
		// fontSets is read with the same index as TinFonts, so the arrays must line up.
		return fontSets[currentFontSetIndex].regular;
	}

	public TMP_FontAsset RegularFontAsset() {
		return TinFonts[currentFontSetIndex].fontAsset;
	}

	public Font BoldTextFont(){
		return fontSets[currentFontSetIndex].bold;
	}

	public Font ItalicTextFont() {
		return fontSets[currentFontSetIndex].italic;
	}

	public string KeyForTextFont() {
		return TinFonts[currentFontSetIndex].fontKey;
	}

	public static void SetLabelFont(TextMesh theMesh) {

		Font f = instance.labelFont;

			  theMesh.font = f;
			  // The renderer's material is taken from the font so the glyph texture matches.
			  theMesh.GetComponent<Renderer>().material = f.material;
				
	}

	public static void SetHandwrittenFont(TextMesh theMesh) {

		Font f = instance.handwrittenFont;

			  theMesh.font = f;
			  theMesh.GetComponent<Renderer>().material = f.material;
	}

	public static int GetFontSize() {
		
		
		int i = Data.Get<int>("Font Size");
		// Zero counts as unset; the configured default is saved and returned.
		if (i == 0) {
			i = ConfigManager.instance.intForKey("unityDefaultFontScale");
			Data.Set("Font Size", i);
		}

		return i;
	}

	public static int GetDefaultFontSize() {
		return ConfigManager.instance.intForKey("unityDefaultFontScale");
	}

	public static void SetFontSize(int newSize) {
		Data.Set("Font Size", newSize);
		BBNotificationServer.instance.postNotification("BBUpdateFont");
	}
}
