using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Tin;
using Tin.Events;

/// <summary>
/// Toggle the gameobject's Enabled on/off when configs are updated or the game is loaded. Optional button to apply interactable to.
/// </summary>
public class EnableOnConfig : MonoBehaviour
{
    public Button button;

    public string ConfigTitle = string.Empty;
    public string ConfigDesired = string.Empty;

    TinEvent ev;

    [SerializeField]
    bool ReverseToggle;

    void Awake()
    {

        // The subscription lives from Awake to OnDestroy rather than enable/disable, so a
        // GameObject switched off here is still notified and can switch itself back on.
        ev = EventDispatcher.AddEvent(EventFlag.Global.UpdateConfigs | EventFlag.Global.GameLoaded, CheckEnable);
    }

    void OnDestroy()
    {
        EventDispatcher.RemoveReceiver(ev);
    }

    void CheckEnable()
    {
        // With ConfigDesired empty, the config is read as a bool. Otherwise it is enabled only
        // when the string value equals ConfigDesired exactly.
        var enable = ConfigDesired.IsNullOrEmpty() ? Data.Get<bool>(ConfigTitle) : Data.Get<string>(ConfigTitle) == ConfigDesired;
        
        SetEnable(enable);
    }

    /// <summary>
    /// Explicitly set the active value to something external
    /// </summary>
    public void SetEnable(bool en)
    {
        // With a button assigned, only interactable changes and the GameObject stays active.
        if (button != null)
        {
            button.interactable = ReverseToggle ? !en : en;
        }
        else
        {
            gameObject.SetActive(ReverseToggle ? !en : en);
        }
    }
}
