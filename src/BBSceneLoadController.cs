using UnityEngine;

/// <summary>
/// The older scene loading entry point; it hands the load to the game controller's SceneLoader.
/// </summary>
public class BBSceneLoadController : MonoBehaviour
{
    public void loadLevelInBackground(int level) {
        BBGameController.instance._SceneLoader.StartAsyncLoad(level);
    }

    public void loadLevelInBackground(string level) {
        BBGameController.instance._SceneLoader.StartAsyncLoad(level);
    }
}
