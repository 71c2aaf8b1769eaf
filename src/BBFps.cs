/*
 * Shows a frame-rate readout. Each frame adds timeScale divided by the frame time to a running
 * total. Every updateInterval seconds, the mean of those values is written to textMesh after
 * version and a colon.
 */
using UnityEngine;

public class BBFps : MonoBehaviour {

    private float accum = 0f;
    private int frames = 0;
    private float timeleft;
    public TextMesh textMesh;
    public float updateInterval = 0.5f;
    public string version = "x";
    float currentFPS = 60.0f;

    void Start() {
        if (textMesh == null) {
            print("FramesPerSecond needs a GUIText component!");
        }
        timeleft = updateInterval;

    }
    void Update() {
        timeleft -= Time.deltaTime;
        // For example, 30 frames at 1/60 s each add 60, so the readout shows 60.00.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0) {
            // display two fractional digits (f2 format)
            currentFPS = accum / frames;
            textMesh.text = version + ":" + currentFPS.ToString("f2");
            timeleft = updateInterval;
            accum = 0f;
            frames = 0;
        }
    }
}
