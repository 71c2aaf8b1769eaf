/*
 * Slides the dice wall along direction at a fixed step per frame while a throw is in progress,
 * driven by the start and stop notifications that BBDiceThrower posts. Observers are added only in
 * lateLoad, and each start puts the wall back at its starting position, shifted by portraitOffset
 * on a portrait screen.
 */
using UnityEngine;
using Tin;

public class BBDiceWall : MonoBehaviour {
    Vector3 startPosition;
    bool moving = false;
    float actualSpeed;
    Vector3 speedUpPosition;
    public Vector3 direction = Vector3.right;
    public Vector3 portraitOffset = Vector3.zero;
    public float speed = 0.2f;
    public float fasterSpeed = 0.75f;
    public float animFPS = 3;

    // Use this for initialization
    public void Start() {
        BBNotificationServer.instance.registerForLateLoad(gameObject);

    }

    public void lateLoad() {
        startPosition = transform.position;
        BBNotificationServer.instance.addObserver(gameObject, "BBDiceWallStartMoving");
        BBNotificationServer.instance.addObserver(gameObject, "BBDiceWallStopMoving");
        BBNotificationServer.instance.addObserver(gameObject, "BBDiceWallSpeedUp");
    }

    void BBDiceWallSpeedUp(){

    }

    void BBDiceWallStartMoving() {


        // Portrait means the screen is taller than it is wide.
        if (Screen.height > Screen.width) {
            transform.position = startPosition + portraitOffset;
        } else {
            transform.position = startPosition;
        }

        actualSpeed = speed;
        moving = true;
    }

    void BBDiceWallStopMoving() {
        moving = false;
    }
    // Update is called once per frame
    public void Update() {

        if (moving) {
            // The step is per frame, not scaled by time, and Translate works in local space by
            // default, so 0.2 per frame moves 12 units a second at 60 fps.
            transform.Translate(direction * actualSpeed);
        }

    }
}
