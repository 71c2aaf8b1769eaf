/*
 * Slides groups of page buttons on and off screen. Start records where the top, cheat and bottom
 * groups sit in the scene as their showing positions. It then parks the top and cheat groups
 * movementDistance above those positions and both bottom groups the same distance below.
 * startShow, startHide and toggle can be reached directly or through notifications, and each
 * launches a coroutine that eases the groups over duration seconds. nonGameBook decides whether
 * only the non-game bottom group moves or the three game groups do. areShowing changes only when a
 * coroutine finishes, so show does nothing once the buttons are up and hide does nothing once they
 * are down.
 */
using UnityEngine;
using System.Collections;

public class BBButtonSlider : MonoBehaviour {
    public GameObject topButtons;
    public GameObject cheatButtons;
    public GameObject bottomButtons;
    public GameObject bottomButtonsNonGame;
    public GameObject pageMarker;
    /// <summary>
    /// Seconds a show or hide slide takes. doShow and doHide divide elapsed time by this value, so
    /// it must be above zero.
    /// </summary>
    public float duration = 0.5f;
    /// <summary>
    /// Vertical world offset between showing and parked positions. With the default 150, a group
    /// shown at y 300 parks at y 450 if it is a top or cheat group, or at y 150 if it is a bottom
    /// group.
    /// </summary>
    public float movementDistance = 150.0f;

    /// <summary>
    /// Captured once in Start from the groups' scene positions. Each parking position is the
    /// matching showing position with movementDistance added to or subtracted from y.
    /// </summary>
    Vector3 topShowingPosition;
    Vector3 bottomShowingPosition;
    Vector3 cheatShowingPosition;
    Vector3 topParkingPosition;
    Vector3 bottomParkingPosition;
    Vector3 cheatParkingPosition;
    /// <summary>
    /// True moves only bottomButtonsNonGame, and false moves the top, cheat and bottom groups. The
    /// page marker moves in both cases.
    /// </summary>
    public bool nonGameBook;
    /// <summary>
    /// False until the first doShow completes. It flips only at the end of each coroutine, not when
    /// the coroutine starts.
    /// </summary>
    bool areShowing;

    // Use this for initialization
    void Start() {
        topShowingPosition = topButtons.transform.position;
        bottomShowingPosition = bottomButtons.transform.position;
        cheatShowingPosition = cheatButtons.transform.position;

        topParkingPosition = topShowingPosition;
        topParkingPosition.y += movementDistance;
        topButtons.transform.position = topParkingPosition;

        cheatParkingPosition = cheatShowingPosition;
        cheatParkingPosition.y += movementDistance;
        cheatButtons.transform.position = cheatParkingPosition;

        bottomParkingPosition = bottomShowingPosition;
        bottomParkingPosition.y -= movementDistance;
        bottomButtons.transform.position = bottomParkingPosition;
        // The non-game bottom group shares the parking spot of bottomButtons. Because doShow lerps
        // it toward bottomShowingPosition, it also shares the showing spot.
        bottomButtonsNonGame.transform.position = bottomParkingPosition;
        // Each group is told to refresh with updateMe after it moves. DontRequireReceiver lets a
        // group with no such handler pass silently.
        bottomButtonsNonGame.BroadcastMessage("updateMe", SendMessageOptions.DontRequireReceiver);
        bottomButtons.BroadcastMessage("updateMe", SendMessageOptions.DontRequireReceiver);
        topButtons.BroadcastMessage("updateMe", SendMessageOptions.DontRequireReceiver);
        cheatButtons.BroadcastMessage("updateMe", SendMessageOptions.DontRequireReceiver);
        // Registers for the three notifications whose names match the public handlers below.
        BBNotificationServer.instance.addObserver(gameObject, "BBHidePageButtons");
        BBNotificationServer.instance.addObserver(gameObject, "BBShowPageButtons");
        BBNotificationServer.instance.addObserver(gameObject, "BBTogglePageButtons");
    }

    public void BBTogglePageButtons() {
        toggle();
    }

    public void BBShowPageButtons() {
        // Showing is refused while the touch controller reports an open popup. Hiding is never
        // blocked by a popup.
        if (!BBTouchController.instance.hasPopup) {
            startShow();
        }
    }

    public void BBHidePageButtons() {
        startHide();
    }

