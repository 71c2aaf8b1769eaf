/*
 * Closes a popup in two steps. closePopup, or a bookmarkUsed notification, asks frameCamera to
 * start its unpop and passes this object. The unpopDidFinish notification then removes the
 * container and announces that the popup and its backing panel have closed.
 */
using UnityEngine;

public class BBPopupContainer : MonoBehaviour {
    public GameObject frameCamera;
    public GameObject backingCamera;

    void Start () {
        BBNotificationServer.instance.addObserver(gameObject,"unpopDidFinish");
        BBNotificationServer.instance.addObserver(gameObject,"bookmarkUsed");
    }

    public void bookmarkUsed(){
        frameCamera.SendMessage("startUnpop", gameObject, SendMessageOptions.DontRequireReceiver);
    }

    public void closePopup(){
        frameCamera.SendMessage("startUnpop", gameObject, SendMessageOptions.DontRequireReceiver);
    }

    public void unpopDidFinish(){
        BroadcastMessage("deleteSprite", SendMessageOptions.DontRequireReceiver);
        gameObject.SetActive(false);
        Destroy(gameObject);
        BBNotificationServer.instance.postNotification("BBPopupDidClose");
        BBNotificationServer.instance.postNotification("BBCloseBackingPanel");
    }
}
