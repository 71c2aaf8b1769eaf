/*
 * Displays one image on a renderer: loadTexture picks the texture name for the current skin mode,
 * has BBResourceLoader load it into the renderer's material, then setSize fits the listed size
 * into the max bounds and the renderer is scaled to it. The box collider is sized to the image
 * plus the colour button's height, and checkBigifyStatus turns that collider on or off from the
 * zoom settings in ConfigManager. The BBSkinMode PlayerPrefs value links switchColour and
 * loadTexture.
 */
using UnityEngine;

public class BBInlineImage : MonoBehaviour
{
    public string resourceDirectory = string.Empty;
    public string imageName = string.Empty;

    public Vector2 listedImageSize;


    public float maxWidth = 300f;
    public float maxHeight = 500f;
    public float finalWidth;
    public float finalHeight;
    public string placeholderName = "placeholder";
    public bool showAtStart;
    public GameObject colourButton;
    public GameObject zoomButton;

    public string fullRezImageName;

    public Renderer imageRenderer;

    void Start()
    {
        if (showAtStart)
        {
            loadTexture();
        }
    }


    public void clearImage()
    {
    }


    /// <summary>
    /// The collider is off when zooming is disabled in config or imageName exactly matches an entry
    /// in the comma-separated exception list; entries are not trimmed, so a space after a comma
    /// stays part of the name.
    /// </summary>
    public void checkBigifyStatus()
    {
        if (!ConfigManager.instance.boolForKey("allow image zooming"))
        {
            GetComponent<BoxCollider>().enabled = false;
            return;
        }

        string exceptionListText = ConfigManager.instance.stringForKey("image zoom exception list");
        if (exceptionListText != null)
        {
            string[] exceptionList = exceptionListText.Split(',');
            foreach (string exceptionString in exceptionList)
            {
                if (exceptionString == imageName)
                {
                    GetComponent<BoxCollider>().enabled = false;
                    return;
                }
            }
        }

        //assume it is allowed by default
        GetComponent<BoxCollider>().enabled = true;
        return;

    }



    public void loadTexture()
    {
        string textureName = imageName;

        Debug.Log(textureName);

        // In skin mode 1 every "_colour" is removed, so "map_colour" loads "map".
        if (PlayerPrefs.GetInt("BBSkinMode", 0) == 1)
        {
            textureName = imageName.Replace("_colour", string.Empty);
        }

        fullRezImageName = textureName;

        BBResourceLoader.FindImage(this, textureName, imageRenderer.material, 0.2f);

        setSize();

        //use the sprite renderer to handle scaling the image for us
        imageRenderer.gameObject.transform.localScale = new Vector3(finalWidth, finalHeight, 1);

        // Height grows after the renderer has been scaled, so the extra room for the colour button
        // affects only the collider.
        finalHeight += colourButton.GetComponent<Collider>().bounds.extents.y * 2; 

        BoxCollider box = gameObject.GetComponent<BoxCollider>();
        if (box != null)
        {
            box.size = new Vector3(finalWidth, finalHeight, 1);
        }

        // Frees assets no longer referenced and runs a full collection after every load.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        checkBigifyStatus();

    }

    /// <summary>
    /// Images under both limits keep their listed size. Otherwise the side furthest past its limit is fitted, then
    /// the result is capped to screen width. For example, 1000x500 with a max width of 300 gives
    /// 300x150.
    /// </summary>
    void setSize()
    {
        finalWidth = listedImageSize.x;
        finalHeight = listedImageSize.y;

        if (finalWidth < maxWidth && finalHeight < maxHeight)
        {
            return;
        }

        float scaleFactor = maxHeight / finalHeight;
        if (maxWidth / finalWidth < scaleFactor)
        {
            scaleFactor = maxWidth / finalWidth;
        }


        finalWidth *= scaleFactor;
        finalHeight *= scaleFactor;

        if (finalWidth > BBGameScreen.Width())
        {
            float widthScale = BBGameScreen.Width() / finalWidth;
            finalWidth *= widthScale;
            finalHeight *= widthScale;
        }

        colourButton.transform.position = transform.position - new Vector3(maxWidth / 2, maxHeight / 2, colourButton.transform.position.z);
        zoomButton.transform.position = transform.position + new Vector3(maxWidth / 2, maxHeight / 2, colourButton.transform.position.z);
    }

    private void switchColour()
    {
        // Any stored value other than 0 switches back to 0, and the notification lets listeners
        // react to the new mode.
        if (PlayerPrefs.GetInt("BBSkinMode") == 0)
        {
            PlayerPrefs.SetInt("BBSkinMode", 1);
        }
        else
        {
            PlayerPrefs.SetInt("BBSkinMode", 0);
        }

        BBNotificationServer.instance.postNotification("BBSkinDidChange", gameObject);
    }

}
