/*
 * One inventory row with a button. SetInventoryItem labels the row and may skin its button from
 * configured link images. OnClick uses the item through the character, rewrites the label, and
 * hides the row once the item runs out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UseItem : MonoBehaviour
{
    public Text valueLabel;		// Reference to the text for displaying the value of the game value
    public Button button;
    private BBInventoryItem itemToUse;

    public void SetInventoryItem(BBInventoryItem newItem)
    {
        itemToUse = newItem;
        valueLabel.text = newItem.inventoryDescription();
        // When the BBCheeseOn preference is 1, "Provisions" is replaced with configured text. The
        // lowercase form is replaced only when the capitalized form is absent.
        if(valueLabel.text.Contains("Provisions") && PlayerPrefs.GetInt("BBCheeseOn", 0) == 1)
            valueLabel.text = valueLabel.text.Replace("Provisions", ConfigManager.instance.stringForKey("cheese sandwiches"));
        else if (valueLabel.text.Contains("provisions") && PlayerPrefs.GetInt("BBCheeseOn", 0) == 1)
          valueLabel.text = valueLabel.text.Replace("provisions", ConfigManager.instance.stringForKey("cheese sandwiches"));

      // Set the button sprite using a magic crappy key association 
      string linkImageBase = ConfigManager.instance.stringForKey("linkImage_" + newItem.gameID);
        // Only items with a configured "linkImage_" entry change the button sprite.
        if (linkImageBase != null)
        {
            SetButtonSprite(linkImageBase);
        }

    }


    public void SetButtonSprite(string linkImageBase)
    {
        LinkImage linkImage = ImageManager.activeInstance.GetLinkImage(linkImageBase);
        SpriteState buttonSprites = new SpriteState();
        // Highlighted and pressed states both show the on sprite, the disabled state shows the off
        // sprite, and the base image starts as the on sprite.
        buttonSprites.highlightedSprite = linkImage.onSprite;
        buttonSprites.pressedSprite = linkImage.onSprite;
        buttonSprites.disabledSprite = linkImage.offSprite;
        button.spriteState = buttonSprites;
        button.GetComponent<Image>().sprite = linkImage.onSprite;
    }
    // Function to call when the button is clicked
    public void OnClick()
    {
        if(itemToUse != null)
        {
            BBGameController.instance.character.useItem(itemToUse);
            valueLabel.text = itemToUse.inventoryDescription();
          // The label is rebuilt after use, with the same provisions substitution as
          // SetInventoryItem, so the shown count stays current.
          if (valueLabel.text.Contains("Provisions") && PlayerPrefs.GetInt("BBCheeseOn", 0) == 1)
            valueLabel.text = valueLabel.text.Replace("Provisions", ConfigManager.instance.stringForKey("cheese sandwiches"));
          else if (valueLabel.text.Contains("provisions") && PlayerPrefs.GetInt("BBCheeseOn", 0) == 1)
            valueLabel.text = valueLabel.text.Replace("provisions", ConfigManager.instance.stringForKey("cheese sandwiches"));

          // A quantity below one hides the row, but the used-item notification is still posted.
          if (itemToUse.quantity < 1)
                gameObject.SetActive(false);

            BBNotificationServer.instance.postNotification("BBItemWasUsedNotification");
        }
    }
}
