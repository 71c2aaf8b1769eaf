/*
 * Turns a screen-wide touch strip into page navigation. Start stretches the object to the full
 * screen width. singleTouch then tracks each touch from its first event: a move beyond 40 pixels
 * counts as a swipe, and otherwise the release counts as a tap. Both are sent out only as
 * notifications, to flip forward, flip backward or toggle the page buttons.
 */
using UnityEngine;

public class BBCenterNavButton : BBTouchable {

    public GameObject target;
    public bool playCheckboxSound;
    public string touchMessageUp = "doTouchUp";
    public string touchMessageDown = "doTouchDown";
    public bool playButtonSound = true;
    int thisTouchID = -1;
    int swipeTouchID = -1;
    Vector2 touchDown;

    // Use this for initialization
    void Start() {
        // World units per pixel is the orthographic half-height divided by half the screen height,
        // and screen width times that gives the width in world units. For example,
        // orthographicSize 384 on a screen 768 pixels high and 1024 wide gives a ratio of 1 and an
        // x scale of 1024.
        float desiredWidth;
        float cameraHeight = Camera.main.orthographicSize;
        float screenHeight = Screen.height;
        screenHeight /= 2.0f;
        float ratio = cameraHeight / screenHeight;
        desiredWidth = Screen.width;
        desiredWidth *= ratio;

        Vector3 newScale = transform.localScale;
        newScale.x = desiredWidth;
        transform.localScale = newScale;

        //exception hander for buttons, should have a vanila area in them at least
        if (gameObject.GetComponent<Collider>() == null) {
            print("NO COLLIDER FOR BUTTON: " + name);
        }
        // movementObject and target fall back to this object when left empty.
        if (movementObject == null) {
            movementObject = gameObject;
        }
        if (target == null) {
            target = gameObject;
        }
        gameObject.tag = "touchable";
        
    }
    
    public override void singleTouch(BBTouchEvent touch) {
        if (touch.touchedObject != gameObject) {
            return;
        }
        // A touch index not seen before only records where it started. Later events for that index
        // are measured against this point.
        if (thisTouchID != touch.touchIndex) {
            touchDown = touch.screenPosition;
            thisTouchID = touch.touchIndex;
            return;
        }
        float deltaX = touchDown.x - touch.screenPosition.x;
        float deltaY = touchDown.y - touch.screenPosition.y;
        // Vertical motion is tested first and wins when both axes pass 40 pixels. Screen y grows
        // upward, so a negative deltaY means the finger moved up, and a negative deltaX means it
        // moved right.
        if (Mathf.Abs(deltaY) > 40.0f) {
            if (deltaY < 0) {
                swipeUp(thisTouchID);
            } else {
                swipeDown(thisTouchID);
            }
        } else if (Mathf.Abs(deltaX) > 40.0f) {
            if (deltaX < 0) {
                swipeRight(thisTouchID);
            } else {
                swipeLeft(thisTouchID);
            }        
        } else {
            switch (touch.phase) {
                case TouchPhase.Ended:
                // A touch that already swiped only clears its id on release, so it is not also
                // read as a tap.
                if (swipeTouchID == thisTouchID) {
                    thisTouchID = -1;
                }
                else {
                thisTouchID = -1;
                // The left quarter flips back, the right quarter flips forward and the middle
                // toggles the page buttons. On a screen 1024 wide, that means x below 256, x above
                // 768, or anything between.
                if (touch.screenPosition.x < (BBGameScreen.Width() / 4.0f)) {
                    BBNotificationServer.instance.postNotification("BBFlipBackward");
                }
                else {
                    if (touch.screenPosition.x > BBGameScreen.Width() - (BBGameScreen.Width() / 4.0f))
                        BBNotificationServer.instance.postNotification("BBFlipForward");
                    else
                        BBNotificationServer.instance.postNotification("BBTogglePageButtons");
                }
            }
                break;
            }
        }
    }

    /// <summary>
    /// Each swipe handler fires at most once per touch id by storing that id in swipeTouchID. This
    /// matters because singleTouch keeps calling the handler while the finger stays past the
    /// threshold.
    /// </summary>
    void swipeDown(int theTouchID) {
        if (swipeTouchID == theTouchID) {
            return;
        }
        swipeTouchID = theTouchID;
        BBNotificationServer.instance.postNotification("BBTogglePageButtons");
    }
    void swipeUp(int theTouchID) {
        if (swipeTouchID == theTouchID) {
            return;
        }
        swipeTouchID = theTouchID;
        BBNotificationServer.instance.postNotification("BBTogglePageButtons");
    }
    void swipeLeft(int theTouchID) {
        if (swipeTouchID == theTouchID) {
            return;
        }
        swipeTouchID = theTouchID;
        BBNotificationServer.instance.postNotification("BBFlipForward");
    }
    /// <summary>
    /// A right swipe goes back a page, and a left swipe goes forward.
    /// </summary>
    void swipeRight(int theTouchID) {
        if (swipeTouchID == theTouchID) {
            return;
        }
        swipeTouchID = theTouchID;
        BBNotificationServer.instance.postNotification("BBFlipBackward");
    }

}
