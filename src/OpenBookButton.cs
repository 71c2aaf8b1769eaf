/*
 * Drives one book's button: SetBook blanks the visuals, then Setup fills in the cover, text, lock
 * state and status sash from the book's config and sets the setup flag that stops Update's
 * download spinner. A first OnClick either opens a preview panel through the TweeningPanel or, for
 * books that skip the book menu, goes straight to CheckForOpen. CheckForOpen chooses between
 * download prompts, the UpdateBook coroutine and OpenBook. Purchases go through IAPManager, whose
 * OnPurchase event reaches BookPurchased and queues PlayUnlock. The book, bookData, pageside,
 * purchasable, purchased and setup fields carry state between these steps.
 */
using System;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Tin;
using Tin.Dictionaries;
using Tin.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Facebook.Unity;

public class OpenBookButton : MonoBehaviour
{
    /// <summary>
    /// Set by Setup, even when the config is null, and cleared by ClearBook, so the other methods
    /// check it for null before using it.
    /// </summary>
    public MercuryCloudBook bookData;

    public RawImage backgroundSprite;
    public RawImage lockedBackground;

    public Image titleSprite;
    public Image bookmark;
    public Image lockSprite;
    public TweenItemColor coinColorTween;
    public TweenItem coinPositionTween;

    public ParticleSystem chainParticles;
    public Image coinSprite;
    public GameObject effectsContainer;

    public Material greyScaleMaterial;

    public GameObject DownloadingIcon;

    public GameObject ButtonParent;
    public Image DownloadingProgress;
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Author;
    public TextMeshProUGUI Number;
    public TextMeshProUGUI Version;

    [UnityEngine.SerializeField]
    private TextMeshProUGUI BookStatus_Blurb;
    [UnityEngine.SerializeField]
    private Image BookStatus_Background;

    [UnityEngine.SerializeField]
    private TextMeshProUGUI BookBlurb;
    [UnityEngine.SerializeField]
    private TextMeshProUGUI CreditsBlurb;

    [UnityEngine.SerializeField] private UnityEngine.UI.Image FrontMask;
    [UnityEngine.SerializeField] private UnityEngine.UI.Image BackMask;

    [UnityEngine.SerializeField] private List<Sprite> Sashes;

    public TweeningPanel ButtonTweener;

    public UnityObjectSet Buttons;
    public UnityObjectSet Objects;

    public GameObject PriceObject;

    public GameObject SideButtonParent;

    private Image _background;
    private TweeningPanel Tweener;

    /// <summary>
    /// Assigned only in SetBook; OnClick, SetBookStatusBlurb, Update and the download methods all
    /// read it.
    /// </summary>
    private Book book;
    /// <summary>
    /// True while the front face of the preview shows. FlipPage toggles it, and SetToTweenerState
    /// resets it to true.
    /// </summary>
    private bool pageside = true;

    /// <summary>
    /// Recomputed only in SetToTweenerState, so PurchaseBook refuses to buy until the preview has
    /// been shown while online with the store product known.
    /// </summary>
    private bool purchasable = false;
    /// <summary>
    /// Snapshot of ownership taken at Setup; BookPurchased checks it so that a book already owned
    /// at Setup is not queued for an unlock animation.
    /// </summary>
    private bool purchased = false;
    /// <summary>
    /// While false, Update blacks out the cover and spins the download icon; Setup sets it and
    /// ClearBook resets it.
    /// </summary>
    private bool setup = false;

    /// <summary>
    /// Created fresh by each Setup and removed from the dispatcher by OpenBook once the book opens.
    /// </summary>
    private TinEvent hideevent;

    void Awake () {
        // Subscribes to purchase notifications here and unsubscribes in OnDestroy;
        // IAPManager.activeInstance must already exist when this runs.
        IAPManager.activeInstance.OnPurchase += BookPurchased;

        // The unlock effects stay hidden until PlayUnlock turns them on.
        effectsContainer.SetActive(false);

        _background = GetComponent<Image>();
        Tweener = GetComponent<TweeningPanel>();
    }

