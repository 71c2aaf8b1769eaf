using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tin;

/// <summary>
/// A layered button (backing, icon, rim) that takes its sprites and colours from a ButtonLayout.
/// </summary>
public class TinButtons : MonoBehaviour
{
    public Button main;
    public Button icon;
    public Image rim;

    ButtonLayout layout;
    List<Action> clickActions = new List<Action>();
    bool listening;

    public bool interactable {
        get { return main.interactable; }
        set {
            main.interactable = value;
            if (icon) icon.interactable = value;
            ApplyColours();
        }
    }

    /// <summary>
    /// The same action added twice runs once, so a pooled button set up again does not repeat it.
    /// </summary>
    public void AddClickAction(Action a) {
        if (!listening) {
            main.onClick.AddListener(OnClick);
            listening = true;
        }
        if (!clickActions.Contains(a)) clickActions.Add(a);
    }

    void OnClick() {
        foreach (Action a in clickActions.ToArray()) a();
    }

    /// <summary>
    /// A null layout leaves sprites and colours as they are.
    /// </summary>
    public void SetLayout(ButtonLayout l) {
        layout = l;
        if (layout == null) return;

        if (icon) {
            icon.spriteState = new SpriteState {
                highlightedSprite = layout.Active,
                pressedSprite = layout.Highlighted,
                disabledSprite = layout.Disabled
            };
            icon.image.sprite = layout.Active;
        }

        main.spriteState = new SpriteState {
            highlightedSprite = layout.ActiveBacking,
            pressedSprite = layout.HighlightedBacking,
            disabledSprite = layout.DisabledBacking
        };
        main.image.sprite = layout.ActiveBacking;

        ApplyColours();
    }

    void ApplyColours() {
        if (layout == null) return;
        main.image.color = main.interactable ? layout.BackingColor : layout.DisabledColor;
        if (rim) rim.color = main.interactable ? layout.BackingRim : layout.DisabledRim;
    }
}
