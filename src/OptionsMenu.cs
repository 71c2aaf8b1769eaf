using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

using AssetBundles;
using Tin;

public class OptionsMenu : MonoBehaviour {

	public static OptionsMenu instance = null;	// SO CAN REFER EASILY FROM OTHER SCRIPTS

	Dictionary<Platform, string[]> platform_options = new Dictionary<Platform, string[]>() {
		{ Platform.Android, new string[]{"quit", "reportbug", "rating", "credits", "illustrations_title"} },
		{ Platform.iOS, new string[]{"quit","restore", "reportbug", "rating", "credits", "illustrations_title"} },
		{ Platform.Mac, new string[]{"quit","screen_options", "reportbug_alert", "credits", "illustrations_title"} },
		{ Platform.PC, new string[]{"quit","screen_options", "reportbug_alert", "credits", "illustrations_title"} },
		{ Platform.Linux, new string[]{"quit","screen_options", "reportbug_alert", "credits", "illustrations_title"} },
		{ Platform.None, new string[]{"quit","reportbug_alert", "credits", "illustrations_title"} },
	};

	string contact_address = "bugreports@studio.example";
	string contact_title = "[FFClassics] [Bug] ";
	string contact_body = "-- Give us details below here, eg. What were you doing before the bug? --\n\n";

	public bool TweenerVisible{ get { return tweener.visible; } }

	public void Init() {
		// SET IT
		instance = this;
		// SET IT TO FILL THE SCREEN
		RectTransform bgrect = transform as RectTransform;
		// With anchorMin at zero, full anchors plus zero sizeDelta make the panel
		// stretch to the parent's full rect.
		bgrect.anchorMax = Vector2.one;
		bgrect.sizeDelta = Vector2.zero;
		bgrect.anchoredPosition = Vector2.zero;
		bgrect.localScale = Vector3.one;
		// SEND TO BACK
		bgrect.SetAsFirstSibling();

		// CREATE BUTTONS FOR EACH WINDOW
		windowbuttons = new Dictionary<string, GameObject>();
		// Window buttons are created once per window key; ShowWindow and OnEvent index
		// windowbuttons with these same keys, so a "book" window must exist.
		foreach (string k in Windows.Keys) {
			CreateWindowButton(k);
		}

		// SET SOME INFOS
		deviceID.text  = SystemInfo.deviceUniqueIdentifier;
		version.text = "v" + 40;

		// NAME / PORTRAIT
		Name.text = BBGameController.instance.Player.PlayerName;
		// Passed by ref, so GetPortrait may change the stored sprite number along with returning
		// the sprite.
		Portrait.sprite = ResourceMaster.GetPortrait(ref BBGameController.instance.Player.SpriteNumber);
		curr_portrait = BBGameController.instance.Player.SpriteNumber;

		// VOLUME SLIDERS
		MusicSlider.normalizedValue = Data.Get<float>("Music_volume", 0);
		FXSlider.normalizedValue =  Data.Get<float>("SFX_volume", 0);
	}

	[SerializeField] DownloadProgressBar BundlePrefab;
	DownloadProgressBar[] ProgressBars;
	[SerializeField] Transform BundleParent;

	[SerializeField] GameObject windowbutton_prefab;
	[SerializeField] Transform windowbutton_parent;
	Dictionary<string, GameObject> windowbuttons;
	[SerializeField] TweeningPanel tweener;

	public Tin.Dictionaries.UnityObjectSet Windows;
	public Tin.Dictionaries.UnityObjectSet Buttons;
	public Tin.Dictionaries.UnityObjectSet OptionsObjects;


	public GameObject RulesButton;
	public TextMeshProUGUI deviceID;
	public TextMeshProUGUI version;

	// NAME / PORTRAIT
	public Image Portrait;
	int curr_portrait;
	public TMP_InputField Name;

	// VOLUME SLIDERS
	public Slider MusicSlider;
	public Slider FXSlider;

	public TextMeshProUGUI BundleTitle;

	public void SetBook(Book b) {
		// is this the rules viewer?
		RulesButton.SetActive(false);

		ShowOptions(b);
	}

	AssetBundleInfo[] currentbundles;
	AssetBundleInfo targetbundle;
	int currentbundles_num;

	Tin.Events.TinEvent optionevent;

	void OnEnable() {
        optionevent = Tin.Events.EventDispatcher.AddEvent(Tin.Events.EventFlag.Book.ViewOptions, OnEvent);
	}

	void OnDisable() {
        Tin.Events.EventDispatcher.RemoveReceiver(optionevent);
	}

