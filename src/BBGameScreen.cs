/*
 * Static pass-throughs to Unity's Screen and Cursor settings, so other code, such as the nav
 * button's tap zones, reads size, cursor, orientation, sleep and resolution through one class. The
 * only instance method reapplies the current size and reloads the open scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class BBGameScreen : MonoBehaviour {
    public bool isStartup;

    static bool _isStartup;
    static bool _isFullScreen;
    static Resolution _fullRes;
    static Resolution _windowRes;

    /// <summary>
    /// Returns the full-screen modes the display supports, as reported by Screen.resolutions.
    /// </summary>
    public static Resolution[] Resolutions() {
        return Screen.resolutions;
    }

    public static Resolution CurrentResolution() {
        return Screen.currentResolution;
    }

    public static void ShowCursor() {
        Cursor.visible = true;
    }
    public static void HideCursor() {
        Cursor.visible = false;
    }
    public static bool isCursorVisible() {
        return Cursor.visible;
    }
    public static void LockCursor() {
        // Uses the Screen.lockCursor property, and both lock methods and isCursorLocked go through
        // it.
        Screen.lockCursor = true;
    }
    public static void UnlockCursor() {
        Screen.lockCursor = false;
    }
    public static bool isCursorLocked() {
        return Screen.lockCursor;
    }
    /// <summary>
    /// Returns the size of the game window in pixels. CurrentResolution gives the desktop mode
    /// instead when the game runs windowed.
    /// </summary>
    public static int Width() {
        return Screen.width;
    }

    public static int Height() {
        return Screen.height;
    }
    public static float DPI() {
        return Screen.dpi;
    }

    public static void SetFullscreen(bool fs) {
        Screen.fullScreen = fs;
    }

    public static bool isFullscreen() {
        return Screen.fullScreen;
    }

    public static void SetAutorotateToPortrait(bool auto) {
        Screen.autorotateToPortrait = auto;
    }
    public static bool isAutorotateToPortrait() {
        return Screen.autorotateToPortrait;
    }
    public static void SetAutorotateToPortraitUpsideDown(bool auto) {
        Screen.autorotateToPortraitUpsideDown = auto;
    }
    public static bool isAutorotateToPortraitUpsideDown() {
        return Screen.autorotateToPortraitUpsideDown;
    }
    public static void SetAutorotateToLandscapeLeft(bool auto) {
        Screen.autorotateToLandscapeLeft = auto;
    }
    public static bool isAutorotateToLandscapeLeft() {
        return Screen.autorotateToLandscapeLeft;
    }
    public static void SetAutorotateToLandscapeRight(bool auto) {
        Screen.autorotateToLandscapeRight = auto;
    }
    public static bool isAutorotateToLandscapeRight() {
        return Screen.autorotateToLandscapeRight;
    }

    /// <summary>
    /// Setting ScreenOrientation.AutoRotation lets the four autorotate flags above decide which
    /// orientations are allowed.
    /// </summary>
    public static void SetOrientation(ScreenOrientation or) {
        Screen.orientation = or;
    }

    public static ScreenOrientation GetOrientation() {
        return Screen.orientation;
    }

    /// <summary>
    /// Takes a number of seconds or a SleepTimeout constant such as SleepTimeout.NeverSleep.
    /// </summary>
    public static void SetSleepTimeout(int time) {
        Screen.sleepTimeout = time;
    }

    public static int GetSleepTimeout() {
        return Screen.sleepTimeout;
    }

    /// <summary>
    /// A rate of 0 leaves the refresh rate to the system.
    /// </summary>
    public static void SetResolution(int w, int h, bool fs, int rate = 0) {
        Screen.SetResolution(w, h, fs, rate);
    }

    void Awake() {
    }

    void LateUpdate() {
    }

    /// <summary>
    /// Re-sends the current width, height and full-screen flag, then reloads the active scene by
    /// name so its objects are rebuilt for that size.
    /// </summary>
    public void SetResolution() {
        Screen.SetResolution(Width(), Height(), Screen.fullScreen);
        Application.LoadLevel(Application.loadedLevelName);
    }
}
