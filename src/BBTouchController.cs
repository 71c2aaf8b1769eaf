/*
 * Each LateUpdate rebuilds a list of live BBTouchEvent objects from Unity input, polls keys, and,
 * unless input is switched off, hands every touch to the object its raycast hit when the touch
 * began and to every registered BBTouchable. When there are no real touches, the left mouse button
 * stands in as one touch. Holding Command at press adds a second simulated touch. Popup and frame
 * camera lists narrow which objects a touch can hit and stop the flip notifications. GameObjects
 * registered for key events get typed text via SendMessage. Removals made while text is being
 * reported are queued and applied after the loop.
 */
using UnityEngine;
using System;
using System.Collections;

//BBTouchController singleton object/component.
public class BBTouchController : MonoBehaviour
{
    //Variables
    //Public variables, used by inspector
    private int touchID = 0;
    /// <summary>
    /// Set when a mouse press begins with Command held; while true, fakeEvent copies the phase of
    /// the mouse touch each frame.
    /// </summary>
    private bool fakeIsDown = false;
    /// <summary>
    /// Second simulated touch, created 160 pixels left of the mouse with id touchID+1.
    /// </summary>
    private BBTouchEvent fakeEvent;
    /// <summary>
    /// Tried in array order when no popup camera is registered; the first one whose ray hits a
    /// "touchable" object decides the target.
    /// </summary>
    public Camera[] cameras;	//All the different cameras we have and are potentially touching
    public LayerMask cullingMask;	// LayerMask to filter the areas we want to check against
    private static BBTouchController sharedInstance;
    /// <summary>
    /// Incremented for every new event and never reset, so each event carries its creation order.
    /// </summary>
    public int touchIndex = 0;
    public bool hasPopup = false;
    public bool hasFrame = false;
    /// <summary>
    /// True only while a loop over allKeyHandlers runs, so deregisterForKeyEvents queues removals
    /// instead of changing the list mid-loop.
    /// </summary>
    public bool reportingKeyEvents = false;
    private TouchScreenKeyboard touchKeyboard;
    
    //Instance variables
    private bool acceptInput = true;
    /// <summary>
    /// Events stay across frames, updated in place, until a later loadTouches finds them Ended or
    /// Canceled.
    /// </summary>
    private ArrayList touchPoints = new ArrayList();
    private ArrayList swapSpace = new ArrayList();
    private bool checkForKeyboardInput = true;
    /// <summary>
    /// Shared by every raycast in hitObjectFromScreenPosition and overwritten by each one.
    /// </summary>
    private RaycastHit hit = new RaycastHit();
    /// <summary>
    /// These handlers receive every touch, not only touches that hit their own object.
    /// </summary>
    private ArrayList allTouchHandlers = new ArrayList();
    private ArrayList allKeyHandlers = new ArrayList();
    //im making a list of things to deregister because of recursive problems.. this should keep me safe 
    private ArrayList handlersToDeregister = new ArrayList();
    private String currentInputString = String.Empty;
    /// <summary>
    /// Only index 0 is raycast against, so order sets which popup blocks input.
    /// </summary>
    public ArrayList popupCameras = new ArrayList();
    public ArrayList frameCameras = new ArrayList();

    
    /// <summary>
    /// Finds the component lazily on first access and caches it; if none exists it logs and returns
    /// null, so callers get null.
    /// </summary>
    public static BBTouchController instance
    {
          get
          {
                if (sharedInstance == null)
                {
                    sharedInstance = FindObjectOfType(typeof(BBTouchController)) as BBTouchController;

                    if (sharedInstance == null) //Still..
                    {
							Debug.Log("Could not locate a BBTouchController object. You have to have exactly one BBTouchController in the scene.");
                   }
                }
                return sharedInstance;
         }
    }
    
    /// <summary>
    /// Touches are ignored for the first half second; enableInput, invoked by name, also clears
    /// touchPoints, so presses from that period are dropped.
    /// </summary>
    void Start () {
        acceptInput = false;
        Invoke("enableInput", 0.5f);
    }
    
    /// <summary>
    /// Touches are loaded and keys polled even while input is off, so event state keeps tracking
    /// the fingers and only delivery is skipped.
    /// </summary>
    void LateUpdate () {
        loadTouches();
        if (checkForKeyboardInput == true){
            checkKeyboardInput();
        }
        if (acceptInput == false) return;
        if (touchPoints.Count > 0) distributeTouches();
    }
    