    public void OnEvent() {
		// Ignored entirely while menus are locked, so the toggle neither opens nor closes.
		if (ActionControl.LockMenus) { return; }

		// The same event toggles: it hides the panel if it is shown or moving, otherwise opens it.
		if (tweener.visible_or_sliding) {
			tweener.visible = false;
			return;

		} else {
			// The book tab is only reachable while a book is loaded.
			if (BBGameController.instance.BookIsLoaded) {
				windowbuttons["book"].SetActive(true);
			} else {
				windowbuttons["book"].SetActive(false);
			}

			// THIS CREATES / UPDATES OPTIONS MENU, DID NOT WANT TO DO IN AWAKE/SETLANGUAGE, TO AVOID NULLS
			// DISABLE OBJECTS IF NOT YET LOADED
			List<string> shownOptions = new List<string>();
			// Every Platform returned must be a key here, or the lookup throws. Option keys not
			// listed for the platform are hidden below.
			shownOptions.AddRange(platform_options[TinConfigs.GetPlatform()]);
			
			foreach (string k in Buttons.Keys) {
				if (!Buttons.ContainsKey(k)) { continue; }
				((GameObject)Buttons[k]).SetActive(shownOptions.Contains(k));
			}

			foreach (string k in OptionsObjects.Keys) {
				if (!OptionsObjects.ContainsKey(k)) { continue; }
				((GameObject)OptionsObjects[k]).SetActive(shownOptions.Contains(k));
			}

			ShowLastWindow();
            ActionControl.CheckFadeback();
		}
	}

	public void CreateWindowButton(string window) {
		// INSTANTIATE BUTTON
		GameObject windowButton = Instantiate(windowbutton_prefab, windowbutton_parent, false);

		windowButton.GetComponentInChildren<LocalisedTMP>().SetLabelContentKey("title_settings_" + window.ToLower());

		// ACTION
		windowButton.GetComponent<Button>().onClick.AddListener(() => { ShowWindow(window); });

		// ADD TO DICTIONARY
		windowbuttons[window] = windowButton;
	}


	/*** UI ACTIONS ***/
	public void ShowLastWindow() {
		// Falls back to "general" when the stored window's tab button exists but is inactive, e.g.
		// "book" saved last while no book is now loaded.
		if (!ShowWindow(Data.Get<string>("last options window", "general"))) {
			ShowWindow("general");
		}
	}

	public bool ShowWindow(string window) {
		// Only a tab whose button exists and is inactive is refused; a name with no button at all
		// still goes on and turns off every window whose key differs.
		if (windowbuttons.ContainsKey(window) && windowbuttons[window].activeSelf == false) {
			return false;
		}

		// DISABLE OTHER WINDOWS
		foreach (string k in Windows.Keys) {
			if (k == window) {
				((GameObject)Windows[window]).SetActive(true);
			} else {
				((GameObject)Windows[k]).SetActive(false);
			}
		}
		// ALSO ENABLE/DISABLE BUTTONS
		foreach (string k in windowbuttons.Keys) {
			if (k == window) {
				windowbuttons[k].GetComponent<Image>().color = Color.white;
			} else {
				windowbuttons[k].GetComponent<Image>().color = Color.grey;
			}
		}

		// ANIMATE
		tweener.visible = true;
        ActionControl.CheckFadeback();

		// REMEMBER WHERE WE WERE IF WE GO AWAY AND COME BACK
		Data.Set("last options window", window);

		return true;
	}

	public void HideWindows() {
		// ANIMATE
		tweener.visible = false;
		ActionControl.CheckFadeback();
	}

	public void ChangeBookBundle(int step) {
		currentbundles_num += step;
		// Wraps both ways: with 3 bundles, index 2 plus 1 gives 0 and index 0 minus 1 gives 2. An
		// empty or null currentbundles throws here.
		if (currentbundles_num >= currentbundles.Length) {
			currentbundles_num = 0;
		} else if (currentbundles_num < 0) {
			currentbundles_num = currentbundles.Length - 1;
		}

		targetbundle = currentbundles[currentbundles_num];
	}

	public void ShowOptions(Book book = null) {
		// update book label
		if (book == null) {
			// if not called by book, show last book available
			book = BBGameController.instance.book;
		}

		// Returns quietly when neither a book argument nor a current book exists.
		if (book == null) { return; }

		// No image bundle choices means the illustrations section and its bar are hidden and
		// nothing more is set up.
		if (book.GetBundleChoices() == null || book.GetBundleChoices().Length == 0) {
			((GameObject)OptionsObjects["illustrations_title"]).SetActive(false);
			BundlePrefab.gameObject.SetActive(false);
			return;

		} else {
			((GameObject)OptionsObjects["illustrations_title"]).SetActive(true);
			BundlePrefab.gameObject.SetActive(true);

			// Setup Info
			BundlePrefab.SetBundle(book);
		}
	}