    /// <summary>
    /// Blacks out both cover images and empties the text fields before calling Setup, so nothing
    /// from a previously shown book lingers if Setup bails out on a null config.
    /// </summary>
    public void SetBook(Book b) {
        book = b;

        DownloadingIcon.SetActive(true);

        if (backgroundSprite != null) {
            backgroundSprite.color = Color.black;
            backgroundSprite.texture = null;
        }
        if (lockedBackground != null) {
            lockedBackground.color = Color.black;
            lockedBackground.texture = null;
        }

        if (titleSprite != null)
        {
            titleSprite.sprite = null;
            titleSprite.gameObject.SetActive(false);
        }

        lockSprite.gameObject.SetActive(false);
        if (bookmark != null)
        {
            bookmark.gameObject.SetActive(false);
        }
        if (Title != null)
        {
            Title.text = string.Empty;
        }
        if (Author != null)
        {
            Author.text = string.Empty;
        }
        if (Number != null)
        {
            Number.text = string.Empty;
        }
        // If book.bookData is null, Setup logs and returns without setting setup, so Update keeps
        // showing the spinner.
        Setup(book.bookData);

    }

    public void Setup (MercuryCloudBook config) {
        bookData = config;
        if (config == null) {
            Debug.LogError("Error Loading config!");
            return;
        }
        // Uses the preloaded "bookcoverdefault" texture when the config has no cover.
        Texture2D cover_image = config.Cover != null ? config.Cover : ResourceMaster.instance.PreLoadedResources["bookcoverdefault"] as Texture2D;
        // no_cover decides whether the Title text is shown and whether the banner is hidden.
        bool no_cover = config.Cover == null;
        if (backgroundSprite != null) {
            backgroundSprite.texture = cover_image;
            backgroundSprite.color = Color.white;
        }
        if (lockedBackground != null)
        {
            lockedBackground.texture = cover_image;
            lockedBackground.color = Color.white;
        }
        // The "shadow" entry is optional, but the "banner" entry below is looked up without a
        // ContainsKey check.
        if(Objects.ContainsKey("shadow"))
        {
            (Objects["shadow"] as GameObject).GetComponent<RawImage>().texture = cover_image;
        }

        if (titleSprite != null && config.Logo != null)
        {
            titleSprite.sprite = config.Logo;
            titleSprite.gameObject.SetActive(true);
        }
        if (Title != null) {
            // The Title text is filled only when the fallback cover is in use; with real cover art
            // it is blanked.
            if (no_cover) {
                Title.text = config.Title;
            }
            else {
                Title.text = string.Empty;
            }
        }
        // Hides the banner when there is no cover or the classics number is zero or negative.
        if (no_cover || config.FFClassicsNumber <= 0)
        {
            (Objects["banner"] as GameObject).SetActive(false);
        }
        if (Author != null) {
            // Each comma in the Author credit becomes a line break plus "AND ", then the whole
            // string is uppercased: "Smith,Jones" becomes "SMITH\nAND JONES".
            Author.text = config.Credits["Author"].ToString().Replace(",","\nAND ").ToUpper();
        }
        if (Number != null && config.FFClassicsNumber > 0) {
            Number.text = config.FFClassicsNumber.ToString();
        }
        if(BookBlurb != null) {
            BookBlurb.text = config.Blurb.ToString();

        }
        if(Version != null) {
            Version.text = "v" + config.GetBundleManifest();
        }

        if (CreditsBlurb != null)
        {
            string credit_string = string.Empty;
            // Builds one "key: value" line per credit, in the dictionary's enumeration order.
            foreach (string key in config.Credits.Keys)
            {
                credit_string += key + ": " + config.Credits[key] + "\n";
            }
            CreditsBlurb.text = credit_string;
        }

        DownloadingIcon.SetActive(false);

        if(bookmark != null) {
            BookmarkGroupData bookmarks = BBGameController.instance.Player.BookmarksFor(config.ID);
            // Shows the bookmark icon when the player has at least one named bookmark for this
            // book's ID.
            bookmark.gameObject.SetActive(bookmarks.bookmarkNames().Count > 0);
        }
        lockSprite.gameObject.SetActive(!config.IsPurchased());

        purchased = config.IsPurchased();

        // An owned book makes the locked overlay fully transparent so the cover shows; without an
        // overlay, the button's own Image is tinted instead. An unowned book's overlay is white
        // over a real cover and black otherwise.
        if (config.IsPurchased()) {
            if (lockedBackground)
            {
                lockedBackground.color = new Color(1, 1, 1, 0);
            }
            else
            {
                GetComponent<Image>().color = Color.green * Color.grey;
            }
        } else {
            if(lockedBackground)
            {
                lockedBackground.color = (config.Cover != null)? Color.white : Color.black;
            }
            else
            {
                GetComponent<Image>().color = Color.grey;
            }
        }

        SetBookStatusBlurb();

        // Registers HideTweener for the HideAll UI event. A new TinEvent is created on every
        // Setup, including the second call from UpdateBook.
        hideevent = new Tin.Events.TinEvent(Tin.Events.EventFlag.UI.HideAll, HideTweener);
        hideevent.Init();

        ButtonParent.SetActive(false);
        setup = true;
    }

