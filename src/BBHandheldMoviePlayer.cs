/*
 * After movieDelay seconds, forces landscape and plays moviePath full screen on black, with any
 * input cancelling it. 0.3 seconds after the play call, it starts loading sceneToLoad in the
 * background. fadeOutComplete loads the same scene directly.
 */
using UnityEngine;

public class BBHandheldMoviePlayer : MonoBehaviour
{
    public string moviePath = "orlandesIntroGood480.320.mp4";
    public int sceneToLoad = 1;
    public float movieDelay = 3.0f;
    // Use this for initialization
    void Start () {
        Invoke("doPlay", movieDelay);
    }

    /// <summary>
    /// Portrait switches to landscape left and upside-down portrait to landscape right. After that,
    /// only the two landscape orientations stay open to autorotation.
    /// </summary>
    void setHorizontalOnly(){
        if (Screen.orientation == ScreenOrientation.Portrait){
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        if (Screen.orientation == ScreenOrientation.PortraitUpsideDown){
            Screen.orientation = ScreenOrientation.LandscapeRight;
        }
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown= false;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
    }

    void  doPlay () {
        Debug.Log("trying to play movie");
        setHorizontalOnly();
        Handheld.PlayFullScreenMovie(moviePath, Color.black, FullScreenMovieControlMode.CancelOnInput);
        Invoke("loadScene", 0.3f);
    }

    void loadScene(){
        Debug.Log("movie is done playing????");
        Debug.Log("trying to load scene");
        Application.LoadLevelAsync(sceneToLoad);
    }

    public void fadeOutComplete(){
       Application.LoadLevelAsync(sceneToLoad);

    }
}
