/*
 * Builds a scrolling grid of thumbnails from the current book's image asset bundle, unlocking only
 * images listed in the player's per-book "gallery" data. Init must run first: it creates the
 * thumbnail list, registers the gallery with BBGameController, closes fullscreen and clears on
 * HideAll, and observes ImageBundleUpdated. Orientation changes and bundle updates rebuild the
 * grid through SetForBook, but only while the panel is visible. Unlocked thumbnails open a
 * fullscreen view that hides the bottom menu until HideFullScreen shows it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tin;
using Tin.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
public class GalleryMenu : MonoBehaviour
{
    public GameObject GalleryParent;
    public GameObject ImagePrefab;
    public Transform ViewportParent;

    List<GameObject> imageobjects;

    public Tin.ObjectMaster.ObjectPool ImagePool;

    public LocalisedTMP Title, Alert;

    public TweeningPanel tweener;
    public TweeningPanel CreditsTweener;

    public RawImage fullscreen;
    
    public GameObject FullscreenParent;
    public GameObject CreditsParent;

    public TextMeshProUGUI CreditsText;

    [SerializeField] private DownloadProgressBar ImageBar;

    private void Start()
    {
        OrientationController.instance.OnOrientationChange += OrientationChange;
    }

    //We'll set the aspect ratio of some sections based on orientation.
    void OrientationChange(DeviceOrientation o)
    {
        // Only the two landscape values count as landscape; portrait, face up, face down and
        // unknown all take the 0.75 ratio.
        var isLandScape = (o == DeviceOrientation.LandscapeLeft || o == DeviceOrientation.LandscapeRight);
        tweener.transform.GetComponent<AspectRatioFitter>().aspectRatio = isLandScape ? 1.4f : 0.75f;
        CreditsTweener.transform.GetComponent<AspectRatioFitter>().aspectRatio = isLandScape ? 1.4f : 0.75f;
        // Rebuilding here lets the grid's column count follow the new orientation.
        ImageBundleUpdated();
    }

    public void Init()
    {

        BBGameController.Gallery = this;

        imageobjects = new List<GameObject>();

        tweener = GalleryParent.GetComponent<TweeningPanel>();

        FullscreenParent.SetActive(false);

        EventDispatcher.AddEvent(EventFlag.UI.HideAll, () =>
        {
            FullscreenParent.SetActive(false);
            Clear();
        });

        BBNotificationServer.instance.addObserver(gameObject, "ImageBundleUpdated");
    }

    public void ImageBundleUpdated()
    {
        if (BBGameController.instance.book == null || BBGameController.instance.book.ID.IsNullOrEmpty())
        {
            return;
        }

        if (!tweener.visible)
        {
            //if the gallery isn't active, we don't have to do anything.
            return;
        }
        
        SetForBook(BBGameController.instance.book);
    }

    Coroutine setbookroutine;

    public void SetForBook(Book b)
    {
        // Only one build runs at a time; stopping the earlier one keeps two routines from filling
        // imageobjects together.
        if (setbookroutine != null)
        {
            StopCoroutine(setbookroutine);
        }
        setbookroutine = StartCoroutine(SetForBook_Routine(b));
    }

    IEnumerator SetForBook_Routine(Book b)
    {
        // Pooled thumbnails from the last build are handed back before new ones are spawned.
        Clear();

        ImageBar.SetBundle(b);

        var bundle = b.GetImageBundle();

        var hasasset = (bundle != null && bundle.asset != null);

        BundleTitle.text = (hasasset) ? bundle.Title : ConfigManager.Get<string>("settings_images_missing");
        // With no loaded bundle the title falls back to the missing-images text and the routine
        // ends after the download warning.
        if (!hasasset)
        {
            Alert.SetLabelContent(ConfigManager.Get<string>("gallery_downloadwarning"));
            yield break;
        }

        Alert.SetLabelContent(ConfigManager.Get<string>("gallery_loading"));

        // The pool must finish initialising before Spawn is called below.
        yield return StartCoroutine(ImagePool.Init_Routine());

        // Landscape always gets 4 columns; otherwise width and height are divided as integers, so
        // a 1080x1920 screen gives 0, rounds to 0, and yields 2 columns.
        int columns = OrientationController.instance.isLandscape ? 4 : (2 + Mathf.RoundToInt((Screen.width / Screen.height) * 0.8f));
        ViewportParent.GetComponent<GridLayoutGroup>().constraintCount = columns;
        //i don't understand math. just kidding, i was testing what looked best for differing orientations and aspect ratios

        //scroll back to top
        GalleryParent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

        AssetBundle asset = bundle.asset;
        var imagenames = asset.GetAllAssetNames();

        ArrayList gallery_visited = null;

        // A null visited list means every image is shown locked.
        if (BBGameController.instance.Player.GetBookData(b.ID)!=null && BBGameController.instance.Player.GetBookData(b.ID).ContainsKey("gallery")) {
            gallery_visited = BBGameController.instance.Player.GetBookData(b.ID)["gallery"] as ArrayList;
        }
        
        int tick = 0;
        int tickrate = 5;

        foreach (string name in imagenames) {
            // The key is the last path segment after RemoveImageSuffixes; it is both matched
            // against the visited list and passed to LoadAsset.
            var split = name.Split('/');
            var target = (split[split.Length - 1])
                .RemoveImageSuffixes();

            var newprefab = ImagePool.Spawn();

            newprefab.transform.SetParent(ViewportParent, true);
            newprefab.transform.localScale = Vector3.one;
            newprefab.transform.localPosition = Vector3.zero;

            if (gallery_visited != null && gallery_visited.Contains(target)) {
                //we have the texture! load it in
                newprefab.GetComponent<RawImage>().texture = asset.LoadAsset<Texture>(target);
                // The image group's tint is used unless it is Color.clear, in which case the
                // texture is shown untinted.
                newprefab.GetComponent<RawImage>().color = (b.GetImageGroup() != null && b.GetImageGroup().Tint != Color.clear) ? b.GetImageGroup().Tint : Color.white;
                newprefab.GetComponentInChildren<Image>().color = Color.white;
                newprefab.GetComponentInChildren<Text>().text = string.Empty;
                AddFullScreenListener(newprefab);
            }
            else
            {
                //nope
                newprefab.GetComponent<RawImage>().texture = null;
                newprefab.GetComponent<RawImage>().color = Color.black;
                newprefab.GetComponentInChildren<Image>().color = Color.grey;
                newprefab.GetComponentInChildren<Text>().text = "?";
                // A pooled object may still carry the fullscreen listener from an earlier unlocked
                // use, so locked thumbnails drop all listeners.
                newprefab.GetComponent<Button>().onClick.RemoveAllListeners();
            }

            imageobjects.Add(newprefab);
            
            // Yields one frame every 5 thumbnails; 12 images yield after the 5th and 10th,
            // spreading the work over three frames.
            if (++tick >= tickrate)
            {
                tick = 0;
                yield return null;
            }
        }

        Alert.SetLabelContent(ConfigManager.Get<string>("gallery_appearwarning"));

        yield return null;
    }

    private void AddFullScreenListener(GameObject i) {
        // Clearing first stops a reused pooled button from stacking several fullscreen handlers.
        i.GetComponent<Button>().onClick.RemoveAllListeners();
        i.GetComponent<Button>().onClick.AddListener(()=>{
            FullscreenParent.SetActive(true);
            fullscreen.texture = i.GetComponent<RawImage>().texture;
            fullscreen.color = i.GetComponent<RawImage>().color;
            BBGameController.instance.BottomMenu.visible = false;
        });
    }

    public void HideFullScreen()
    {
        FullscreenParent.SetActive(false);
        BBGameController.instance.BottomMenu.visible = true;
    }

    public void Clear()
    {
        //Destroy image objects
        for (int i = 0; i < imageobjects.Count; i++)
        {
            // Requires Init to have created the list; each object is returned through PoolDestroy
            // rather than destroyed outright.
            imageobjects[i].PoolDestroy();
        }

        imageobjects.Clear();
    }

    public void Hide()
    {
        tweener.visible = false;
    }

    public void ShowCredits()
    {
        // Credits text comes from a TextAsset loaded from Resources at Config/credits.
        CreditsText.text = (Resources.Load("Config/credits") as TextAsset).text;

        CreditsTweener.visible = true;
    }

    public TextMeshProUGUI BundleTitle;

    public void CycleBundle(int i) {
        // Only the bundle and title change here; the thumbnail grid is rebuilt later through the
        // bundle update path.
        BBGameController.instance.book.CycleImageBundles(i);
        BundleTitle.text = BBGameController.instance.book.GetImageBundle().Title;
    }

}