    public void ClearBook() {
        bookData = null;
        if (titleSprite != null) {
            titleSprite.gameObject.SetActive(false);
        }
        backgroundSprite.texture = null;
        lockedBackground.texture = null;
        setup = false;
    }

    public void HideTweener() {
        if(Tweener.visible) {
            Tweener.Target.SetParent(transform);
            FrontMask.fillAmount = 1;
            BackMask.fillAmount = 0;
            SetToTweenerState(false);
            if(!BBGameController.instance.BookIsLoaded) {
                BBGameController.clearCache();
            }
        }
    }

    /// <summary>
    /// Sashes is indexed by position: 0 update, 1 new, 2 sale, 3 install, so it needs at least four
    /// sprites. UPDATE and INSTALL show only for owned books and SALE only for unowned ones. NONE
    /// hides the sash, and any status not listed leaves it unchanged.
    /// </summary>
    public void SetBookStatusBlurb() {
        switch (book.MarketStatus) {
            case BookMarketStatus.NEEDS_UPDATE:
                BookStatus_Background.gameObject.SetActive(bookData.IsPurchased());
                BookStatus_Background.sprite = Sashes[0];
                BookStatus_Blurb.text = "UPDATE";
                break;
            case BookMarketStatus.NEW:
                BookStatus_Background.gameObject.SetActive(true);
                BookStatus_Background.sprite = Sashes[1];
                BookStatus_Blurb.text = "NEW!";
                break;
            case BookMarketStatus.SALE:
                BookStatus_Background.gameObject.SetActive(!bookData.IsPurchased());
                BookStatus_Background.sprite = Sashes[2];
                BookStatus_Blurb.text = "SALE!";
                break;
            case BookMarketStatus.NEEDS_INSTALL:
                BookStatus_Background.gameObject.SetActive(bookData.IsPurchased());
                BookStatus_Background.sprite = Sashes[3];
                BookStatus_Blurb.text = "INSTALL";
                break;
            case BookMarketStatus.NONE:
                BookStatus_Background.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Until setup is true, spins the icon at 25 degrees per second and eases the progress fill
    /// toward the bundle's progress. A Lerp factor of deltaTime*5 at 60 fps is about 0.083,
    /// covering about 8% of the gap each frame. The book bundle's downloader takes priority over
    /// the image bundle's.
    /// </summary>
    void Update () {

        if (!setup) {
            backgroundSprite.color = Color.black;
            DownloadingIcon.gameObject.SetActive(true);
            DownloadingIcon.transform.Rotate(-Vector3.forward*25* Time.deltaTime);
            if (book != null)
            {
                
                if (book.BookBundle.Downloader != null)
                {
                    DownloadingProgress.fillAmount = Mathf.Lerp(DownloadingProgress.fillAmount, book.BookBundle.progress, Time.deltaTime * 5);
                }
                else if (book.GetImageBundle() != null && book.GetImageBundle().Downloader != null)
                {
                    DownloadingProgress.fillAmount = Mathf.Lerp(DownloadingProgress.fillAmount, book.GetImageBundle().progress, Time.deltaTime * 5);
                }
            }
            else
            {
                DownloadingProgress.fillAmount = 0;
            }
        }
        else
        {
            DownloadingProgress.fillAmount = 0;
        }
    }

    void OnDestroy () {
        if(IAPManager.activeInstance) {
            IAPManager.activeInstance.OnPurchase -= BookPurchased;
        }
    }
    
    /// <summary>
    /// v shows or hides the preview. With tweenifvisible true, visible is written only when it
    /// differs from v, so an already-open preview is not re-toggled. After that, the preview's Data
    /// flags and price text are recomputed either way.
    /// </summary>
    public void SetToTweenerState(bool v, bool tweenifvisible = false) {

        if(Tweener != null) {
            if(!tweenifvisible || Tweener.visible != v) {
                Tweener.visible = v;
            }
        }
        pageside = true;
        // quicksave needs a saved bookmark for the controller's current book plus a living
        // character that is not new; it gates Restart and the RESUME label.
        bool quicksave = BBGameController.instance.Player.LoadBookmark(BBGameController.instance.book.ID, null) != null
            && !BBGameController.instance.character.isDead()
            && !BBGameController.instance.character.isNewPlayer();
        Data.Set("menu",v ? "bookpreview" : "none");


        if (bookData != null)
        {
            Data.Set("enable_restart", bookData.IsPurchased() && book.ImagesLoaded() && quicksave);
            Data.Set("enable_gallery", bookData.IsPurchased() && book.ImagesLoaded() && book.GetBundleChoices().Length > 0);
           
            Data.Set("enable_update",false);
            // book_read_status is "none" when the book is not owned, "INSTALL" when images are not
            // loaded, "RESUME" when there is a quicksave, and "READ" otherwise.
            Data.Set("book_read_status", (!bookData.IsPurchased()) ? "none": (!book.ImagesLoaded() ) ? "INSTALL": quicksave ? "RESUME" : "READ");
            

            // Purchasable only when the network is up and the store knows this product. Otherwise
            // the price label shows the configured "purchase_locked" text.
            if (AssetBundleMain.NetStatus
                && IAPManager.activeInstance.HasProduct(bookData.GetPurchaseID())) {
                purchasable = true;
                PriceObject.GetComponentInChildren<TextMeshProUGUI>(true).text = IAPManager.activeInstance.GetFormattedPrice(bookData.GetPurchaseID());
            }
            else {
                purchasable = false;
                PriceObject.GetComponentInChildren<TextMeshProUGUI>(true).text = ConfigManager.Get<string>("purchase_locked");
            }

            // The lock appears only on the front face of an unowned book; FlipPage applies the
            // same rule.
            lockSprite.gameObject.SetActive(pageside && !bookData.IsPurchased());
        }
        (Buttons["flip"] as GameObject).SetActive(v);
        if (ButtonParent != null) {
            ButtonParent.SetActive(false);
       }
        BookButtonCreator.instance.Fadeback.visible = v;
        BBGameController.instance.SoundFX.Play(v ? "openbook" : "closebook");
        if(PriceObject != null) {
            PriceObject.SetActive(v);
        }
    }

    /// <summary>
    /// With the preview hidden, a click registers this book and button with the controller, then
    /// either skips the menu (waiting via DoWhenTrue while a DOWNLOADED image bundle becomes READY)
    /// or opens the preview. With the preview visible, a click opens an owned book or starts a
    /// purchase.
    /// </summary>
    public void OnClick() {

        if(book.bookData == null) {
            PopupPanel.PopupError(PopupPanel.Severity.Minor, "Book config file could not be found! [OpenBookButton.315]");
            return;
        }
        if (bookData != null) {
            if(!Tweener.visible) {
                BBGameController.PreEmptBook(book);
                BBGameController.SetOpenBook(this);
                if(bookData.IgnoreBookMenu) {
                    if(book.GetImageBundle() != null && book.GetImageBundle().status == AssetStatus.DOWNLOADED) {
                        this.DoWhenTrue(
                            ()=>{return book.GetImageBundle().status == AssetStatus.READY;},
                            ()=>{CheckForOpen();},
                            null);
                    }
                    else {
                        CheckForOpen();
                    }
                } else {
                    // Moves the tween target under the entry's movement-target parent before
                    // showing it; HideTweener moves it back under this button.
                    Tweener.Target.SetParent(Tweener.Entry.MovementTarget.parent);
                    SetToTweenerState(true);
                }
            } else {
                if(bookData.IsPurchased()) {
                    CheckForOpen();
                } else {
                    PurchaseBook();
                }
            }
        }
    }

    /// <summary>
    /// Missing images or NEEDS_INSTALL lead to a download prompt, or to an offline notice that
    /// closes the preview. NEEDS_UPDATE, unless ignore_update is set, leads to an update prompt.
    /// Any other case hides the popup and opens the book.
    /// </summary>
    public void CheckForOpen(bool ignore_update = false, bool ignore_images = false) {
        if(book.MarketStatus == BookMarketStatus.NEEDS_INSTALL || !book.ImagesLoaded()) {
            AssetBundleMain.UpdateNetStatus((bool status) =>
            {
                Dictionary<string, System.Action> updatedialogopt = new Dictionary<string, System.Action>();
                if(status)
                {
                    updatedialogopt[ConfigManager.Get<string>("popup_ok")] = () => {
                        StartCoroutine(UpdateBook());
                    };
                    updatedialogopt[ConfigManager.Get<string>("popup_downloadimages_later")] = () => {
                        PopupPanel.instance.Hide();
                        HideTweener();
                    };
                    PopupPanel.PopupButtons(ConfigManager.Get<string>("popup_downloadimages"), updatedialogopt);
                }
                else
                {
                     updatedialogopt[ConfigManager.Get<string>("popup_ok")] = () => {
                       PopupPanel.instance.Hide();
                       HideTweener();
                    };
                    PopupPanel.PopupButtons(ConfigManager.Get<string>("popup_downloadimages_notonline"), updatedialogopt);
                }
            });
        } else if (book.MarketStatus == BookMarketStatus.NEEDS_UPDATE && !ignore_update) {
            AssetBundleMain.UpdateNetStatus((bool status) =>
            {
                Dictionary<string, System.Action> updatedialogopt = new Dictionary<string, System.Action>();
                if(status)
                {
                    updatedialogopt[ConfigManager.Get<string>("popup_ok")] = () => {
                        StartCoroutine(UpdateBook());
                    };
                    updatedialogopt[ConfigManager.Get<string>("popup_downloadbook_later")] = () => {
                        // Re-enters with ignore_update true so the update branch is skipped; the
                        // book then opens if its images are loaded.
                        CheckForOpen(true,false);
                        PopupPanel.IgnoreHide = true;
                    };
                    PopupPanel.PopupButtons(ConfigManager.Get<string>("popup_downloadbook"), updatedialogopt);
                    PopupPanel.IgnoreHide = true;
                }
                else
                {
                    updatedialogopt[ConfigManager.Get<string>("popup_downloadbook_later")] = () => {
                        PopupPanel.instance.Hide();
                        HideTweener();
                    };
                    PopupPanel.PopupButtons(ConfigManager.Get<string>("popup_downloadbook_notonline"), updatedialogopt);
                }
            });
        } else {
            PopupPanel.instance.Hide();
            OpenBook();
        }
    }

    /// <summary>
    /// Hides the popup and preview, starts the bundle update, then calls ClearBook so Update shows
    /// the spinner, and waits while the config downloads. If no image bundle exists yet, it selects
    /// the first bundle choice and waits for READY before rechecking market status. Setup then
    /// rebuilds the button.
    /// </summary>
    IEnumerator UpdateBook() {
        PopupPanel.instance.Hide();
        HideTweener();
        book.UpdateBookBundle();
        ClearBook();
        while (book.DownloadingConfig()) {
            yield return null;
        }

        if(book.GetImageBundle() == null && book.GetBundleChoices().Length > 0) {
            BBGameController.instance.SetImages(book, book.GetBundleChoices()[0]);
            while(book.GetImageBundle() == null || book.GetImageBundle().status != AssetStatus.READY) {
                yield return null;
            }
            book.CheckMarketStatus();
        }

        Setup(book.bookData);

        yield return null;
    }
    
    
    /// <summary>
    /// On success, removes the HideAll receiver so later hide events no longer reach this button;
    /// on failure, shows a fatal error popup.
    /// </summary>
    public void OpenBook() {
        TIN.Log("Opening book: " + book.ID + " - " + book.bookVersion);
        if (BBGameController.SetBookAndRun(book, true)) {
            EventDispatcher.RemoveReceiver(hideevent);
        }
        else
        {
            PopupPanel.PopupError(PopupPanel.Severity.Fatal, "Could not load book! [OpenBookButton.467]");
        }
    }

    /// <summary>
    /// Checks the network first, then purchasable, then asks for confirmation. Confirming shows a
    /// loading popup with a cancel button. Debug mode completes the purchase directly; otherwise
    /// the store is asked only when initialized. The "no" choice does nothing.
    /// </summary>
    public void PurchaseBook() {
        if(!AssetBundleMain.NetStatus) {
            PopupPanel.PopupSingleButton(ConfigManager.Get<string>("purchase_notonline"), ConfigManager.Get<string>("popup_ok"),null);
            return;
        }
        if(!purchasable) {
            PopupPanel.PopupSingleButton(ConfigManager.Get<string>("purchase_unavailable"), ConfigManager.Get<string>("popup_ok"),null);
            return;
        }
        Dictionary<string, System.Action> purchasedialogopt = new Dictionary<string, System.Action>();
        purchasedialogopt[ConfigManager.Get<string>("purchase_warning_ok")] = () => {
            PopupPanel.PopupSingleButton(ConfigManager.Get<string>("purchase_loading"), ConfigManager.Get<string>("popup_cancel"), PopupPanel.instance.Hide);
            PopupPanel.IgnoreHide = true;
            if(IAPManager.activeInstance.DebugMode) {
                IAPManager.activeInstance.CompletePurchase(bookData);
            } else if (IAPManager.activeInstance.IsInitialized()) {
                IAPManager.activeInstance.BuyProductID(bookData.GetPurchaseID());
            }
        };
        purchasedialogopt[ConfigManager.Get<string>("purchase_warning_no")] = () => {
        };
        PopupPanel.PopupButtons(ConfigManager.Get<string>("purchase_warning"), purchasedialogopt);
        PopupPanel.instance.SetPopupTitle(book.bookData.Title);
    }
    
    public void BookPurchased(string config) {
        // Reacts only to the ID of this button's config, and only when the book was unowned at its
        // last Setup; the unlock itself is queued through BookButtonCreator.
        if(bookData!=null && config == bookData.ID && !purchased) {
            BookButtonCreator.instance.QueueUnlock(this);
        }
    }

    /// <summary>
    /// Fades the locked overlay's alpha to 0 over 0.5 seconds and plays the chain particles. If the
    /// preview is open, it refreshes with tweenifvisible true so visibility is not reassigned but
    /// the flags and price are recomputed.
    /// </summary>
    public void PlayUnlock() {
        PopupPanel.instance.Hide();
        lockSprite.gameObject.SetActive(false);
        effectsContainer.SetActive(true);
        coinColorTween.Hide();
        coinPositionTween.Hide();

        chainParticles.Play();

        DOTween.To(
            ()=>{return lockedBackground.color.a;},
            x => lockedBackground.color = new Color(1, 1, 1, x),
            0,
            0.5f);

        if(Tweener.visible) {
            SetToTweenerState(true,true);
        }
        SetBookStatusBlurb();
    }

    public void PlayDownload() {

    }

    /// <summary>
    /// Builds a two-button popup: button 0 continues from the last bookmark and button 1 restarts
    /// the book.
    /// </summary>
    public void ShowBookmarkPopup() {
        PopupPanel.instance.SetPopupContents(ConfigManager.instance.stringForKey("bookmark endgame"));
        PopupPanel.instance.buttonCount = 2;
        PopupPanel.instance.SetButtonLabel(0,ConfigManager.instance.stringForKey("bookmark endgame goto last"));
        PopupPanel.instance.SetButtonAction(0, GotoLastBookmark);
        PopupPanel.instance.SetButtonLabel(1,ConfigManager.instance.stringForKey("bookmark endgame restart"));
        PopupPanel.instance.SetButtonAction(1, RestartBook);
        PopupPanel.instance.ShowPopup();
    }

    /// <summary>
    /// The bookmark and character section must load before the game page scene loads, since the
    /// scene starts from that state.
    /// </summary>
    public void GotoLastBookmark() {
        BBGameController.instance.loadLastBookmark();
        BBGameController.instance.loadCurrentCharacterSection();

        BBGameController.instance._SceneLoader.StartAsyncLoad("New_GamePage");
    }

    /// <summary>
    /// Resets the controller's current book, restarts it, then loads the game page.
    /// </summary>
    public void RestartBook() {
        BBGameController.SetBook(BBGameController.instance.book, true);
        BBGameController.instance.RestartBook();
        BBGameController.instance._SceneLoader.StartAsyncLoad("New_GamePage");
    }

    public void GoToRules() {
    }

    public void GoToAdventureSheet () {
        OptionsMenu.instance.ShowWindow("player");
    }

    /// <summary>
    /// Swaps the front and back masks between fill 1 and 0, and shows the lock and bookmark only on
    /// the front face.
    /// </summary>
    public void FlipPage () {
        pageside = !pageside;
        FrontMask.fillAmount = pageside ? 1 : 0;
        BackMask.fillAmount = pageside ? 0 : 1;
        lockSprite.gameObject.SetActive(pageside && !bookData.IsPurchased());
        bookmark.enabled = pageside;
        BBGameController.instance.SoundFX.Play("openbook");
    }

}