	IEnumerator PaddingRoutine() {
		// WAIT FOR SETBOOK BUNDLE TO FINISH SIZING ITSELF, AFTER CHECKING BOOK UPDATED STATUS
		while (tweener._animating) {
			yield return null;
		}

		// UPDATE PADDING FOR EACH PROGRESSBAR, WON'T LOOK RIGHT IN UGUI FOR SOME REASON UNLESS YOU WAIT AFTER SETALLBUNDLESITUATION
		BundleParent.GetComponent<ContentSizeFitter>().enabled = false;
		// The fitter is switched off for a moment and back on so the vertical size is recomputed
		// after the bars have settled.
		yield return new WaitForSeconds(0.1f);

		BundleParent.GetComponent<ContentSizeFitter>().enabled = true;
		BundleParent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
		LayoutRebuilder.MarkLayoutForRebuild(BundleParent.GetComponent<RectTransform>());
		yield return null;
	}

	public void CreateProgressAction(DownloadProgressBar b) {
		// download action is standard here
		b.ClickProgressAction = delegate(AssetBundleInfo info) {
			// make visible to make download happen
			b.SetActiveAndDownload();
			// then update
			ShowOptions();
		};
	}

	public void EditName(string s) {
		//make it living
		BBGameController.instance.Player.PlayerName = s;
		// make it shine
		if (BBGameController.instance.character != null) { BBGameController.instance.character.setName(s); }
		// then display
		Name.text = s;

		// update dialogues
		BBNotificationServer.instance.postNotification("BBCharacterDidUpdate");
	}

	public void CyclePortrait(int i) {
		// iterate and confirm
		curr_portrait += i;
		// feed it time and arrows
		Portrait.sprite = ResourceMaster.GetPortrait(ref curr_portrait);
		// type it into data
		BBGameController.instance.Player.SpriteNumber = curr_portrait;
		// let it be heard
		BBNotificationServer.instance.postNotification("BBCharacterDidUpdate");
	}

	public void CycleBundle(int i) {
		BBGameController.instance.book.CycleImageBundles(i);
		BundlePrefab.SetBundle(BBGameController.instance.book);
	}

	public void RatingCheck() {
		// FORCE RATEBOX TO SHOW
		PaperPlaneTools.RateBox.Instance.ForceShow();
	}

	public void RateAutoCheck() {
		// show check...
		PaperPlaneTools.RateBox.Instance.Show();
	}

	public void RestorePurchases() {
		IAPManager.activeInstance.RestorePurchases();
	}

	public void Credits() {
		GameObject.Find("Gallery").GetComponent<GalleryMenu>().ShowCredits();
	}

	public static bool bugalert = false;
	static Action alm;

	//****BUG REPORTS****//
	public void BugReport() {
		string deviceModel = SystemInfo.deviceModel;

		// set up subject
		string subject = "v." + 40 + " User Bug";

		// now add bookdata
		if (BBGameController.instance.section != null) {
			// Book and section are only added when a section is open.
			subject += " -- Book: " + BBGameController.instance.section.book.bookData.Title + " / Section " + BBGameController.instance.section.sectionID;
		}

		// ADD MINI BODY
		string userdetails = 
			"Platform: " + Application.platform + 
			" -- v." + 40 + 
			" -- Device: " + deviceModel + 
			" -- ID: " + SystemInfo.deviceUniqueIdentifier;
		

		// set up message
		string body = contact_body + "\n\n";
		body += "-- This email contains data about your device below this line. You can remove this data from the email, however it will help us with tracking and solving your bug or issue --\n\n";
		body += userdetails + "\n\n";
		// The brace placeholders and label line are kept as plain text for whatever processes the
		// received mail.
		body += "-- Don't remove below this line --\n\n" + "{--autofrom--}\n\n" + "{--autolabel--}\n\n";
		body += "\n\n/label ~bug";
		
		// set up url
		Application.OpenURL("mailto:"+contact_address+"?subject=" + EscapeURL(subject) + "&body=" + EscapeURL(body));

		// tell user to email us
		bugalert = true;
	}

	string EscapeURL (string s) {
		return WWW.EscapeURL(s).Replace("+", "%20"); 
		
	}

	public void Rules() {
	}

	//****VOLUME SYSTEM****//
	public void SliderMusic() {
		BBGameController.instance.SoundFX.SetMusicValue(MusicSlider.value);
	}

	public void SliderFX() {
		BBGameController.instance.SoundFX.SetSFXValue(FXSlider.value);
	}

	public void QuitGame(bool popup) {
		if (popup) {
			Dictionary<string, Action> options = new Dictionary<string, Action>();
			// Button labels are localised strings used as keys, so two equal labels would
			// overwrite one another.
			options[ConfigManager.Get<string>("popup_ok")] = (() => { Application.Quit(); });
			options[ConfigManager.Get<string>("popup_cancel")] = (() => { PopupPanel.instance.Hide(); });

			PopupPanel.PopupButtons(ConfigManager.Get<string>("popup_quitgame"), options);

		} else {
			Application.Quit();
		}
		
	}
}
