/*
 * Fills a TextMesh with the config string for configKey, tints it, shrinks the object until its
 * rendered width fits maxWidth, then registers with the notification server so BBConfigDidUpdate
 * refreshes the text when config changes.
 */
using UnityEngine;

public class BBConfigTextMesh : MonoBehaviour
{
    public string configKey;
    public Color textColor;
    public float maxWidth;
    UnityEngine.TextMesh theMesh;

    void Start()
    {
        theMesh = GetComponent<UnityEngine.TextMesh>();

        theMesh.text = ConfigManager.instance.stringForKey(configKey);

        theMesh.color = textColor;

        Vector3 scale = transform.localScale;
        // Shrinks the scale by 0.5 per step until the text fits maxWidth, never past zero.
        while (GetComponent<Renderer>().bounds.size.x > maxWidth && scale.x >= 0.5f)
        {
            scale.x -= 0.5f;
            scale.y -= 0.5f;
            scale.z -= 0.5f;
            transform.localScale = scale;
        }
        
        FontController.SetLabelFont(theMesh);
        if (BBNotificationServer.instance != null)
        {
            BBNotificationServer.instance.addObserver(this.gameObject, "BBConfigDidUpdate");
        }
    }

    /// <summary>
    /// Only the text is reloaded here; the colour and the fit-to-width scale from Start are not
    /// redone for the new string.
    /// </summary>
    public void BBConfigDidUpdate()
    {
        theMesh.text = ConfigManager.instance.stringForKey(configKey);
    }
}
