/*
 * Lays out story text on one page by appending to TextMeshPro boxes and moving on to the next box
 * when the current one is full. inUseTexts points at one of three box arrays (regular, image or
 * initial), textIndex picks the box being filled, and pageContent keeps a copy of each box's text.
 * AddText, AddButton and AddInitial test the fit with CanFitVertical and CanFitHorizontal before
 * appending, and return false once the last box is full. Clear puts every box back to regular mode
 * and hands the link buttons back to LayoutLinkManager. EndPage refreshes the text and places the
 * spacer, and NewSection sets the page number, header and spacer sprite.
 */
using Tin;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Page : MonoBehaviour {
	public Image maskImage;
	public RawImage header;
	public TextMeshProUGUI[] regularTexts;
	public TextMeshProUGUI[] imageTexts;
	public TextMeshProUGUI[] initialTexts;
	[HideInInspector]
	public TextMeshProUGUI[] inUseTexts;
	public TextMeshProUGUI pageNumber;
	public TextMeshProUGUI basicHeader;
	public Image Backing;
	public Image Initial;
	public ShowFullScreenRawImage raw_image;
	public Transform buttonContainer;
	public Transform imageContainer;
	public Transform initialPageContainer;
	public Image spacerImage;
	public PageFade[] pageFades;
	public Image placeHolder;

	/// <summary>
	/// AddText only tries hyphenation for text of at least this many characters that overflows
	/// horizontally.
	/// </summary>
	private const int HYPHENATION_MIN = 8;

	public bool landscapePage = false;
	int textIndex = 0;
	public int TextIndex { get { return textIndex; } }
	/// <summary>
	/// Valid only while textIndex is below inUseTexts.Length. AddText and AddButton check the last
	/// index before incrementing, and MoveToNextIndex clamps.
	/// </summary>
	public TextMeshProUGUI ThisText { get { return inUseTexts[textIndex]; } }
	public string ThisTextContent { get { return pageContent[textIndex]; } }
	/// <summary>
	/// One entry per box in the active array, written by AddText and AddButton and read by IsEmpty.
	/// </summary>
	string[] pageContent;

	Canvas canvas;
	float defaultFontSize;

	public int tokenIndex;
	public int pageIndex;

	/// <summary>
	/// Starts in regular mode with every entry empty so IsEmpty is true before any text is added.
	/// The default font size cached here is the base for button scaling in PlaceButton.
	/// </summary>
	void Awake () {
		canvas = GetComponentInParent<Canvas> ();
		defaultFontSize = FontController.GetDefaultFontSize ();
		inUseTexts = regularTexts;
		pageContent = new string[inUseTexts.Length];
		for (int i = 0; i < inUseTexts.Length; i++) {
			pageContent [i] = string.Empty;
		}
		pageFades = GetComponentsInChildren<PageFade> ();
	}

	/// <summary>
	/// Null entries count as empty, which is what Clear leaves behind.
	/// </summary>
	public bool IsEmpty () {
		for (int i = 0; i < pageContent.Length; i++) {
			if (pageContent [i] != null && pageContent [i] != string.Empty) {
				return false;
			}
		}
		return true;
	}

	string style_current = "normal";
	/// <summary>
	/// Closes the tag of the previous style, then opens the new one, so at most one of i, b, u or s
	/// is open. Example: italic then bold appends "&lt;/i&gt;&lt;b&gt;". An unrecognised name such
	/// as "normal" appends nothing but still becomes the current style.
	/// </summary>
	public void SetStyle (string style) {
		if (style != style_current) {
			switch (style_current) {
			case "italic":
				ThisText.text += "</i>";
				break;
			case "bold":
				ThisText.text += "</b>";
				break;
			case "underline":
				ThisText.text += "</u>";
				break;
			case "strikethrough":
				ThisText.text += "</s>";
				break;
			}

			switch (style) {
			case "italic":
				ThisText.text += "<i>";
				break;
			case "bold":
				ThisText.text += "<b>";
				break;
			case "underline":
				ThisText.text += "<u>";
				break;
			case "strikethrough":
				ThisText.text += "<s>";
				break;
			}
		}
		style_current = style;

		// Regenerates the mesh so the text info reflects the tags just appended.
		ThisText.ForceMeshUpdate ();
	}

	string align_current = "normal";
	/// <summary>
	/// Appends "&lt;/align&gt;" on every change and then an opening tag only for "centre", "left"
	/// or "right". Any other value leaves no alignment tag open.
	/// </summary>
	public void SetAlignment (string align) {
		if (align != align_current) {
			ThisText.text += "</align>";
		}

		switch (align) {
		case "centre":
			ThisText.text += "<align=center>";
			break;
		case "left":
			ThisText.text += "<align=left>";
			break;
		case "right":
			ThisText.text += "<align=right>";
			break;
		}
		align_current = align;
	}

	// not retro == fantasy skin (!)
	public void SetRetroMode (bool retro) {
		// Retro shows the book title as plain text in place of the header image and uses the retro
		// page sprite for this orientation.
		header.enabled = !retro;
		basicHeader.text = retro ? BBGameController.instance.book.bookData.Title : string.Empty;
		Backing.sprite = retro ? ActionControl.CurrentSkin.RetroPageSkin (landscapePage) : ActionControl.CurrentSkin.PageSkin (landscapePage);
	}

	/// <summary>
	/// -1 means no box has been measured yet, so the first UpdateTextRect always reads a rect.
	/// </summary>
	int rectTextIndex = -1;
	Rect textRect;
	RectTransform textRectTransform;
	/// <summary>
	/// force is needed after inUseTexts is swapped, because textIndex can stay the same while the
	/// box it refers to changes.
	/// </summary>
	void UpdateTextRect (bool force = false) {
		if (textIndex != rectTextIndex || force) {
			rectTextIndex = textIndex;
			textRectTransform = inUseTexts [textIndex].rectTransform;
			textRect = textRectTransform.rect;
		}
	}

	/// <summary>
	/// Estimates height as lineCount times the first line's height plus lineCount times
	/// lineSpacing, and requires it to be strictly below the box height. Example: 10 lines of 30
	/// with spacing 2 give 320, which fits a 330 box but not a 320 one.
	/// </summary>
	bool CanFitVertical (string text) {
		UpdateTextRect ();
		float textBoxHeight = textRect.height;
		string checkStr = ThisText.text + (text);
		// Brings layout and rect sizes up to date before measuring.
		Canvas.ForceUpdateCanvases ();
		TMP_TextInfo info = ThisText.GetTextInfo (checkStr);
		float actualHeight = info.lineCount * info.lineInfo [0].lineHeight;
		actualHeight += info.lineCount * ThisText.lineSpacing;
		return actualHeight < textBoxHeight;
	}

	/// <summary>
	/// The last line's extent width plus buffer must be strictly below the box width. AddButton
	/// passes the button's width as buffer to leave room for the button after the text.
	/// </summary>
	bool CanFitHorizontal (string text, float buffer = 0f) {
		UpdateTextRect ();
		float textBoxWidth = textRect.width;
		string checkStr = this.inUseTexts [textIndex].text + (text);
		Canvas.ForceUpdateCanvases ();
		TMP_TextInfo info = this.inUseTexts [textIndex].GetTextInfo (checkStr);
		var lastLine = TMP_Extensions.lastLine (this.inUseTexts [textIndex]);
		Extents extents = lastLine.lineExtents;
		float actualWidth = extents.max.x - extents.min.x;
		actualWidth += buffer;
		return actualWidth < textBoxWidth;
	}

	/// <summary>
	/// Works only in regular mode with the "Big Initials" setting nonzero. Leading non-letters are
	/// stripped from the lowercased word, for example "\"Once" becomes "once": the sprite for 'o'
	/// is loaded and prefix + "nce" + suffix is appended.
	/// </summary>
	public bool AddInitial (string word, string prefix = "", string suffix = "") {
		if (inUseTexts != regularTexts || Tin.Data.Get<int> ("Big Initials", 0) == 0) {
			return false;
		}

		word = word.ToLower ();
		char first_character = word [0];
		while (!char.IsLetter (first_character)) {
			if (word.Length <= 1) {
				return false;
			}
			word = word.Substring (1);
			first_character = word [0];
		}

		Initial.sprite = Resources.Load<Sprite> ("Assets/Letters/assets/" + first_character);
		initialPageContainer.gameObject.SetActive (true);
		string backupStr = ThisText.text;
		// Current text moves into the first initial box with paragraph breaks, double spaces and
		// quote marks removed.
		backupStr = backupStr.Replace ("\n\n", string.Empty).Replace ("  ", string.Empty);
		backupStr = backupStr.Replace ("'", string.Empty).Replace ("\"", string.Empty);
		backupStr = backupStr.Trim ();
		inUseTexts = initialTexts;
		textIndex = 0;
		ThisText.text = backupStr;
		UpdateTextRect (true);

		bool itFits = AddText (prefix + word.Substring (1) + suffix);
		if (itFits) {
			return true;
		}
		else {
			// When the rest does not fit, the whole page is reset, not just the initial.
			Clear ();
			return false;
		}
	}

	public void AddImage (Sprite imageSprite) { }

	/// <summary>
	/// Does nothing without raw_image. Otherwise it shows the image and routes later text into
	/// imageTexts.
	/// </summary>
	public void AddImage (string imgkey) {
		if (raw_image == null) {
			return;
		}
		raw_image.AssignImage (imgkey);
		imageContainer.gameObject.SetActive (true);
		raw_image.gameObject.SetActive (true);
		inUseTexts = imageTexts;
		UpdateTextRect (true);
	}

	/// <summary>
	/// Tries hyphenation first. On vertical overflow it advances to the next box and retries
	/// recursively, so false means the last box cannot take the text.
	/// </summary>
	public bool AddText (string text, bool debug = false) {
		if (!CanFitHorizontal (text) && text.Length >= HYPHENATION_MIN && HandleHyphenation (text)) {
			return true;
		}
		if (!this.CanFitVertical (text)) {
			if (textIndex != inUseTexts.Length - 1) {
				textIndex++;
				return this.AddText (text);
			}
			return false;
		}

		// Prevent unintentional whitespace at top
		string currentInUseTextString = inUseTexts [textIndex].text;
		// A paragraph break arriving while the box is empty, or holds only two spaces, is dropped
		// but still reported as added.
		if (currentInUseTextString.Length == 0 || currentInUseTextString.Equals ("  ")) {
			if (text.Equals ("\n\n") || text.Equals ("\n\n") || text.Equals ("\n\n ")) {
				return true;
			}
		}
		// Reallocates when the active array has more boxes than pageContent, as after switching to
		// initial boxes. Earlier entries are discarded.
		if (pageContent.Length < inUseTexts.Length || pageContent.Length <= textIndex) {
			pageContent = new string[inUseTexts.Length];
		}
		pageContent [textIndex] = inUseTexts [textIndex].text + (text);
		inUseTexts [textIndex].text = pageContent [textIndex];

		return true;
	}

	public void MoveToNextIndex () {
		// Stays on the last box instead of passing it.
		textIndex = Mathf.Clamp (textIndex + 1, 0, inUseTexts.Length - 1);
	}

	public void FadeOut (float duration) {
		foreach (var item in pageFades) {
			item.FadeOut (duration);
		}
		// Buttons are fetched on each call, including inactive ones, because they are added and
		// returned during layout. pageFades is cached in Awake.
		var buttonPageFades = buttonContainer.GetComponentsInChildren<PageFade> (true);
		foreach (var item in buttonPageFades) {
			item.FadeOut (duration);
		}
	}

	public void FadeIn (float duration) {
		foreach (var item in pageFades) {
			item.FadeIn (duration, true);
		}
		var buttonPageFades = buttonContainer.GetComponentsInChildren<PageFade> (true);
		foreach (var item in buttonPageFades) {
			item.FadeIn (duration, true);
		}
	}

	int GetFontSize () {
		// Landscape halves the size with integer division, so 41 becomes 20.
		return landscapePage ? FontController.GetFontSize () / 2 : FontController.GetFontSize ();
	}

	/// <summary>
	/// Every box in all three arrays gets emptied and reset to the regular font and size. The page
	/// then returns to regular mode with a fresh pageContent of null entries.
	/// </summary>
	public void Clear () {
		textIndex = 0;

		for (int i = 0; i < imageTexts.Length; i++) {
			imageTexts [i].text = string.Empty;
			imageTexts [i].font = FontController.instance.RegularFontAsset ();
			imageTexts [i].fontSize = GetFontSize ();
		}

		for (int i = 0; i < initialTexts.Length; i++) {
			initialTexts [i].text = string.Empty;
			initialTexts [i].font = FontController.instance.RegularFontAsset ();
			initialTexts [i].fontSize = GetFontSize ();
		}

		for (int i = 0; i < regularTexts.Length; i++) {
			regularTexts [i].text = string.Empty;
			regularTexts [i].font = FontController.instance.RegularFontAsset ();
			regularTexts [i].fontSize = GetFontSize ();
		}
		inUseTexts = regularTexts;
		pageContent = new string[inUseTexts.Length];
		UpdateTextRect (true);

		// Every link button under buttonContainer goes back to LayoutLinkManager, inactive ones
		// included.
		StoryLinkAction[] storyLinks = buttonContainer.GetComponentsInChildren<StoryLinkAction> (true);
		for (int i = 0; i < storyLinks.Length; i++) {
			LayoutLinkManager.instance.ReturnStoryLink (storyLinks [i]);
		}

		imageContainer.gameObject.SetActive (false);
		initialPageContainer.gameObject.SetActive (false);
		spacerImage.gameObject.SetActive (false);
		raw_image.Clear ();
		if (placeHolder) {
			placeHolder.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Steps through boxes like AddText. If the button would overflow horizontally, a newline is
	/// added through AddText and placement is retried.
	/// </summary>
	public bool AddButton (string text, StoryLinkAction button) {
		if (!CanFitVertical (text)) {
			if (textIndex != inUseTexts.Length - 1) {
				textIndex++;
				return this.AddButton (text, button);
			}
			return false;
		}

		if (!this.CanFitHorizontal (text, button.GetComponent<RectTransform> ().rect.width)) {
			if (this.AddText ("\n")) {
				return this.AddButton (text, button);
			}
			return false;
		}

		// Add the button text
		pageContent [textIndex] = inUseTexts [textIndex].text + (text.Bold ());
		inUseTexts [textIndex].text = pageContent [textIndex];
		// Placement must come after the bold link text so the button lands at that text's end.
		PlaceButton (inUseTexts [textIndex], button);

		// Next add late-page spacer now button has been added
		pageContent [textIndex] = inUseTexts [textIndex].text + "        ";
		inUseTexts [textIndex].text = pageContent [textIndex];

		button.name = "Link: " + text;
		return true;
	}

	/// <summary>
	/// Places the button at the vertical middle of the right end of the line holding the last
	/// character, then reparents it under buttonContainer keeping its world position. Scale is font
	/// size over default times 0.75, so 30 over 40 gives 0.5625. It is shifted right by half its
	/// scaled width plus 7% of its width.
	/// </summary>
	void PlaceButton (TextMeshProUGUI textComp, StoryLinkAction button) {
		TMP_CharacterInfo info;

		textComp.ForceMeshUpdate ();
		info = TMP_Extensions.lastCharacter (textComp);
		TMP_LineInfo line = textComp.textInfo.lineInfo [info.lineNumber];
		Vector3 lineEnd = line.lineExtents.max;
		lineEnd.y = Mathf.Lerp (line.lineExtents.min.y, line.lineExtents.max.y, 0.5f);
		Vector3 buttonPos = textComp.transform.localToWorldMatrix.MultiplyPoint3x4 (lineEnd);
		button.transform.SetParent (buttonContainer, true);
		button.transform.position = buttonPos;
		Vector2 buttonLocalPos = button.transform.localPosition;
		float fontSize = GetFontSize ();
		float fontSizeScale = fontSize / defaultFontSize;
		button.transform.localScale = fontSizeScale * Vector3.one * 0.75f;
		buttonLocalPos.x += button.GetComponent<RectTransform> ().rect.width / 2f * fontSizeScale;
		buttonLocalPos.x += button.GetComponent<RectTransform> ().rect.width * 0.07f;
		button.transform.localPosition = buttonLocalPos;
		button.gameObject.SetActive (true);
		// Starts invisible so it appears with the page's FadeIn.
		button.transform.GetComponent<PageFade> ().SetAlpha (0f);
	}

	/// <summary>
	/// When the last box is empty, except on the last page of a multi-page run, text moves one box
	/// forward and the first box ends up empty. With two boxes, "A" and "" become "" and "A". The
	/// placeholder is then shown and the buttons move right.
	/// </summary>
	void CheckShiftText (bool multiPage, bool lastPage) {
		if (inUseTexts.Length <= 1) {
			return;
		}
		if (multiPage && lastPage) {
			return;
		}
		if (inUseTexts [inUseTexts.Length - 1].text.Length == 0) {
			string backup = string.Empty;
			for (int j = 0; j < inUseTexts.Length; j++) {
				string temp = inUseTexts [j].text;
				inUseTexts [j].text = backup;
				backup = temp;
			}
			if (placeHolder) {
				placeHolder.gameObject.SetActive (true);
			}
			ShiftButtonsRight ();
		}
	}

	void ShiftButtonsRight () {
		// Moves each button right by half the container's width.
		float shiftAmount = buttonContainer.GetComponent<RectTransform> ().rect.width / 2f;
		for (int i = 0; i < buttonContainer.childCount; i++) {
			RectTransform childRect = buttonContainer.GetChild (i).GetComponent<RectTransform> ();
			Vector2 buttonOldAnchoredPos = childRect.anchoredPosition;
			buttonOldAnchoredPos.x += shiftAmount;
			childRect.anchoredPosition = buttonOldAnchoredPos;
		}
	}

	public void EndPage (bool multiPage, bool lastPage) {
		// Clearing and resetting the text marks each box as changed so TextMeshPro regenerates it.
		foreach (var item in inUseTexts) {
			string text = item.text;
			item.text = string.Empty;
			item.text = text;
		}
		PlaceSpacerImage ();
	}

	Vector3 startPos;
	Vector3 endPos;
	Vector3 inbetween;
	void PlaceSpacerImage () {

		// Skipped in image mode, when the book has no spacers, or when the current box has no
		// lines.
		if (inUseTexts == imageTexts || BBGameController.instance.book.bookData.Spacers == null || BBGameController.instance.book.bookData.Spacers.Length == 0 || ThisText.textInfo.lineCount == 0) {
			return;
		}

		UpdateTextRect ();

		startPos = textRect.GetTopLeft ();
		// correct for half-way down, no y-anchor
		startPos += Vector3.up * textRect.height * 0.5f;

		TMP_LineInfo info = ThisText.textInfo.lineInfo [ThisText.textInfo.lineCount - 1];
		// Bottom-right vertex of the first character on the last line marks where the text ends.
		endPos = ThisText.textInfo.characterInfo [info.firstCharacterIndex].vertex_BR.position;

		// The spacer shows only when the text ends above the box's vertical midpoint.
		if (endPos.y > startPos.y) {
			spacerImage.gameObject.SetActive (true);
			spacerImage.color = Color.white;
			inbetween = textRect.GetTopLeft ();
			// With startPos half a box height above the top, this puts the spacer 0.15 box heights
			// above the top-left y: for a height of 200, 30 units.
			inbetween.y -= (textRect.GetTopLeft ().y - startPos.y) * 0.3f;
			Vector2 spacerPosition = spacerImage.rectTransform.localPosition;
			spacerPosition.y = inbetween.y;
			spacerImage.rectTransform.localPosition = spacerPosition;
		}
		else {
			spacerImage.gameObject.SetActive (false);
		}
	}

	public void NewSection (int displayID) {
		// A displayID of 0 leaves the page number blank.
		pageNumber.text = displayID != 0 ? displayID.ToString () : string.Empty;

		if (BBGameController.instance.book.bookData.GetAsset<Texture2D> ("header")) {
			Texture2D texture = BBGameController.instance.book.bookData.GetAsset<Texture2D> ("header");
			this.header.texture = texture;
			// A book header texture is shown at a fixed 2:1 aspect. Without one the header is made
			// transparent.
			this.header.transform.GetComponent<AspectRatioFitter> ().aspectRatio = 2f;
		}
		else {
			header.color = Color.clear;
		}

		Sprite[] spacers = BBGameController.instance.book.bookData.Spacers;
		if (spacers == null || spacers.Length == 0) {
			return;
		}
		// A spacer sprite is picked at random per section, and a clear SpacerTint leaves the
		// colour unchanged.
		this.spacerImage.sprite = spacers [Random.Range (0, spacers.Length)];
		if (BBGameController.instance.book.bookData.SpacerTint != Color.clear) {
			spacerImage.color = BBGameController.instance.book.bookData.SpacerTint;
		}
	}

	bool HandleHyphenation (string word) {
		return false;
	}

	/// <summary>
	/// Splits at the midpoint or before an "ing" or "less" ending, with "less" checked last.
	/// "walking" gives "walk-" and "ing", and "fearless" gives "fear-" and "less".
	/// </summary>
	bool TryToHyphenate (string word) {

		string prefix = string.Empty;
		string suffix = string.Empty;
		int wordBreakDivider = word.Length / 2;
		if (word.EndsWith ("ing")) {
			wordBreakDivider = word.Length - 3;
		}
		if (word.EndsWith ("less")) {
			wordBreakDivider = word.Length - 4;
		}
		prefix = word.Substring (0, wordBreakDivider) + "-";
		suffix = word.Substring (wordBreakDivider, word.Length - wordBreakDivider);

		if (!CanFitHorizontal (prefix)) {
			return false;
		}
		if (!CanFitVertical (prefix + "\n" + suffix)) {
			return false;
		}
		return AddText (prefix + "\n" + suffix);
	}
}
