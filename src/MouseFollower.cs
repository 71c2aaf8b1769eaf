/*
 * Replaces the system cursor on desktop with one of three cursor objects that follow the mouse,
 * switched by the change methods.
 */
using UnityEngine;

public class MouseFollower : MonoBehaviour{
    public GameObject rightFlipCursor;
    public GameObject leftFlipCursor;
    public GameObject arrowCursor;
    public GameObject currentCursor;

    public void Start() {
        Cursor.visible = false;
        rightFlipCursor.SetActive(false);
        leftFlipCursor.SetActive(false);
        arrowCursor.SetActive(false);

        if (ConfigManager.isDesktop()) {
            Cursor.visible = false;
            changeToDefaultCursor();
            currentCursor.SetActive(true);
        } else {
            // On non-desktop builds the follower object is deactivated, so Update never runs.
            gameObject.SetActive(false);
            return;
        }
    }

    public void Update() {
        // Re-hides the system cursor every frame and keeps the chosen cursor active.
        currentCursor.SetActive(true);
        currentCursor.transform.localPosition = mousePosition();
        Cursor.visible = false;
    }

    public void changeToRightCursor() {
        changeCursor(rightFlipCursor);
    }

    public void changeToLeftCursor() {
        changeCursor(leftFlipCursor);
    }

    public void changeToDefaultCursor() {
        changeCursor(arrowCursor);
    }

    public void changeCursor(GameObject newCursor) {
        currentCursor.SetActive(false);
        currentCursor = newCursor;
        currentCursor.SetActive(true);
    }

    /// <summary>
    /// Shifts Input.mousePosition from a bottom-left origin to a screen-centre origin; on a
    /// 1920x1080 screen the mouse at (960, 540) gives (0, 0).
    /// </summary>
    public Vector3 mousePosition() {
        Vector3 position = Input.mousePosition;
        position.x -= Screen.width/2f;
        position.y -= Screen.height/2f;
        return position;
    }
}