    void openKeyboard(){
        touchKeyboard = TouchScreenKeyboard.Open("");
    }

    /// <summary>
    /// Escape, Menu and BackQuote are posted in every case. When key handlers exist, text goes to
    /// them and flipping is skipped. Flipping is also skipped while a popup or frame camera is
    /// registered. GetAxis is read every frame, so a held direction posts a flip each frame;
    /// positive Horizontal or Jump flips forward, negative flips backward.
    /// </summary>
    public void checkKeyboardInput () {
        if(Input.GetKeyUp(KeyCode.Escape)){
            BBNotificationServer.instance.postNotification("BBEscButtonPressed"); 
        }
        if(Input.GetKeyUp(KeyCode.Menu)){
            BBNotificationServer.instance.postNotification("BBMenuButtonPressed"); 
        }
        if(Input.GetKeyUp(KeyCode.BackQuote)){
            BBNotificationServer.instance.postNotification("BBBackquoteButtonPressed"); 
        }
        
        if (allKeyHandlers.Count > 0){
            if (touchKeyboard == null) openKeyboard();
            reportTouchKeyEvents();
            return;
        }
        if (popupCameras.Count > 0) return;
        if (frameCameras.Count > 0) return;
        float deltaX = Input.GetAxis("Horizontal");
        if (deltaX > 0) BBNotificationServer.instance.postNotification("BBFlipForward");
        if (deltaX < 0) BBNotificationServer.instance.postNotification("BBFlipBackward");
        if (Input.GetAxis("Jump") > 0) BBNotificationServer.instance.postNotification("BBFlipForward");
    }
    
    public void resetInputString(String newString){
        currentInputString = newString;
    }

    /// <summary>
    /// Sends the keyboard's whole current text each frame, not just new characters; once the
    /// keyboard reports done, handlers get reportKeyEventFinish instead.
    /// </summary>
    public void reportTouchKeyEvents () {
        if (touchKeyboard == null) return;
        reportingKeyEvents = true;
        foreach(GameObject handler in allKeyHandlers){
             if(touchKeyboard.done){
                handler.SendMessage("reportKeyEventFinish", touchKeyboard.text, SendMessageOptions.DontRequireReceiver);
                //we don't close the keyboard, BBTextLine does that
             } else {
                handler.SendMessage("reportKeyEvent", touchKeyboard.text, SendMessageOptions.DontRequireReceiver);
             }
        }
        // Applies removals that handlers requested from inside their callbacks. Removing from the
        // ArrayList during the foreach would throw.
        deregisterQueuedKeyListeners();
        reportingKeyEvents = false;
     }
     public bool inPopup(){
         if (popupCameras.Count > 0) return true;
         return false;
     }
     public bool inFrame(){
         if ( frameCameras.Count > 0) return true;
         return false;
     }
     
     /// <summary>
     /// Edits currentInputString from this frame's Input.inputString. For example, a buffer of "ab"
     /// with input "c\b\bx" becomes "abc", "ab", "a", then "ax". Backspace on an empty buffer does
     /// nothing. Newline or return sends reportKeyEventFinish and returns at once, so the rest of
     /// that frame's characters and the per-frame reportKeyEvent are skipped. The buffer is not
     /// cleared there; resetInputString does that.
     /// </summary>
     public void reportKeyEvents () {
        char keyCharacter;
        string inputString = Input.inputString;
        for (int i = 0; i < inputString.Length; i++) {
            keyCharacter = inputString[i];
            if (keyCharacter == '\b' ){ //backspace, delete 1 from currentstring
                if (currentInputString.Length != 0)
                    //delete the last character from the string
                    currentInputString = currentInputString.Substring(0, currentInputString.Length - 1);
            }else if( (keyCharacter == '\n' || keyCharacter == '\r') ){//newline or return, report back current input string
                reportingKeyEvents = true;
                foreach(GameObject handler in allKeyHandlers){
                    handler.SendMessage("reportKeyEventFinish", currentInputString, SendMessageOptions.DontRequireReceiver);
                }
                deregisterQueuedKeyListeners();
                reportingKeyEvents = false;
                return;
            }
            else{
                currentInputString += keyCharacter;
            }
        }
        // Otherwise, if nothing was returned, report key ripples out

        foreach(GameObject handler in allKeyHandlers){
            handler.SendMessage("reportKeyEvent", currentInputString, SendMessageOptions.DontRequireReceiver);
        }
    }
    
    
    public void disableInput(){acceptInput = false;}
    public void enableInput(){touchPoints.Clear();acceptInput = true;}
    
