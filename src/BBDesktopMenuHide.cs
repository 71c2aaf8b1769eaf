/*
 * Shows or hides a menu by enabling this object's camera and activating its parent together. It
 * turns both back on whenever a BBPopupDidClose notification arrives.
 */
using UnityEngine;

public class BBDesktopMenuHide : MonoBehaviour {

    void Start() {
        BBNotificationServer.instance.addObserver(gameObject, "BBPopupDidClose");
    }
    void Update() {
    }
    public void BBPopupDidClose() {
        gameObject.GetComponent<Camera>().enabled = true;
        transform.parent.gameObject.SetActive(true);
    }
    public void toggleVisible() {
        gameObject.GetComponent<Camera>().enabled = !gameObject.GetComponent<Camera>().enabled;
        transform.parent.gameObject.SetActive(gameObject.GetComponent<Camera>().enabled);
        // Keeps this object's own active flag set, so the object reappears whenever the parent is
        // active again.
        gameObject.SetActive(true);
    }
}
