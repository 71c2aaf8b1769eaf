/*
 * Keeps a list of objects registered through the BBRegisterMouseArea notification. Each frame it
 * tells every one that holds a BBMouseOverArea whether the mouse is inside that area's cached
 * screen rectangle.
 */
using UnityEngine;
using System.Collections.Generic;

public class BBMouseOverController : MonoBehaviour {
    public List<GameObject> areaList;

    void Start () {
        // Start replaces any list set in the inspector, so only registrations made by notification
        // count.
        areaList = new List<GameObject>();
        BBNotificationServer.instance.addObserver(gameObject, "BBRegisterMouseArea");
    }
    
    void Update () {
        for (int a = 0; a < areaList.Count; a++){
            GameObject theObject = areaList[a];
            BBMouseOverArea theArea = theObject.GetComponent<BBMouseOverArea>();
            if (theArea != null){
                if (theArea.getScreenArea(false).Contains(Input.mousePosition)){
                    theArea.doMouseOver();
                }else{
                    theArea.doMouseExit();
                }
            }
        }
    }
    public void BBRegisterMouseArea(GameObject area){
        if (area.GetComponent<BBMouseOverArea>() != null){
            areaList.Add(area);
        }        
    }
}