    public void registerForAllTouches(BBTouchable touchable){allTouchHandlers.Add(touchable);}
    public void registerForKeyEvents(GameObject eventHandler){allKeyHandlers.Add(eventHandler);}
    /// <summary>
    /// Outside a report the handler is removed at once and any queued removals are flushed too.
    /// </summary>
    public void deregisterForKeyEvents(GameObject eventHandler){
        if (reportingKeyEvents)
            handlersToDeregister.Add(eventHandler);
        else    {
            allKeyHandlers.Remove(eventHandler);
            deregisterQueuedKeyListeners();
        }
    }
    public void deregisterQueuedKeyListeners(){
        foreach(GameObject eventHandler in handlersToDeregister){
            allKeyHandlers.Remove(eventHandler);
        }
        handlersToDeregister.Clear();
        // Dropping the keyboard reference makes checkKeyboardInput open a fresh one when the next
        // handler registers.
        if (allKeyHandlers.Count == 0) touchKeyboard = null;
    }

    /// <summary>
    /// Runs at the start of each frame, so an Ended or Canceled event is delivered in the frame it
    /// ended and is then removed.
    /// </summary>
    public void cullTouches(){
        swapSpace.Clear();
        foreach(BBTouchEvent eventHandler in touchPoints){
            if (eventHandler.phase != TouchPhase.Ended && eventHandler.phase != TouchPhase.Canceled)
                swapSpace.Add(eventHandler);
        }
        touchPoints.Clear();
        touchPoints.AddRange(swapSpace);
    }
    
