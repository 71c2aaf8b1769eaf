/*
 * Sends the menu button either to hiding all UI in scene 1 or to the main menu, unless menus are
 * locked or a popup shows.
 */
using Tin.Events;
using UnityEngine;

public class MenuButton : MonoBehaviour {

    public int bookMenu = 0;

	public void OnClick() {
		if(ActionControl.LockMenus)
			return;
		if(PopupPanel.visible)
			return;
		
        if(SceneLoader.CurrentScene == 1) {
            EventDispatcher.Post(EventFlag.UI.HideAll);
        }
        else {
            BBGameController.MainMenu();
        }
	} //end OnClick
}
