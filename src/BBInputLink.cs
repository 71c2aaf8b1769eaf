/*
 * Shows a one-button text-entry popup for a story link and stores what the player types as a
 * hidden inventory item. The item's ID is the record's inputID and its name is the entered text.
 * Page buttons are hidden before the popup is filled and shown.
 */
using System.Collections;
using UnityEngine;

public class BBInputLink : PopupLink {

	public string inputID;

	public BBInputLink (Hashtable aRecord) : base(aRecord){

		if (record ["inputID"] != null) {
			inputID = record ["inputID"] as string;
		}

	}

	public override LinkType ActiveLinkType ()
	{
		return LinkType.RIDDLE;
	}

	public override void DoPopup ()
	{
		BBNotificationServer.instance.postNotification("BBHidePageButtons");
		PopupPanel.instance.SetPopupContents(ConfigManager.instance.stringForKey("input link content"));
		PopupPanel.instance.buttonCount = 1;
		PopupPanel.instance.SetButtonLabel (0, ConfigManager.instance.stringForKey("input link ok"));

		PopupPanel.instance.YieldForInput(delegate(string inputString) {
			// The three-argument constructor gives the stored input a quantity of 1.
			BBInventoryItem itemToAdd = new BBInventoryItem(inputID, "hidden", inputString);
			BBGameController.instance.character.pickupItem(itemToAdd);
		}
		, "", ConfigManager.instance.stringForKey("input link placeholder")
		, "OK");

		PopupPanel.instance.ShowPopup();

	}

	public override void PerformPopupButtonAction (int actionIndex)
	{
	}

}
