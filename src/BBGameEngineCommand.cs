/*
 * Runs special game-rule commands, named by a text string, on the character held by
 * BBGameController.instance, so a character must already be loaded. handleCommand matches the
 * command name to one of three handlers, and any other text does nothing. Each handler takes its
 * item lists and message text from ConfigManager and then changes the character's inventory.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BBGameEngineCommand : MonoBehaviour {

    public static void handleCommand(string raw) {
        // Only the first underscore-separated piece selects the command, so
        // "HoHSkillLuckSwap_extra" still runs the swap.
        string[] components = raw.Split('_');
        if (components[0] == "forestSection370RandomDrop") forestSection370RandomDrop();
        if (components[0] == "forestSection360TypeCount") forestSection360TypeCount();
        if (components[0] == "HoHSkillLuckSwap") HoHSkillLuckSwap();
    }

    public static void forestSection360TypeCount()
    {
        string types = ConfigManager.instance.stringForKey("forestSection360TypeCount types");
        string []typesArray = types.Split(',');

        List<string> targTypes = new List<string>();
        foreach (string type in typesArray)
            targTypes.Add(type);

        List<BBInventoryItem> items = BBGameController.instance.character.allItemsWithTypes(targTypes);
        int qty = items.Count;
        print ("forestSection360TypeCount: " + qty);

        // The match count becomes the quantity picked up for "TypeCountFilter"; for example, three
        // items of the listed types give a pickup of 3.
        BBGameController.instance.character.pickupItemWithID("TypeCountFilter", qty);
    }

    public static void forestSection370RandomDrop()
    {

        string gameIDs = ConfigManager.instance.stringForKey("forestSection370RandomDrop gameIDs");
		string []gameIDsArray = gameIDs.Split(',');

		//check our inventory, find out which items we have
		ArrayList pickArray = new ArrayList();
		foreach (string gameID in gameIDsArray) {
			if (BBGameController.instance.character.InventoryItemQuantity(gameID) > 0) {
				pickArray.Add(gameID);
			}
		}

		if (pickArray.Count == 0) return;

		//pick one at random
		int pick = UnityEngine.Random.Range(0, pickArray.Count);
        // The item is fetched before it is dropped so that its description can still go into the
        // notice.
        BBInventoryItem droppedItem = BBGameController.instance.character.InventoryItem(pickArray[pick] as string);
		BBGameController.instance.character.dropItemWithID(pickArray[pick] as string, 1);

        if (droppedItem == null) return;

        string notice = ConfigManager.instance.stringForKey("forestSection370RandomDrop notice");
        // The configured notice holds the "<insert>" placeholder, which is replaced by the dropped
        // item's description.
        notice = notice.Replace("<insert>", droppedItem.inventoryDescription());

		//show a message about dropping that item
		PopupPanel.instance.SetPopupContents(notice);
        PopupPanel.instance.buttonCount = 1;
        PopupPanel.instance.SetButtonLabel(0, ConfigManager.instance.stringForKey("forestSection370RandomDrop ok"));
	
		PopupPanel.instance.SetButtonAction(0, () => { /* nothing to do */ });
		PopupPanel.instance.ShowPopup();
	}

    public static void HoHSkillLuckSwap() {
        //swap skill and luck
        BBInventoryItem luckItem = BBGameController.instance.character.InventoryItem("Luck");
        BBInventoryItem skillItem = BBGameController.instance.character.InventoryItem("Skill");
        // The swap uses pre-bonus values, so Skill 10 and Luck 7 become Skill 7 and Luck 10. The
        // temporary variable keeps Skill's old value while it is overwritten.
        int tempQty = skillItem.preBonusQuantity;       
        skillItem.resetQuantity(luckItem.preBonusQuantity);
        luckItem.resetQuantity(tempQty);
        
        BBInventoryItem maxLuckItem = BBGameController.instance.character.InventoryItem("max_Luck");
        BBInventoryItem maxSkillItem = BBGameController.instance.character.InventoryItem("max_Skill");
        tempQty = maxSkillItem.preBonusQuantity;
        maxSkillItem.resetQuantity(maxLuckItem.preBonusQuantity);
        maxLuckItem.resetQuantity(tempQty);

        // Called once, after all four quantities have been reset.
        BBGameController.instance.character.refreshStats();
    }
}
