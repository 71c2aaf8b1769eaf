using UnityEngine;
using TMPro;

/// <summary>
/// One stat in the combat panels: a label, a value and an optional "/max" part.
/// </summary>
public class UIStat : MonoBehaviour
{
    public LocalisedTMP Label;
    public TextMeshProUGUI Value;
    public TextMeshProUGUI Max;

    public string inventoryKey;
    public StatType statType;

    public int value {
        get { return ValueAsInt(); }
        set { SetValue(value); }
    }

    /// <summary>
    /// The label key and colour come from the config; an inactive colour leaves the value's colour
    /// as it is.
    /// </summary>
    public void Setup(StatConfig config) {
        inventoryKey = config.inventoryKey;
        statType = config.statType;
        if (Label && !string.IsNullOrEmpty(config.labelKey)) {
            Label.SetLabelContentKey(config.labelKey);
        }
        if (Value && config.statColor.Active) {
            Value.color = config.statColor.Value;
        }
    }

    public void SetValue(object v) {
        Value.text = v.ToString();
    }

    public void SetValue(int v, int max) {
        SetValue(v, "/" + max);
    }

    public void SetValue(int v, string max) {
        SetValue(v);
        if (Max) Max.text = max;
    }

    /// <summary>
    /// Text that is not a number, such as "?", counts as 0.
    /// </summary>
    public int ValueAsInt() {
        int i;
        return int.TryParse(Value.text, out i) ? i : 0;
    }

    public void UpdateValueAsInt(int change) {
        SetValue(ValueAsInt() + change);
    }

    public void SetActive(bool active) {
        gameObject.SetActive(active);
    }
}
