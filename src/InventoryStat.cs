using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stat on the inventory page, shown as "value/max" when the config names a max item.
/// </summary>
public class InventoryStat : MonoBehaviour
{
    public LocalisedText label;
    public Text value;

    StatConfig config;

    public void Setup(StatConfig statConfig) {
        config = statConfig;
        if (label && !string.IsNullOrEmpty(config.labelKey)) {
            label.SetLabelContentKey(config.labelKey);
        }
        if (config.statColor.Active) {
            value.color = config.statColor.Value;
        }
        UpdateDisplay();
    }

    public void UpdateDisplay() {
        if (config == null) return;
        Character c = BBGameController.instance.character;
        string text = c.InventoryItemQuantity(ItemID(config.inventoryKey)).ToString();
        if (!string.IsNullOrEmpty(config.maxKey)) {
            text += "/" + c.InventoryItemQuantity(ItemID(config.maxKey));
        }
        value.text = text;
    }

    /// <summary>
    /// A key names the config entry holding the item ID, as in the combat stats; a key with no
    /// entry is the item ID itself.
    /// </summary>
    static string ItemID(string key) {
        return ConfigManager.instance.stringForKey(key) ?? key;
    }
}
