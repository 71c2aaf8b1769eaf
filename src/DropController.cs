/*
 * Runs the item-drop event of a combat link. It gathers the character's droppable items and then
 * either offers up to four of them in a popup or drops one at random. Either way it reports the
 * outcome to the link. StartCombat builds the list and, after 0.45 seconds, calls showDropChoice
 * or showDropRandom. Both paths end in finalTap, which tells the master layout the roll is done
 * and posts a crossfade notification. The later callbacks read character, itemOptions and
 * itemToDrop, so StartCombat must run first.
 */
using UnityEngine;
using System.Collections;

public class DropController : MonoBehaviour {
	public static int DROP_OPTIONS_NUM = 4;
	
	Character character;
	BBInventoryItem itemToDrop;
	ArrayList itemOptions;
	
	CombatLink storyLink;
	
	public void StartCombat(CombatLink theLink) {
		storyLink = theLink;
		ArrayList exceptions = new ArrayList();
		// exceptionIDs is a comma-separated list of game IDs to leave out. It is split only on
		// commas, so any spaces stay part of each ID.
		if(ConfigManager.instance.stringForKey("exceptionIDs") != null) {
			string exceptionIDs = ConfigManager.instance.stringForKey("exceptionIDs");
			string[] exceptionIDsArray = exceptionIDs.Split(',');
			exceptions.AddRange(exceptionIDsArray);
		}		
		
		character = BBGameController.instance.character;		
		
		ArrayList itemOptionsTmp = new ArrayList();
		
		foreach (string entryKey in character.inventory.Keys) {
            BBInventoryItem anItem = character.inventory[entryKey] as BBInventoryItem;		
			// Only these five types count, and only with a quantity above zero.
			if(anItem.type == "misc" || anItem.type == "healing" || anItem.type == "damage" || anItem.type == "ring" || anItem.type == "trinket") {

				if(anItem.quantity > 0 && !exceptions.Contains(anItem.gameID)) {
					itemOptionsTmp.Add(anItem);
				}
			}
		}
		
		// Only the exact string "true" selects the choice popup; any other value takes the random
		// path.
		if(storyLink.record["choice"].ToString() == "true") {
			// Fisher-Yates shuffle: each position swaps with a random index from itself to the
			// end, since the integer Range excludes its maximum.
			for(int i = 0; i < itemOptionsTmp.Count; i++) {
				BBInventoryItem tmp = (BBInventoryItem)itemOptionsTmp[i];
				int r = Random.Range(i,itemOptionsTmp.Count);
				itemOptionsTmp[i] = itemOptionsTmp[r];
				itemOptionsTmp[r] = tmp;	
			}
			
			// With nothing droppable, the choice path falls back to the "none" message.
			if(itemOptionsTmp.Count == 0) {
				itemToDrop = null;
				Invoke("showDropRandom", .45f);
			} else {
				itemOptions = new ArrayList();
				if(itemOptionsTmp.Count > DROP_OPTIONS_NUM) {
					// Takes four consecutive shuffled items. With 7 items the start is Range(0,
					// 3), so 0, 1 or 2.
					itemOptions = itemOptionsTmp.GetRange(Random.Range(0, (itemOptionsTmp.Count - DROP_OPTIONS_NUM)), DROP_OPTIONS_NUM);
				} else {
					itemOptions = itemOptionsTmp;
				}
				
				Invoke("showDropChoice",0.45f);
			}
			
			
		} else {
		
			//randomly choose loot to drop
			itemToDrop = null;
			if(itemOptionsTmp.Count > 0) {
				itemToDrop = (BBInventoryItem)itemOptionsTmp[Random.Range(0,itemOptionsTmp.Count)];
			}
			Invoke("showDropRandom", .45f);
		}
	}
	
	public void showDropChoice() {
		PopupPanel.instance.SetPopupContents(storyLink.record["link"].ToString());
		
		// There is one button per option, so at most four.
		PopupPanel.instance.buttonCount = itemOptions.Count;
		for(int i = 0; i < itemOptions.Count; i++) {
			Debug.Log("CHOICE: " + i + " - " + ((BBInventoryItem)itemOptions[i]).name);
			PopupPanel.instance.SetButtonLabel(i, ((BBInventoryItem)itemOptions[i]).name);
			PopupPanel.instance.SetButtonAction(i, GetDropItemAction(i));
		}
		PopupPanel.instance.ShowPopup();
	}
	
	/// <summary>
	/// Maps a button index to a parameterless handler for SetButtonAction; index 4 and anything
	/// higher go to dropItem4.
	/// </summary>
	private System.Action GetDropItemAction(int index) {
		switch(index) {
		case 0:
			return dropItem0;
		case 1:
			return dropItem1;
		case 2:
			return dropItem2;
		case 3:
			return dropItem3;
		case 4:
		default:
			return dropItem4;
		}
	}
	
	public void dropItem0() {
		dropItem(0);
	}
	
	public void dropItem1() {
		dropItem(1);
	}
	
	public void dropItem2() {
		dropItem(2);
	}
	
	public void dropItem3() {
		dropItem(3);
	}
	
	public void dropItem4() {
		dropItem(4);
	}
	
	public void dropItem(int index) {
		// Drops one of the chosen item by ID, records DROP on the link, then finishes.
		character.dropItemWithID(((BBInventoryItem)itemOptions[index]).gameID, 1);
		storyLink.PickupLinkItem("DROP");
		finalTap();
	}
	
    public void showDropRandom() {
		if (itemToDrop == null) {
			// NONE is recorded when nothing could be dropped.
			PopupPanel.instance.SetPopupContents(ConfigManager.instance.stringForKey("dropped random none"));
			storyLink.PickupLinkItem("NONE");
		} else {
			Debug.Log ("DROP: " + itemToDrop.name);
			string droppedText = ConfigManager.instance.stringForKey("dropped random item");
			// The <insert> placeholder in the config text becomes the item name.
			droppedText = droppedText.Replace("<insert>", itemToDrop.name);
			PopupPanel.instance.SetPopupContents(droppedText);		
			character.dropItem(itemToDrop);
			storyLink.PickupLinkItem("DROP");		
		}
		PopupPanel.instance.buttonCount = 1;
		PopupPanel.instance.SetButtonLabel(0, ConfigManager.instance.stringForKey("dropped ok"));
		// The random path ends only when the player taps OK.
		PopupPanel.instance.SetButtonAction(0, finalTap);
		PopupPanel.instance.ShowPopup();
    }
	
	public void finalTap() {
		// The master layout is looked up by tag on each call.
		BBMasterLayout masterLayout = GameObject.FindGameObjectWithTag("masterLayout").GetComponent<BBMasterLayout>();
        masterLayout.rollDidComplete();
		BBNotificationServer.instance.postNotification("BBCrossfadeToBackground");
	}
}
