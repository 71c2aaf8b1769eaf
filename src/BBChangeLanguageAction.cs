/*
 * Switches the configured language to English or French, reloads the main book, and posts
 * BBConfigDidUpdate. It then has the scene's BBSceneLoadController load scene sceneToLoadNumber in
 * the background.
 */
using UnityEngine;

public class BBChangeLanguageAction : MonoBehaviour
{
    public BBLanguage language;
    public int sceneToLoadNumber = 1;
	void OnClick()
    {
        if(language == BBLanguage.ENGLISH)
        {
            ConfigManager.instance.changeLanguage("en");
        }
        if(language == BBLanguage.FRENCH)
        {
            ConfigManager.instance.changeLanguage("fr");
        }
        BBGameController.reloadMainBook();
        BBNotificationServer.instance.postNotification("BBConfigDidUpdate");
        reloadMainMenu();
    }
    
    private void reloadMainMenu()
    {
        BBSceneLoadController sceneLoader = (BBSceneLoadController)FindObjectOfType(typeof(BBSceneLoadController));
        // At this point the language has already changed and the notification has been sent; only
        // the scene reload is skipped.
        if(sceneLoader==null)
        {
			MonoBehaviour.print("CANNOT FIND SCENE LOADER!!");
            return;
        }
		
		sceneLoader.loadLevelInBackground(sceneToLoadNumber);
    }
}