    /// <summary>
    /// Real touches take precedence; the mouse is read only when Input.touchCount is zero.
    /// </summary>
    public void loadTouches(){
        cullTouches();
        if (Input.touchCount > 0){
            for (int i = 0; i < Input.touchCount; i++){
                loadEventWithTouch(Input.GetTouch(i));
            }
        } else {
            //test fake touch here
            BBTouchEvent mouseEvent = fakeMouse0Touch(touchID, Input.mousePosition);
            // Null means the button is neither held nor released this frame.
            if (mouseEvent == null) return;
            if (mouseEvent.phase == TouchPhase.Began){
                // Command held at press adds a second simulated touch for testing multi-touch with
                // a mouse.
                if(Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand)){
                    fakeIsDown = true;
                    Vector3 altMousePosition = Input.mousePosition;
                    altMousePosition.x -= 160;
                    fakeEvent = fakeMouse0Touch(touchID+1, altMousePosition);
                }
            }
            if (fakeIsDown){
                // Only the phase follows the mouse; the second touch keeps the position it was
                // created with.
                fakeEvent.phase = mouseEvent.phase;
            }
            
            if(mouseEvent.phase == TouchPhase.Ended){
                // A new id per click makes the next press create a new event instead of reusing
                // the finished one.
                touchID += 1;
                fakeIsDown = false;
            }
            
            // The debug ray uses Camera.main, not the cameras array.
            Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
            Debug.DrawRay (ray.origin, ray.direction * 10000, Color.red);
        }
    }

    /// <summary>
    /// Each frame, every live event goes to its touched object as "singleTouch", whatever its
    /// phase. Then every handler gets multiTouch with the whole list when two or more touches
    /// exist, or singleTouch with the one event when exactly one exists.
    /// </summary>
    public void distributeTouches(){
        //send a message to each of the touched objects.. from our distribution center

        foreach(BBTouchEvent eventDistro in touchPoints){
            if (eventDistro.touchedObject != null)    eventDistro.touchedObject.SendMessage("singleTouch", eventDistro, SendMessageOptions.DontRequireReceiver);
        }
        
        if (touchPoints.Count > 1) foreach(BBTouchable handler in allTouchHandlers){handler.multiTouch(touchPoints);}
        
        //send all touched objects a single touch so they stay responsive
        //send all touched objects a multi touch so small things can focus in on events
        if (touchPoints.Count == 1) foreach(BBTouchable handler in allTouchHandlers){handler.singleTouch(touchPoints[0] as BBTouchEvent);}
    }
    
    
    //End of instance methods and functions
    
    private void loadEventWithTouch(Touch touch){
        // Matching is by fingerId. The target object is fixed by the raycast on first sight; later
        // frames only update phase and position.
        BBTouchEvent existingEvent = touchWithID(touch.fingerId);
        if (existingEvent == null){
            BBTouchEvent newTouch = new BBTouchEvent(touch, hitObjectFromScreenPosition(touch.position),touchIndex++);
            touchPoints.Add(newTouch);
        } else {
            existingEvent.updateWithTouch(touch);
        }
    }
    
    private BBTouchEvent touchWithID(int touchID){
        foreach(BBTouchEvent existingTouch in touchPoints){
            if (existingTouch.touchID == touchID){
                return existingTouch;
            }
        }
        return null;
    }
    /// <summary>
    /// Maps mouse state to touch phases: press gives Began, held gives Moved, and release gives
    /// Ended. Release gives Canceled instead when the object now under the pointer differs from the
    /// one hit at press.
    /// </summary>
    private BBTouchEvent fakeMouse0Touch(int touchID, Vector2 inputPosition){

        if (!Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0)){
            return null;
        }
        
        BBTouchEvent existingEvent = touchWithID(touchID);
        
        if (existingEvent == null){
            // Created as Began; if the button was already held without a press this frame, the
            // Moved branch below overwrites that at once.
            existingEvent = new BBTouchEvent(touchID, inputPosition, hitObjectFromScreenPosition(inputPosition), TouchPhase.Began, touchIndex++);
            touchPoints.Add(existingEvent);
        }

        if(Input.GetMouseButtonDown(0)){
            existingEvent.phase = TouchPhase.Began;
            existingEvent.updateWithPosition(inputPosition);
            return existingEvent;
        } 
        if (Input.GetMouseButtonUp(0)){

            existingEvent.phase = TouchPhase.Ended;

            existingEvent.updateWithPosition(inputPosition);
            if (existingEvent.touchedObject != hitObjectFromScreenPosition(inputPosition)) existingEvent.phase = TouchPhase.Canceled;
            return existingEvent;
        }
        if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0)){
            existingEvent.phase = TouchPhase.Moved;
            existingEvent.updateWithPosition(inputPosition);
            return existingEvent;
        }
        existingEvent.phase = TouchPhase.Stationary;
        return existingEvent;
    }

    //Messages from tween about popups.
    public void registerSlideInCamera(Camera cam){
        popupCameras.Add(cam);
        hasPopup = true;
    }
    public void registerPopupCamera(Camera cam){
        // Inserting at the front makes the new popup block everything behind it.
        popupCameras.Insert(0,cam);
        hasPopup = true;
    }
    
    public void deregisterPopupCamera(Camera cam){
        popupCameras.Remove(cam);
        if (popupCameras.Count == 0) hasPopup = false;
    }
    
    /// <summary>
    /// With a popup registered, only popupCameras[0] and then frameCameras[0] are tried, and the
    /// main cameras are skipped. Without one, the cameras array is tried in order and frame cameras
    /// are not used. Physics.Raycast returns the nearest hit in cullingMask, so a nearer object
    /// without the "touchable" tag blocks that camera.
    /// </summary>
    private GameObject hitObjectFromScreenPosition(Vector2 screenPosition){
        if (popupCameras.Count > 0) { //don't touch anything behind the current popup camera 
            Camera iCam = popupCameras[0] as Camera;
            if (Physics.Raycast(iCam.ScreenPointToRay(screenPosition), out hit, Mathf.Infinity, cullingMask) && hit.transform.gameObject.tag == "touchable")
                        return hit.transform.gameObject;
            if (frameCameras.Count > 0) { //don't touch anything behind the current popup camera 
                Camera aFrameCam = frameCameras[0] as Camera;
                if (Physics.Raycast(aFrameCam.ScreenPointToRay(screenPosition), out hit, Mathf.Infinity, cullingMask) && hit.transform.gameObject.tag == "touchable")
                        return hit.transform.gameObject;
            }
            } else {
                foreach(Camera theCam in cameras){
                    if (Physics.Raycast(theCam.ScreenPointToRay(screenPosition), out hit, Mathf.Infinity, cullingMask) && hit.transform.gameObject.tag == "touchable")
                    {
                        return hit.transform.gameObject;
                    }
                }
        }
        return null;
    }

}//End of class BBTouchController
