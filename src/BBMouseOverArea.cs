/*
 * Turns a collider into a screen rectangle that BBMouseOverController polls. Start computes the
 * rectangle and registers the object by notification a quarter second later. The controller then
 * calls doMouseOver or doMouseExit each frame. This class turns those calls into one enter
 * message, one exit message, and a stay message after stayDelay seconds of hovering.
 */
using UnityEngine;
using System.Collections;

public class BBMouseOverArea : MonoBehaviour {

    public Camera areaCamera;
    public Rect screenArea;
    public GameObject target;
    public string mouseEnterMessage = "doMouseEnter";
    public string mouseExitMessage = "doMouseExit";
    public string mouseStayMessage = "doMouseStay";
    public float stayDelay = 10.0f;

    bool isMouseOver;

    void Start () {
        if (target == null){
            target = gameObject;
        }
        getScreenArea(true);
        Invoke("registerArea", 0.25f);
    }

    IEnumerator mouseStay(){
        yield return new WaitForSeconds(stayDelay);
        target.SendMessage(mouseStayMessage, SendMessageOptions.DontRequireReceiver);
    }

    public void registerArea(){
        BBNotificationServer.instance.postNotification("BBRegisterMouseArea", gameObject);    
    }

    public Rect getScreenArea(bool resetArea){
        if(resetArea && GetComponent<Collider>() != null){
            // Projects the corners of the collider's world bounds into pixel coordinates of
            // areaCamera. That space has its origin at the bottom left, the same as
            // Input.mousePosition.
            Vector3 rectMin = areaCamera.WorldToScreenPoint(GetComponent<Collider>().bounds.min);
            Vector3 rectMax = areaCamera.WorldToScreenPoint(GetComponent<Collider>().bounds.max);
            screenArea = new Rect(rectMin.x,rectMin.y, rectMax.x - rectMin.x,rectMax.y - rectMin.y);
        }
        return screenArea;
    }

    public void doMouseOver(){
        if (!isMouseOver){
            target.SendMessage(mouseEnterMessage, SendMessageOptions.DontRequireReceiver);
            isMouseOver = true;
            // The coroutine is started and stopped by name, because StopCoroutine with a string
            // only stops coroutines started with that string.
            StartCoroutine("mouseStay");
        }
    }
    public void doMouseExit(){
        if (isMouseOver){
            target.SendMessage(mouseExitMessage, SendMessageOptions.DontRequireReceiver);
            isMouseOver = false;
            StopCoroutine("mouseStay");
        }
    }
}
