/*
 * On click, returns to the main menu through the game controller.
 */
using UnityEngine;

public class MainMenuButton:MonoBehaviour {

	public int mainMenu;
	
	public void OnClick(){
		BBGameController.MainMenu();
	}
}
