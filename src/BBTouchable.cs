using UnityEngine;
using System.Collections;

//BBTouchable is a superclass that gets messages from the BBTouchController
public class BBTouchable : MonoBehaviour
{
    /// <summary>
    /// Object the handler moves; defaults to this object when left empty in the inspector.
    /// </summary>
    public GameObject movementObject;
    public BBTouchable(){}	// Constructor

    void Awake () {
        if (movementObject == null) movementObject = gameObject;
    }
    
    /// <summary>
    /// Default handlers only log; subclasses override them to react.
    /// </summary>
    public virtual void singleTouch(BBTouchEvent touch){
        print("single touch " + name + touch.touchID);
    }
    
    public virtual void multiTouch(ArrayList touches){
        print("multi touch" + name);
    }
    
    public virtual void finishedCycle(){
        print("finishedCycle" + name);
    }
}//End of class BBTouchable
