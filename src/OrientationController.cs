/*
 * Keeps one shared instance that reads the screen's width and height every frame and raises
 * OnOrientationChange only when the portrait or landscape reading differs from the last one. Awake
 * registers the instance and takes the first reading, so an unchanged screen never fires the
 * event.
 */
using System;
using UnityEngine;

/// <summary>
/// Watches the screen's shape and tells listeners when it turns between portrait and landscape.
/// </summary>
public class OrientationController : MonoBehaviour
{
    private static OrientationController sharedInstance;

    public static OrientationController instance {
        get {
            // Searches the scene when Awake has not run yet or the registered instance was
            // destroyed.
            if (sharedInstance == null) {
                sharedInstance = FindObjectOfType(typeof(OrientationController)) as OrientationController;
            }
            return sharedInstance;
        }
    }

    public event Action<DeviceOrientation> OnOrientationChange;

    public DeviceOrientation currentOrientation = DeviceOrientation.Portrait;

    public bool isLandscape {
        get { return currentOrientation == DeviceOrientation.LandscapeLeft || currentOrientation == DeviceOrientation.LandscapeRight; }
    }

    public bool IsLandscape() {
        return isLandscape;
    }

    void Awake() {
        sharedInstance = this;
        currentOrientation = ScreenOrientation();
    }

    void Update() {
        DeviceOrientation o = ScreenOrientation();
        if (o == currentOrientation) return;

        currentOrientation = o;
        if (OnOrientationChange != null) OnOrientationChange(o);
    }

    static DeviceOrientation ScreenOrientation() {
        // A wider-than-tall screen gives LandscapeLeft; a taller or square one gives Portrait, so
        // LandscapeRight never comes from here.
        return Screen.width > Screen.height ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait;
    }

    void OnDestroy() {
        if (sharedInstance == this) sharedInstance = null;
    }
}
