/*
 * Maps hardware buttons to game actions through notifications. The menu button always toggles the
 * page buttons. The escape or back button is listened for only when alwaysEscape is set, the
 * config allows the back button, or the market is NOOK.
 */
using UnityEngine;

public class BBNookEscapeInGame : MonoBehaviour {
    public bool alwaysEscape;
    public bool isMainMenu;

    // Use this for initialization
    void Start () {
        if (alwaysEscape || ConfigManager.instance.canUseBackButton || ConfigManager.instance.market == Marketplace.NOOK){
            BBNotificationServer.instance.addObserver(gameObject,"BBEscButtonPressed");
        }
        BBNotificationServer.instance.addObserver(gameObject,"BBMenuButtonPressed");
    }

    public void BBMenuButtonPressed(){
        BBNotificationServer.instance.postNotification("BBTogglePageButtons");
    }
    public void BBEscButtonPressed(){
        // On the main menu, NOOK builds quit at once and other builds ask first. Elsewhere, escape
        // sends OnClick to this object, so it acts like a click on it.
        if (isMainMenu){
            if (ConfigManager.instance.market == Marketplace.NOOK){
                Application.Quit();
            }else{
                mainMenuEscape();
            }
        }else{
            gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }
    /*
    quit
    */
    public void mainMenuEscape(){
        // The popup texts come from config string keys, so the wording is changed there.
        PopupPanel.instance.SetPopupContents(ConfigManager.instance.stringForKey("unity quit note"));
        PopupPanel.instance.buttonCount = 2;
        PopupPanel.instance.SetButtonLabel(0,ConfigManager.instance.stringForKey("unity quit note yes"));
        PopupPanel.instance.SetButtonAction(0, doQuit);
        PopupPanel.instance.SetButtonLabel(1,ConfigManager.instance.stringForKey("unity quit note no"));
        PopupPanel.instance.SetButtonAction(1,null);
        PopupPanel.instance.ShowPopup();
    }
    public void doQuit(){
        Application.Quit();
    }
}
