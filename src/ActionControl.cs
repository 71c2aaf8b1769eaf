/*
 * Menu and reading actions that work on the shared BBGameController instance. The book, section
 * and character properties read and write that controller's fields directly, so any change made
 * here is visible to the whole game. Instance methods pass button presses on to the controller,
 * the gallery and the book opener. Static methods reload the current section, show or hide the
 * fadeback panel, and print debug info through Tin console commands. Init picks the active
 * GameSkin and clears LockMenus.
 */
using UnityEngine;
using Tin;
using System.Collections;
using System.Collections.Generic;

public class ActionControl : MonoBehaviour {

	private static ActionControl instance;

	public static GameSkin CurrentSkin;

	public static bool LockMenus;

	void Awake() {
		instance = this;
	}

	static BBGameController Control {
		get {
			return BBGameController.instance;
		}
	}
	static Book book {
		get {
			return BBGameController.instance.book;
		}
		set {
			BBGameController.instance.book = value;
		}
	}
	static BBSection section {
		get {
			return BBGameController.instance.section;
		}
		set {
			BBGameController.instance.section = value;
		}
	}
	static Character character {
		get {
			return BBGameController.instance.character;
		}
		set {
			BBGameController.instance.character = value;
		}
	}

	/// <summary>
	/// Reloads the section, which resolves certain instances requiring a reload
	/// </summary>
	public static void ReloadSection() {
		if(book == null || section == null) return;
		int id = section.sectionID;


		// In the case of death....
		if(id == -1) {
			// For ID -1 nothing is re-cached or reflowed; outside non-game books the character's
			// die call and an autosave run first.
			if(!Control.IsNonGameBook) {
				character.die();
				Control.autoSave();
			}

			return;
		}

		// clearSection gets the old section object before CacheSectionWithID(id, true, false)
		// replaces it. The new copy is then passed to modifyWithSection, saved, reflowed and given
		// refreshed links.
		character.clearSection(section);
		section = book.CacheSectionWithID(id, true, false);
		character.modifyWithSection(section);

		Control.autoSave();
		BBMasterLayout.instance.reflowWithSection(section);

		LayoutLinkManager.instance.RefreshLinks();
	}

	public static bool CheckFadeback() {
		// The fadeback shows if the panel, the options menu, or a bookmark list that has finished
		// animating is visible. It blocks input only while the panel itself is up: with options
		// open and the panel closed, it is visible and interactable.
		if(Control.PanelInstance.tweener.visible || OptionsMenu.instance.TweenerVisible || (Control.BookmarkList != null && Control.BookmarkList.tweener.visible && !Control.BookmarkList.tweener._animating)) {
			Control.FadebackPanel.visible = true;
			Control.FadebackPanel._CanvasGroup.interactable = !Control.PanelInstance.tweener.visible;
			return true;
		}
		else {
			Control.FadebackPanel.visible = false;
			Control.FadebackPanel._CanvasGroup.interactable = true;
			return false;
		}
	}



	public void GoToGallery() {
		BBGameController.Gallery.tweener.Toggle();
		if(BBGameController.Gallery.tweener.visible) BBGameController.Gallery.SetForBook(book);
	}

	public void RestartBook() {
		Control.RestartBook();		
	}

	public void ResumeBook() {
		Control.ResumeBook();
	}
	
	public void InstallBook() { 
		BBGameController.openbook.CheckForOpen(false, false);
	}

	public void StartBook() {    
		BBGameController.openbook.CheckForOpen(false, false);    
	}
	
	public void TurnPage(bool left) {
		// Ignored unless scene 2 is loaded and the scenario is "reading".
		if(SceneLoader.CurrentScene!=2 || BBGameController.CurrentScenario != "reading") return;
		SectionController.instance.currentPageTurner.LockedTurn(left);
	}

	#region Console Functions

	[Tin.ConsoleCommand("item","Prints info about item {0}", "debug")]
	public static void ItemInfo(params string[] args) {	
		if(args.Length == 0) {
			TIN.Log("Needs an item name to search for");
			return;
		}
		// Only args[0] is used as the ID; further arguments are ignored.
		Hashtable item = BBGameController.instance.book.gameObjectWithID(args[0]);
		TIN.Log(item.toJson());
	}

	[Tin.ConsoleCommand("book","Prints info about the current book", "debug")]
	public static void BookInfo(params string[] args) {
		TIN.Log(BBGameController.instance.book.bookName + "- v."+BBGameController.instance.book.bookVersion);
		TIN.Log("Section "+BBGameController.instance.section.sectionID );
	}

	[Tin.ConsoleCommand("character","Prints info about the current character. Use -v argument for all inventory", "debug")]
	public static void CharacterInfo(params string[] args) {
		PlayerData p = BBGameController.instance.Player;
		Character c = BBGameController.instance.character;
		TIN.Log("Player: "+ p.PlayerName);
		string perms = string.Empty;
		foreach(string s in p.Permissions) {
			// Each permission is followed by a comma, so the logged list ends with one.
			perms+=s+",";
		}
		TIN.Log("Permissions: "+perms);

		List<string> argv = new List<string>();
		argv.AddRange(args);
		// -v may appear at any position among the arguments.
		if(argv.Contains("-v")) {
			foreach(string key in c.inventory.Keys) {
				TIN.Log(c.InventoryItem(key).inventoryDescription());
			}
		}
	}

	#endregion

	public static void Init() {
		LockMenus = false;
		string skin_id = Data.Get<string>("skin_id","ffclassic", false);
		// An unknown saved skin_id falls back to the first skin, which needs Skins to hold at
		// least one entry.
		CurrentSkin = ResourceMaster.instance.Skins.Find(s => s.ID == skin_id);
		if(CurrentSkin == null) CurrentSkin = ResourceMaster.instance.Skins[0];
	}


}
