/*
 * Opens the credits by passing null to loadMainBook and loadCharacter, selecting section 0, and
 * background-loading New_GamePage through the scene's BBSceneLoadController. Nothing happens if no
 * loader is found.
 */
using UnityEngine;

public class BBShowCreditsAction : MonoBehaviour
{
    private void doTouchUp()
    {
        showCredits();
    }
    
    
    public void showCredits()
    {
		
        BBSceneLoadController sceneLoader = (BBSceneLoadController)FindObjectOfType(typeof(BBSceneLoadController));
        if(sceneLoader==null)
        {
			MonoBehaviour.print("CANNOT FIND SCENE LOADER!!");
            return;
        }
        BBGameController.loadMainBook(null);
        BBGameController.instance.loadCharacter(null);
        BBGameController.instance.changeSection(0);
		
        sceneLoader.loadLevelInBackground("New_GamePage");
    }
}
