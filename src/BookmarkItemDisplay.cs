/*
 * One entry in the bookmark list, holding the name of a saved game and its blurb. Clicking asks
 * for confirmation, except during combat. Confirming loads that save, clears the image cache,
 * re-lays out the page for the loaded section and hides open UI.
 */
using UnityEngine;
using UnityEngine.UI;
using Tin;
using Tin.Events;
using TMPro;

public class BookmarkItemDisplay : MonoBehaviour {

    /// <summary>
    /// Key passed to loadSavedGame; the label shows the title instead.
    /// </summary>
    public string bookmarkName;
    public string blurb;

    public TextMeshProUGUI label;
    public BBSimpleFader theFader;

    public Image bookmarkimage;

    public BookmarkItemDisplay() { }

    public void SetBookmark(string name, string title, string _blurb) {
        label.text = title;
        bookmarkName = name;
        blurb = _blurb;
    }

    public void OnClick() {

        // Loading during combat is refused with a single-button popup.
        if (BBGameController.CurrentScenario == "combat") {
            PopupPanel.PopupSingleButton("You can't load a bookmark while in a battle!", "OK", null);
            return;
        }
        // The localised prompt's "<insert>" placeholder is replaced by this bookmark's blurb.
        string content = ConfigManager.instance.stringForKey("use bookmark").Replace("<insert>", blurb);
        PopupPanel.instance.SetPopupContents(content);
        PopupPanel.instance.buttonCount = 2;
        PopupPanel.instance.SetButtonLabel(0, ConfigManager.instance.stringForKey("use item yes"));
        PopupPanel.instance.SetButtonAction(0, DoUseBookmark);
        PopupPanel.instance.SetButtonLabel(1, ConfigManager.instance.stringForKey("use item no"));
        PopupPanel.instance.SetButtonAction(1, null);
        PopupPanel.instance.ShowPopup();
    }

    public void DoUseBookmark() {
        BBNotificationServer.instance.postNotification("BBSlideOutBookmark");
        // The save loads first so that the reflow below uses the restored section; the cache is
        // cleared so images from the previous page are not reused.
        BBGameController.instance.loadSavedGame(bookmarkName);
        BBMasterLayout mgr = (BBMasterLayout)Object.FindObjectOfType(typeof(BBMasterLayout));
        mgr.imageManager.clearCache();
        mgr.reflowWithSection(BBGameController.instance.section);
        EventDispatcher.Post(GameEvent.HideAll);
        // HideAll is posted through both event systems.
        Tin.Events.EventDispatcher.Post(Tin.Events.EventFlag.UI.HideAll);
    }
}
