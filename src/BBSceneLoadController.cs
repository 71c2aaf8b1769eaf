using UnityEngine;

/// <summary>
/// The older scene loading entry point; it hands the load to the game controller's SceneLoader.
/// </summary>
public class BBSceneLoadController : MonoBehaviour
{
    // The library (scene 1) gets its books once loaded, as BBGameController.MainMenu loads it.
    public void loadLevelInBackground(int level) {
        BBGameController.instance._SceneLoader.StartAsyncLoad(level, level == 1 ? BBGameController.instance.WaitForBookCreation() : null);
    }

    public void loadLevelInBackground(string level) {
        BBGameController.instance._SceneLoader.StartAsyncLoad(level);
    }
}
