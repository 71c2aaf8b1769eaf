/*
 * Shows one image over a black backdrop: showImage, also run from Start when showOnStart is set,
 * hands the directory and name to the BBInlineImage, loads it and starts both faders.
 */
using UnityEngine;

public class BBFullScreenImage : MonoBehaviour
{
    public BBFader blackBackdrop;
    public BBFader imageFader;
    public BBInlineImage image;
    public string resourceDirectory = string.Empty;

    public string imageName = string.Empty;
    public Camera popupCamera;
    public bool showOnStart;

    void Start()
    {
        if (showOnStart)
        {
            showImage();
        }
    }


    public void showImage()
    {
        image.resourceDirectory = resourceDirectory;
        image.imageName = imageName;
        image.loadTexture();

        //turn on the screenblockers
        blackBackdrop.startFade();
        imageFader.startFade();
    }

    void doTouchUp()
    {
        //dismiss the screenblockers
        blackBackdrop.startFadeIn(false);
        imageFader.startFadeIn(false);

        // The GameObject, and everything under it, is removed one second after the reverse fades
        // begin.
        Invoke("delayedDestroy", 1f);
    }

    void delayedDestroy()
    {
        Destroy(gameObject);
    }
}
