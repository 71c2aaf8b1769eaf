using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The two sides of a trade or bet in the popup: what the player gives and what they get, each
/// with a quantity the player can step up and down.
/// </summary>
public class TradePopup : MonoBehaviour
{
    public TextMeshProUGUI InName;
    public TextMeshProUGUI InQuantity;
    public Button InMore;
    public Button InLess;

    public TextMeshProUGUI OutName;
    public TextMeshProUGUI OutQuantity;
    public Button OutMore;
    public Button OutLess;

    BBInventoryItem itemIn;
    int inValue, outValue;
    Func<int, int> inChange, outChange;

    void Awake() {
        if (InMore) InMore.onClick.AddListener(() => ChangeTradeIn(inValue + 1));
        if (InLess) InLess.onClick.AddListener(() => ChangeTradeIn(inValue - 1));
        if (OutMore) OutMore.onClick.AddListener(() => StepTradeOut(outValue + 1));
        if (OutLess) OutLess.onClick.AddListener(() => StepTradeOut(outValue - 1));
    }

    /// <summary>
    /// A null item hides that side's name; change, when given, is told each new quantity and
    /// returns the quantity to show.
    /// </summary>
    public void SetupTradeIn(BBInventoryItem item, int startvalue, Func<int, int> change) {
        itemIn = item;
        inChange = change;
        SetName(InName, item);
        SetTradeIn(startvalue);
    }

    /// <summary>
    /// The item received carries the count the trade starts with. With a change function on the
    /// given side, that count goes through it, so the popup opens at the counts the trade applies,
    /// whatever an earlier refusal left.
    /// </summary>
    public void SetupTradeOut(BBInventoryItem item, int startvalue, Func<int, int> change) {
        outChange = change;
        SetName(OutName, item);
        int start = item != null ? item.quantity : startvalue;
        if (inChange != null) ChangeTradeIn(start);
        else ChangeTradeOut(start);
    }

    /// <summary>
    /// The player cannot give less than none or more than they hold.
    /// </summary>
    public void ChangeTradeIn(int value) {
        value = Mathf.Clamp(value, 0, itemIn != null ? itemIn.quantity : int.MaxValue);
        // The change function's answer is the count both sides trade.
        if (inChange != null) ChangeTradeOut(value = inChange(value));
        SetTradeIn(value);
    }

    void StepTradeOut(int value) {
        // Without a change function of its own, the received side moves with the given side.
        if (outChange == null) {
            ChangeTradeIn(value);
            return;
        }
        value = Mathf.Max(0, value);
        ChangeTradeOut(outChange(value));
    }

    /// <summary>
    /// Shows the quantity received, without asking the change function.
    /// </summary>
    public void ChangeTradeOut(int value) {
        outValue = value;
        if (OutQuantity) OutQuantity.text = value.ToString();
    }

    void SetTradeIn(int value) {
        inValue = value;
        if (InQuantity) InQuantity.text = value.ToString();
    }

    public void SetTradeInButtons(bool active) {
        if (InMore) InMore.gameObject.SetActive(active);
        if (InLess) InLess.gameObject.SetActive(active);
    }

    public void SetTradeOutButtons(bool active) {
        if (OutMore) OutMore.gameObject.SetActive(active);
        if (OutLess) OutLess.gameObject.SetActive(active);
    }

    static void SetName(TextMeshProUGUI label, BBInventoryItem item) {
        if (!label) return;
        label.gameObject.SetActive(item != null);
        label.text = item != null ? item.name : string.Empty;
    }
}
