/*
 * Shows one numeric stat with its maximum and a signed bonus. The layout-based Setup records the
 * inventory keys and fills the labels straight from the character. UpdateDisplay then rereads the
 * item and writes stat, max and addedvalue, whose setters keep the labels in step. total adds the
 * base, bonus and temporary values.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AdventureSheetStat : MonoBehaviour
{
    public LocalisedTMP Title;
    public TextMeshProUGUI Value;

    public TextMeshProUGUI Max;

    public TextMeshProUGUI AddedValue;

    public Image Background;

    public int total {
        get {
            return _stat + _addedstat + _tempstat;
        }
    }

    private string invKey;
    private string maxKey;
    private int _stat;
    private int _max;
    
    private int _addedstat;
    public int addedvalue {
        get {
            return _addedstat;
        }
        set {
            _addedstat = value;
            int shownBonus = _addedstat + _tempstat;
            if (AddedValue) {
                // Shows the bonus and temporary value combined, with a sign, and blank at zero:
                // bonus 3 with temp 0 shows +3, and bonus 2 with temp -3 shows -1.
                AddedValue.text = (shownBonus > 0) ? "+" + shownBonus.ToString() : (shownBonus < 0) ? shownBonus.ToString() : string.Empty;
            }
        }
    }

    private int _tempstat;
    public int tempstat {
        get {
            return _tempstat;
        }
        set {
            // Changing only the temporary value does not redraw the bonus label; the change shows
            // at the next addedvalue assignment.
            _tempstat = value;
        }
    }
    public int stat {
        get {
            return _stat;
        }
        set {
            _stat = value;
            if (Value) {
                Value.text = _stat.ToString();
            }
        }
    }
    public int max {
        get {
            return _max;
        }
        set {
            _max = value;
            if (Max) {
                Max.text = _max.ToString();
            }
        }
    }

    

    public void Setup(string title_key, object value, string max = null) {
        if (!string.IsNullOrEmpty(title_key) && Title != null) {
            Title.SetLabelContentKey(title_key);
        }
        // Only an int updates the stored stat; any other value is just shown as text, and max is
        // shown without being stored.
        if (value is int) {
            _stat = (int)value;
        }
        if(Value != null) {
            Value.text = value.ToString();
        }
        if (!string.IsNullOrEmpty(max) && Max != null) {
            Max.text = max;
        }
        // Zeroes the bonus, so the bonus label then shows only any temporary value.
        addedvalue = 0;
    }



    public void Setup(Mercury.Book.InventoryLayout.StatConfig config, Character c) {
        Title.SetLabelContentKey(config.inventoryConfig);

        invKey = config.inventoryKey;
        // Labels are written directly here, so stat and max keep their earlier values until
        // UpdateDisplay runs.
        int intvalue = c.InventoryItemQuantity(invKey);
        if (Value) {
            Value.text = intvalue.ToString();
        }

        maxKey = config.maxKey;
        int intmax = c.InventoryItemQuantity(maxKey);
        if(Max) {
            Max.text = intmax.ToString();
        }

        addedvalue = 0;
    }

    public void UpdateDisplay() {
        BBInventoryItem i = BBGameController.instance.character.InventoryItem(invKey);
        // A missing item leaves every label as it was.
        if (i == null) {
            return;
        }

        // The pre-bonus quantity becomes the base and the bonus quantity becomes the added value,
        // so total counts the bonus once.
        stat = i.preBonusQuantity;

        max = BBGameController.instance.character.InventoryItemQuantity(maxKey);
        addedvalue = i.bonusQuantity;
        
    }

}
