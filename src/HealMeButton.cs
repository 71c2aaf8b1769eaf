/*
 * Offers to restore the player's life stat through a confirm popup, reading stamina from the
 * inventory, or from the combat sheet during combat. Confirming waits 0.65 seconds, then fills the
 * stat to its maximum, shows a completion popup and posts BBItemWasUsedNotification.
 */
using UnityEngine;

public class HealMeButton : MonoBehaviour {
	
	public void OnClick() {
		var stamina = BBGameController.instance.character.InventoryItem("Stamina");
        var total = (stamina != null)? stamina.quantity : 0;

        if(BBGameController.CurrentScenario == "combat")
            total = CombatController.instance.playerSheet["stamina"].stat;
            
        // With zero stamina an error popup appears and no heal is offered.
        if(total == 0)
        {
            PopupPanel.PopupError(2, "Couldn't use heal button! There might be a problem with Stamina...");
            return;
        }
        
		string body = ConfigManager.instance.stringForKey("heal popup").Replace("<insert>", "" + total);

		PopupPanel.instance.SetPopupContents(body);
		PopupPanel.instance.buttonCount = 2;
		PopupPanel.instance.SetButtonLabel(0,ConfigManager.instance.stringForKey("heal yes"));
		PopupPanel.instance.SetButtonAction(0,DoHeal);
		PopupPanel.instance.SetButtonLabel(1,ConfigManager.instance.stringForKey("heal no"));
		PopupPanel.instance.SetButtonAction(1,null);
		PopupPanel.instance.ShowPopup();
	}
	
	private void DoHeal() {
		// Invoke finds ShowLastPopup by its string name, so renaming that method breaks the heal
		// silently.
		Invoke("ShowLastPopup", 0.65f);
	}
	
	private void ShowLastPopup() {
		
		var stat = BBGameController.instance.character.firstItemOfType("lifeStat");
		var gameID = stat.gameID;
		// The maximum is the quantity of the inventory item whose ID maxItemGameIDforGameID maps
		// from the life stat's ID.
		var maxQty = BBGameController.instance.character.InventoryItem(BBGameController.instance.character.maxItemGameIDforGameID((stat.gameID))).quantity;

        if(BBGameController.CurrentScenario == "combat")
            CombatController.instance.playerSheet[gameID.ToLower()].stat = CombatController.instance.playerSheet[gameID.ToLower()].max;
        else
            BBGameController.instance.character.pickupItemWithID(stat.gameID, maxQty);

		// stat.quantity is read after the update, so the text shows the post-heal value.
		var body = ConfigManager.instance.stringForKey("heal completed").Replace("<insert>", "" + stat.quantity);

		PopupPanel.instance.ClearButtons();
		PopupPanel.instance.SetPopupContents(body);
		PopupPanel.instance.buttonCount = 1;
		PopupPanel.instance.SetButtonLabel(0,ConfigManager.instance.stringForKey("heal ok"));
		PopupPanel.instance.SetButtonAction(0, null);
		PopupPanel.instance.ShowPopup();
        BBNotificationServer.instance.postNotification("BBItemWasUsedNotification");
	}
}
