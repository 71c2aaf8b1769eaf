/*
 * Handles the bookmark button. If the character has no bookmarks, it shows a notice and stops.
 * Otherwise it saves the character under the current book's ID, posts PageBookmarked so bookmark
 * lists refresh, shows a one-button confirmation and reveals the section's bookmark tweener.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class AddBookmark : MonoBehaviour {
	
	public AddBookmark() {
	}
	
	public void OnClick() {		
 		if (!BBGameController.instance.character.hasBookmarks()) {
 			ShowNoBookmarksPopup();
 			return;
 		}
 		// The save is keyed by the open book's ID, so bookmarks are stored per book.
 		BBGameController.CurrentBookmarkData.SaveCharacter(BBGameController.instance.character,BBGameController.instance.book.ID);
 		
 		EventDispatcher.Post(GameEvent.PageBookmarked);
 		ShowPopup();

 		SectionController.instance.BookmarkTweener.visible = true;
	}
	
	public void ShowPopup() {
		PopupPanel.instance.SetPopupContents(ConfigManager.instance.stringForKey("bookmark placed"));
		PopupPanel.instance.buttonCount = 1;
		PopupPanel.instance.SetButtonLabel(0, ConfigManager.instance.stringForKey("bookmark placed ok"));
		// A null action means the single button only closes the popup.
		PopupPanel.instance.SetButtonAction(0,null);
		PopupPanel.instance.ShowPopup();
	}
	
	public void ShowNoBookmarksPopup() {
		PopupPanel.instance.SetPopupContents(ConfigManager.instance.stringForKey("bookmarks empty"));
		PopupPanel.instance.buttonCount = 1;
		PopupPanel.instance.SetButtonLabel(0, ConfigManager.instance.stringForKey("bookmark placed ok"));
		PopupPanel.instance.SetButtonAction(0,null);
		PopupPanel.instance.ShowPopup();
	}
	
}