    public void startShow() {
        if (areShowing) {
            return;
        }
        StartCoroutine(doShow());
    }

    public void startHide() {
        if (!areShowing) {
            return;
        }
        StartCoroutine(doHide());
    }

    public void toggle() {
        // Decides by areShowing alone, so a toggle during a slide acts on the state from before
        // that slide.
        if (areShowing) {
            startHide();
        } else {
            if (!BBTouchController.instance.hasPopup) {
                startShow();
            }
        }
    }

    IEnumerator doShow() {
        float fStartTime = Time.time;
        float fLerpLength = duration;
        // t runs from 0 to just over 1. Each frame a group moves toward its target by fraction t
        // of the gap that remains, so the motion eases out. For example, with duration 0.5, at
        // 0.25 s t is 0.5, and a group 150 units away moves 75.
        float fCurrLerp = (Time.time - fStartTime) / fLerpLength;
        // The test uses the value from the previous pass, so the last pass runs with t above 1.
        // Vector3.Lerp clamps that to 1, so the groups land exactly on target before the loop
        // ends.
        while (fCurrLerp <= 1.0f) {
            fCurrLerp = (Time.time - fStartTime) / fLerpLength;
                        if (nonGameBook){
                            bottomButtonsNonGame.transform.position =
                                Vector3.Lerp(bottomButtonsNonGame.transform.position, bottomShowingPosition, fCurrLerp);
                            bottomButtonsNonGame.BroadcastMessage("updateMe", SendMessageOptions.DontRequireReceiver);                            
                        } else {
                            cheatButtons.transform.position =
                                Vector3.Lerp(cheatButtons.transform.position, cheatShowingPosition, fCurrLerp);
                            cheatButtons.BroadcastMessage("updateMe", SendMessageOptions.DontRequireReceiver);
                            topButtons.transform.position =
                                Vector3.Lerp(topButtons.transform.position, topShowingPosition, fCurrLerp);
                            topButtons.BroadcastMessage("updateMe", SendMessageOptions.DontRequireReceiver);

                            bottomButtons.transform.position =
                                Vector3.Lerp(bottomButtons.transform.position, bottomShowingPosition, fCurrLerp);
                            bottomButtons.BroadcastMessage("updateMe", SendMessageOptions.DontRequireReceiver);
                        }
                        // The page marker moves opposite to the buttons: toward the bottom parking
                        // position while the buttons show.
                        pageMarker.transform.position =
                            Vector3.Lerp(pageMarker.transform.position, bottomParkingPosition, fCurrLerp);
                        
                        
            yield return null;
        }
        areShowing = true;
    }

    IEnumerator doHide() {
        float fStartTime = Time.time;
        float fLerpLength = duration;
        float fCurrLerp = (Time.time - fStartTime) / fLerpLength;
        while (fCurrLerp <= 1.0f) {
            fCurrLerp = (Time.time - fStartTime) / fLerpLength;
                        if (nonGameBook){
                            bottomButtonsNonGame.transform.position =
                                Vector3.Lerp(bottomButtonsNonGame.transform.position, bottomParkingPosition, fCurrLerp);
                            bottomButtonsNonGame.BroadcastMessage("updateMe", SendMessageOptions.DontRequireReceiver);
                            
                        } else {
                            cheatButtons.transform.position =
                                Vector3.Lerp(cheatButtons.transform.position, cheatParkingPosition, fCurrLerp);
                            cheatButtons.BroadcastMessage("updateMe", SendMessageOptions.DontRequireReceiver);

                            topButtons.transform.position =
                                Vector3.Lerp(topButtons.transform.position, topParkingPosition, fCurrLerp);
                            topButtons.BroadcastMessage("updateMe", SendMessageOptions.DontRequireReceiver);

                            bottomButtons.transform.position =
                                Vector3.Lerp(bottomButtons.transform.position, bottomParkingPosition, fCurrLerp);
                            bottomButtons.BroadcastMessage("updateMe", SendMessageOptions.DontRequireReceiver);
                        }
                // When hiding, the page marker goes toward the bottom showing position.
                pageMarker.transform.position =
                            Vector3.Lerp(pageMarker.transform.position, bottomShowingPosition, fCurrLerp);
            
            yield return null;
        }
        areShowing = false;
    }
}
