/*
 * Shows a confirmation popup for free reading mode and records in PlayerPrefs that it has been
 * seen; confirming adds a temporary freeReadModeActive config entry, posts BBUpdateFont and marks
 * the section for reflow.
 */
using UnityEngine;
using System.Collections;

public class FreeChoiceButton : MonoBehaviour {
	
	public void OnClick() {
		PopupPanel.instance.SetPopupContents(ConfigManager.instance.stringForKey("free choice popup"));
		PopupPanel.instance.buttonCount = 1;
		PopupPanel.instance.SetButtonLabel(0,ConfigManager.instance.stringForKey("go back yes"));
		PopupPanel.instance.SetButtonAction(0,ActivateFreeChoice);
		PopupPanel.instance.SetButtonLabel(1,ConfigManager.instance.stringForKey("go back no"));
		PopupPanel.instance.SetButtonAction(1,PopupPanel.instance.Hide);
		PopupPanel.instance.ShowPopup();
		// The seen flag is written as soon as the popup opens, not when the player confirms.
		PlayerPrefs.SetInt("BBHasSeenFreeChoicePopup",1);
	}
	
	public void ActivateFreeChoice() {
		System.Collections.Hashtable tempConfig = new Hashtable();
		tempConfig["freeReadModeActive"] = "YES";
		ConfigManager.instance.addTempConfigEntries(tempConfig);
		BBNotificationServer.instance.postNotification("BBUpdateFont");
		BBMasterLayout.instance.setSectionNeedsReflow();
	}
}
