using UnityEngine;

/// <summary>
/// Prints camera and screen sizes to the log on every frame.
/// </summary>
public class BBCameraDump : MonoBehaviour {

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
        print("width " + Camera.main.pixelWidth);
        print("aspect " + Camera.main.aspect);
        print("screen " + Screen.width);
    }
}
