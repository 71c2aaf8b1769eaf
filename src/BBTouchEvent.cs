using UnityEngine;

//BBTouchEvent is a container object for the info about a single touch
public class BBTouchEvent  {
	/// <summary>
	/// Pixel position in screen space for this frame.
	/// </summary>
	public Vector2 screenPosition;          //pixel position 
	public Vector2 screenPositionDelta;     //change since last update
    public int touchID;
    public int touchIndex;
    public GameObject touchedObject;
    public TouchPhase phase;
    public Vector2 lastScreenPosition;
    
    //Constructors
    public BBTouchEvent (){}	// Constructor
    
    /// <summary>
    /// Used for mouse-simulated touches; delta starts at zero because last and current position are
    /// the same.
    /// </summary>
    public BBTouchEvent(int id, Vector2 pos, GameObject target, TouchPhase thePhase, int index){
        touchID = id;
        screenPosition = pos;
        lastScreenPosition = pos;
        screenPositionDelta = Vector3.zero;
        touchedObject = target;
        phase = thePhase;
        touchIndex = index;
    }
    
    public BBTouchEvent(Touch aTouch, GameObject target, int index){
        touchID = aTouch.fingerId;
        screenPosition = aTouch.position;
        touchedObject = target;
        phase = aTouch.phase;
        lastScreenPosition = screenPosition;
        screenPositionDelta = Vector3.zero;
        touchIndex = index;
    }
    
    
    /// <summary>
    /// Takes the difference of both points through the same camera, both at the depth of the world's
    /// origin, so a perspective camera does not turn both into its own position.
    /// </summary>
    public Vector3 worldPositionDeltaInCamera(Camera cam){float z = cam.WorldToScreenPoint(Vector3.zero).z;return cam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, z)) - cam.ScreenToWorldPoint(new Vector3(lastScreenPosition.x, lastScreenPosition.y, z));}
    public void updateWithTouch(Touch aTouch){phase = aTouch.phase;updateWithPosition(aTouch.position);}
    public void updateWithPosition(Vector2 pos){
        // Last position must be stored before overwriting, otherwise the delta is always zero.
        lastScreenPosition = screenPosition;
        screenPosition = pos;
        screenPositionDelta = screenPosition - lastScreenPosition;
    }
    
}//End of class BBTouchEvent
