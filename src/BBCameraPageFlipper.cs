/*
 * Holds an overlay camera, two page cell objects and page layout settings. Start calls setup,
 * which deactivates both page cells, and reset writes the overlay camera's viewport rectangle to
 * the log.
 */
using UnityEngine;

public class BBCameraPageFlipper : MonoBehaviour {
    public Camera overlayCamera;
    public GameObject pageCell;
    public GameObject pageCell2;
    public float duration = 0.5f;
    public float animFPS = 30.0f;
    public float pageWidth = 1024.0f;
    public float pageHeight = 768.0f;
    public float pageCellWidth = 200.0f;

    Vector3 resetPosition;

    Rect resetRect;

    void Start() {
        setup();
    }

    public void setup() {
        pageCell.SetActive(false);
        pageCell2.SetActive(false);
    }

    public void reset() {
        Debug.Log("overlay " + overlayCamera.rect);
    }

    public void doFlipForward() {
    }

    public void doFlipBackward() {

    }
}
