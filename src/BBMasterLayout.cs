/*
 * Drives the reading screen. It turns links and section IDs into section changes, lays out the
 * current section, and handles special negative IDs, death, victory and the return to the main
 * menu. Layout requests set needsReflow and an optional pending section, and Update performs them
 * in reflowThisFrame. That method applies configs, hands the section to the section controller,
 * runs queued completions and item effects, and posts the fade notifications. Link navigation
 * fades the layout line out, waits briefly, calls turnto, and the next reflow fades the line back
 * in.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Tin.Events;

public class BBMasterLayout : MonoBehaviour {

	public BBGameController gameController;
	public GameObject gameControllerPrefab;
	public GameObject configControllerPrefab;
	public GameObject leftButton;
	public GameObject rightButton;
	public static BBMasterLayout instance;
	public Color fontColor;
	public Color headerFontColor;

	public SectionController sectionController;
	public int sectionID;
	public int pageCount;
	public float startXOffset;
	public BBLayoutImageManager imageManager;
	public string bookName;
	public float portraitFontScaleFactor;
	public bool needsReflow;
    public bool reflowingNow;
    public bool modifyCharacter = true; // Switch to determine whether a character should have actions taken on it

	private bool isForceUpdate = true;

	private float fontScaleFactor = 1.0f;
	private bool layoutLineNeedsFadeIn;

	// reflow
	private bool reflow_configs;
	private BBSection reflow_section;
	List<Action> reflowCompletionActions = new List<Action>();

	// Use this for initialization
	void Awake () {
		instance = this;
	}

	/// <summary>
	/// The main book is loaded before its image metadata is read, and the current section is loaded
	/// before the first reflow is requested.
	/// </summary>
	void Start () {
		gameController = BBGameController.instance;

        OrientationController.instance.OnOrientationChange += OnOrientationChange;
        leftButton.SetActive(OrientationController.instance.isLandscape);
        rightButton.SetActive(OrientationController.instance.isLandscape);

        if (gameController.book == null) BBGameController.loadMainBook();
        imageManager.imageMeta = gameController.book.imageMeta;

		BBNotificationServer.instance.addObserver( gameObject, "BBUpdateFont" );
		BBNotificationServer.instance.addObserver( gameObject, "BBSkinDidChange" );
		EventDispatcher.AddEvent(EventFlag.Global.ReloadBook, setSectionNeedsReflow);

        if (gameController.section == null) gameController.loadCurrentCharacterSection();
        setSectionNeedsReflow();
    }

    void OnDestroy() {
        OrientationController.instance.OnOrientationChange -= OnOrientationChange;
    }

    /// <summary>
    /// Page buttons show only in landscape, and the reflow runs without reapplying configs.
    /// </summary>
    void OnOrientationChange(DeviceOrientation newOrientation) {
        leftButton.SetActive(newOrientation == DeviceOrientation.LandscapeLeft || newOrientation == DeviceOrientation.LandscapeRight);
        rightButton.SetActive(newOrientation == DeviceOrientation.LandscapeLeft || newOrientation == DeviceOrientation.LandscapeRight);
        setSectionNeedsReflow(false);
    }

	public void BBSkinDidChange() {
		imageManager.clearCache();
        setSectionNeedsReflow();
	}

	/// <summary>
	/// This only sets the flag; nothing reads or clears it.
	/// </summary>
	public void forceUpdate() {
		if(!isForceUpdate) {
			isForceUpdate = true;
		}
	}

	[Tin.ConsoleCommand("jumpto", "Jumps to section {0}", "debug")]
	public static void jumpto( params string[] args) {
		if (args.Length == 0) {
			TIN.Log ("Needs a section argument");
			return;
		} else {
			instance.jumpToSection (Mercury.MercuryFilter.ParseInt(args[0]));
		}
	}

	public void jumpToSection(int sectionID) {
		imageManager.clearCache();
		linkActionTo (sectionID);
	}


	/// <summary>
	/// Fades the layout line out and turns the page after 0.05 seconds. layoutLineNeedsFadeIn makes
	/// the next reflow post the fade-in instead of the plain visible notification.
	/// </summary>
	public void LinkAction (StoryLink link)
	{
		imageManager.clearCache();



		BBNotificationServer.instance.postNotification ("BBLayoutLineShouldFadeOut");
		layoutLineNeedsFadeIn = true;
		BBAnimationHelper.playAfterDelay (this, 0.05f, () => {
			turnto(link);
		});
	}


	/// <summary>
	/// Uses the same fade sequence as LinkAction, but takes a section ID and waits 0.25 seconds.
	/// </summary>
	public void linkActionTo(int sectionID){
		imageManager.clearCache();

		BBNotificationServer.instance.postNotification ("BBLayoutLineShouldFadeOut");
		layoutLineNeedsFadeIn = true;
		BBAnimationHelper.playAfterDelay (this, 0.25f, () => {
			turnto(sectionID);
		});

	}

	/// <summary>
	/// Called when a roll or riddle completes: it saves, queues a reflow of the current section
	/// with configs, and refreshes the links.
	/// </summary>
	public void rollDidComplete() {
		gameController.autoSave();
		reflowWithSection (gameController.section);

		LayoutLinkManager.instance.RefreshLinks();
	}

    // Turn active page and flip the in active page to next page
    public void turnto(int sectionID) {
        // IDs below -1 never change section. -1 changes section first and then ends the run as a
        // death.
        if (sectionID < -1) {

                handleSpecialSection (sectionID);
                return;
            
        }

        gameController.changeSection(sectionID);
        if (sectionID == -1)
        {
            // The lose music plays only for game books with a positive FFClassicsNumber; other
            // books get the box-check notification.
            if (!gameController.IsNonGameBook && gameController.book.bookData.FFClassicsNumber > 0)
            {
                gameController.SoundFX.QueueMusicCrossfade("lose");
            }
            else
            {
                BBNotificationServer.instance.postNotification("BBPlayBoxCheck");
            }
            handleDeath();
            return;
        }

        reflowWithSection(gameController.section);
        Invoke("preloadNextSections", 0.5f);
    }

	public void turnto(StoryLink link) {
        // Unlike the int overload, a -1 from a link reaches handleDeath through
        // handleSpecialSection without changing section.
        if (link.sectionID != null && link.sectionID < 0) {
			handleSpecialSection (link.sectionID.Value);
			return;
		}

		gameController.changeSection( link.sectionID.Value);

		BBSection section = link.section.book.sectionWithID(link.sectionID.Value);
		reflowWithSection (section);
		Invoke("preloadNextSections", 0.5f);
	}

	/// <summary>
	/// -100, -101 and -102 store a difficulty choice and stay on the page, -900 opens the
	/// configured report link if there is one, -300 opens the review link, and -1 and -2 end the
	/// run. Of the rest, -199 to -3 and anything at or below -301 do nothing, while -200 to -299
	/// return to the menu. Example: -250 goes to the menu and -150 is ignored.
	/// </summary>
	public void handleSpecialSection(int sectionID) {
		if (sectionID == -100) { // force classic
			PlayerPrefs.SetString ("BBCharacterCreateDifficulty", "DifficultyLevelClassic");
            return;
		} else if (sectionID == -101) { // force expert
			PlayerPrefs.SetString ("BBCharacterCreateDifficulty", "DifficultyLevelBookworm");
            return;
		} else if(sectionID == -102) { // force novice
			PlayerPrefs.SetString ("BBCharacterCreateDifficulty", "DifficultyLevelNovice");
            return;
		} else if(sectionID == -900) {
			// open problem report section
			var link = ConfigManager.instance.stringForKey ("problemReportLink");
			if(link != null){
				Application.OpenURL (link);
				goToMainMenu ();
			} else {
				goToMainMenu ();
			}
            return;
		} else if(sectionID == -300) {
			ConfigManager.openReviewLink ();
			goToMainMenu ();
            return;
        } else if(sectionID == -1) {
			handleDeath ();
            return;
		} else if(sectionID == -2) {
			handleVictory ();
            return;
        } else if (sectionID > -200) {
            return;
        } else if (sectionID <= -300) {
            return;
        } else {
            goToMainMenu();
			return;
		}
	}

	/// <summary>
	/// Calls die and autosaves before leaving, and passes loss as true so no rating check is
	/// queued.
	/// </summary>
	public void handleDeath() {
		if (!gameController.IsNonGameBook) {
			BBNotificationServer.instance.postNotification ("BBPlayTheEnd");
			BBNotificationServer.instance.postNotification ("BBCrossfadeToBackground");
		} else {
			BBNotificationServer.instance.postNotification("BBPlayBoxCheck");
		}

		gameController.character.die();
		gameController.Player.Autosave(gameController.book.ID, gameController.character);
		goToMainMenu (true);
	}

	/// <summary>
	/// Victory also calls die and autosaves, but unlike death it registers the rating check for the
	/// next scene change.
	/// </summary>
	public void handleVictory() {
		gameController.SoundFX.QueueMusicCrossfade("victory");
		gameController.character.die();
		gameController.Player.Autosave(gameController.book.ID, gameController.character);
		goToMainMenu (false);
	}

	public void goToMainMenu(bool loss = false) {
		BBGameController.MainMenu ();
		if (!loss) {
			EventDispatcher.AddTempReceiver (EventFlag.Global.SceneChange, OptionsMenu.instance.RatingCheck);
		}
	}

	public void preloadNextSections () {
		gameController.autoSave();
	}

	public void BBUpdateFont() {
		Debug.Log( "[RemoveThis] Update font here");
		setSectionNeedsReflow(false);
	}

	/// <summary>
	/// The completion is queued even when a reflow is already pending, and it runs after that
	/// reflow's layout.
	/// </summary>
	public void setSectionNeedsReflow(Action completion)
	{
		reflowCompletionActions.Add(completion);
		setSectionNeedsReflow();
	}

	public void setSectionNeedsReflow()
	{
		setSectionNeedsReflow(true);

	}

	/// <summary>
	/// If a reflow is already pending this returns early, so an earlier reflowWithSection keeps its
	/// section and config flag.
	/// </summary>
	public void setSectionNeedsReflow(bool applyConfigs)
	{
		if(needsReflow){
			return;
		}

		needsReflow = true;

		reflow_configs = applyConfigs;
		reflow_section = null;
		
	}

	public void reflowWithSection(BBSection section) {
		reflow_section = section;
		reflow_configs = true;
		needsReflow = true;
	}

	/// <summary>
	/// Keyboard page turns are ignored while a section-specific reflow is pending. reflowThisFrame
	/// clears reflow_section, so keys still work in the frame of a finished reflow.
	/// </summary>
	public void Update () {
		if(needsReflow) {
			reflowThisFrame();
			needsReflow = false;
		}

		if (reflow_section == null) {
			if (Input.GetKeyDown (KeyCode.RightArrow) || Input.GetKeyDown (KeyCode.D)) {
				sectionController.currentPageTurner.LockedTurn (true);
			}

			if (Input.GetKeyDown (KeyCode.LeftArrow) || Input.GetKeyDown (KeyCode.A)) {
				sectionController.currentPageTurner.LockedTurn (false);
            }
		}
	}

	void reflowThisFrame()
	{
		// A null pending section means the reflow uses whatever section the game controller holds
		// now.
		if (reflow_section == null) {
			reflow_section = gameController.section;
		}

		if(reflow_configs) {
			reflow_section.applyConfigs ();
		}

		sectionID = reflow_section.sectionID;

		var pageTurner = reflow_section.book.GetPageTurner ();
		if(pageTurner != null) {
			sectionController.SetPageSection (pageTurner, reflow_section);		//for classic turning to update turners
        }
		else
        {
			sectionController.SetSection (reflow_section);
		}

		BBNotificationServer.instance.postNotification("BBSectionDidReflow");

		// Completions run after layout and before the finish notification, and the list is cleared
		// so each one runs once.
		foreach(var a in reflowCompletionActions) {
			a();
		}
		reflowCompletionActions.Clear();

		needsReflow = false;

		BBNotificationServer.instance.postNotification("BBSectionReflowDidFinish");

		// Items with an onNewSection action run its effect on every reflow, including font and
		// orientation reflows of the same section. The shared outcome is cleared before each
		// effect.
		ArrayList list = BBGameController.instance.character.GetItemsWithEffect ("onNewSection");
		if(list != null) {
			foreach (BBInventoryItem i in list) {
				Hashtable action;
				if(FFHubGenericActions.CheckItemAction (i, "onNewSection", out action)) {

					Hashtable effect = action ["effect"] as Hashtable;
					MercuryMouseActions.outcome = null;
					if (MercuryMouseActions.doChunk (effect)) {
						Debug.Log("Finished new section action on "+i.ToString());
					}
				}
			}
		}

		if (layoutLineNeedsFadeIn) {
			BBNotificationServer.instance.postNotification ("BBLayoutLineShouldFadeIn");
			layoutLineNeedsFadeIn = false;
		} else {
			BBNotificationServer.instance.postNotification ("BBLayoutLineShouldBeVisible");
		}

		// Resetting these makes the next general request reflow the controller's current section.
		reflow_section = null;
		reflow_configs = false;
	}
}
