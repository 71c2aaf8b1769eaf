/*
 * Displays one inventory item inside a group, with a title taken from the item's description and a
 * button that can use the item. The group calls Setup once per object and UpdateDisplay on each
 * refresh. A click asks for confirmation through the popup panel unless the item is tagged
 * no_popup; UseItem then runs the item's actions or the character's use, and posts the item-used
 * notification.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using Tin;

public class AdventureSheetInventoryObject : MonoBehaviour
{
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Quantity;
    public TinButtons button;
    public GameObject buttonObject;

    public BBInventoryItem _item;

    public bool icon;
    public bool can_activate;

    public void Setup(BBInventoryItem item, bool icons, bool activate) {
        _item = item;
        this.icon = icons;
        this.can_activate = activate;

        Title.text = item.inventoryDescription();

        // The button is shown when icons or activation are enabled, but a click action is attached
        // only when activation is.
        buttonObject.SetActive(icon || can_activate);
        if(can_activate) {
            button.AddClickAction(OnClick);
        }

        
        // The button layout comes from the item's icon name, or from "default" when the item has
        // none.
        if(!string.IsNullOrEmpty(item.icon)) {
            button.SetLayout(ResourceMaster.GetButtonLayout(item.icon));
        } else {

            button.SetLayout(ResourceMaster.GetButtonLayout("default"));
        }
    }

    public void UpdateDisplay(BBInventoryItem i = null) {

        if(_item != i) {
            _item = i;
        }
        Title.text = _item.inventoryDescription();
        buttonObject.SetActive(icon || can_activate);

        // Clickable only when activation is enabled and the current scenario is one of the item's
        // usable scenarios.
        button.interactable = (can_activate && _item.usable_scenarios.Contains(BBGameController.CurrentScenario));
        




    }

    public void OnClick() {
        // just use it
        if(_item.tags != null && _item.tags.Contains("no_popup")) {
            UseItem();
            return;
        }

        // The localised message has its <insert> marker replaced by the item name; the second
        // button has no action.
        string message = ConfigManager.Get<string>("use item").Replace("<insert>", _item.name);
        PopupPanel.instance.SetPopupContents(message);
        PopupPanel.instance.buttonCount = 2;
        PopupPanel.instance.SetButtonLabel(0, ConfigManager.instance.stringForKey("use item yes"));
        PopupPanel.instance.SetButtonAction(0, UseItem);
        PopupPanel.instance.SetButtonLabel(1, ConfigManager.instance.stringForKey("use item no"));
        PopupPanel.instance.SetButtonAction(1, null);
        PopupPanel.instance.ShowPopup();
    }

    private void UseItem() {
        if(_item.action != null) {
            // Each action chunk that doChunk reports true removes one of the item, so two
            // successful chunks drop two.
            for(int i = 0; i < _item.action.Count; i++) {
                Hashtable hash = _item.action[i] as Hashtable;
                if (MercuryMouseActions.doChunk(hash)) {
                    BBGameController.instance.character.dropItemWithID(_item.gameID, 1);
                }
            }
        } else if(can_activate) {
            {
                BBGameController.instance.character.useItem(_item);
            }
        }
        // Posted whichever path ran; AdventureSheet registers UpdateDisplay for this notification.
        BBNotificationServer.instance.postNotification("BBItemWasUsedNotification");        
    }

}
