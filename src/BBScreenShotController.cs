using UnityEngine;

/// <summary>
/// While pauseCombat is set, combat rounds wait for a tap so a screenshot can be taken.
/// </summary>
public class BBScreenShotController : MonoBehaviour
{
    private static BBScreenShotController sharedInstance;

    public static BBScreenShotController instance {
        get {
            if (sharedInstance == null) {
                sharedInstance = FindObjectOfType(typeof(BBScreenShotController)) as BBScreenShotController;
            }
            return sharedInstance;
        }
    }

    public bool pauseCombat;
}
