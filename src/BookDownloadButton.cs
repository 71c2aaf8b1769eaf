using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the download bar, texts and sprites for a book download button.
/// </summary>
public class BookDownloadButton : MonoBehaviour {

    public Image DownloadBar;
    public Text DownloadText;
    public Image IsDownloadedImage;
    public Text IsDownloadedText;

    public Sprite DownloadSprite;
    public Sprite UnloadSprite;

	// Use this for initialization
	void Start () {
	}

    public void Toggle() {
    }
	
	// Update is called once per frame
	void Update () {
        if (BBGameController.instance.book == null) return;
    }
}
