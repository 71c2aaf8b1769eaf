/*
 * Shows or hides three optional page buttons, each depending on whether the player's character
 * holds at least one of the inventory item configured for it. Start registers this object as an
 * observer of BBTogglePageButtons, which is also the name of the method that does the toggling.
 */
using UnityEngine;

public class BBButtonPlacement : MonoBehaviour
{
	public GameObject freeChoiceButton;
	public GameObject healMeButton;
	public GameObject backButton;

	void Start() {
		BBNotificationServer.instance.addObserver (this.gameObject, "BBTogglePageButtons");
	}

	public void BBTogglePageButtons() {
		// An unassigned button is skipped; the config key gives the game ID of the item to count.
		if(this.freeChoiceButton != null && 
			BBGameController.instance.character.InventoryItemQuantity(
			    ConfigManager.instance.stringForKey("freeChoiceButtonGameID")) > 0)
		{
			this.freeChoiceButton.SetActive(true);
		}
		else if(this.freeChoiceButton != null)
		{
			this.freeChoiceButton.SetActive(false);
		}
		if(this.healMeButton != null && 
			BBGameController.instance.character.InventoryItemQuantity(
			    ConfigManager.instance.stringForKey("healButtonGameID")) > 0)
		{
			this.healMeButton.SetActive(true);
		}
		else if(this.healMeButton != null)
		{
			this.healMeButton.SetActive(false);
		}
		if(this.backButton != null && 
			BBGameController.instance.character.InventoryItemQuantity(
			    ConfigManager.instance.stringForKey("backButtonGameID")) > 0)
		{
			this.backButton.SetActive(true);
		}
		else if(this.backButton != null)
		{
			this.backButton.SetActive(false);
		}
	}
}
