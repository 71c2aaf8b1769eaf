/*
 * Builds the library screen with one button per loaded book. The buttons are laid out either on
 * horizontal shelves in a vertical container or as one column of spines. Building a layout clears
 * the old objects, instantiates a button per book, then applies the saved sort order and size.
 * Both of those end in ReorderBooks, which redistributes the buttons. Orientation changes swap
 * backgrounds and change the per-shelf limit and scale used by that redistribution. Unlock
 * animations queued by buttons play one per frame through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Tin;
using Tin.Events;
using DG.Tweening;

public class BookButtonCreator : MonoBehaviour {
    
    public bool testCreation = false;
    /// <summary>
    /// Maps each book to its button object; rebuilt on every layout creation and read when sorting
    /// or resizing.
    /// </summary>
    public Dictionary<Book, GameObject> bookobjs = new Dictionary<Book, GameObject>();
    public BookManager bookManager;
    public GameObject buttonPrefab; //bookprefab
    public GameObject shelfPrefab;
    public GameObject spinePrefab;
    public VerticalLayoutGroup verticalContainer;
    public static BookButtonCreator instance;

    public Slider sizeSlider;
    public Text sortingText;
    
    public RectTransform BookOpenTransform;

    public GameObject PortraitBackground;
    public GameObject LandscapeBackground;
    public GameObject PortraitTiler;
    public GameObject LandscapeTiler;

    HorizontalLayoutGroup currentShelf;

    /// <summary>
    /// Last sorted order of book entries; ReorderBooks falls back to it when called without a list,
    /// as ChangeBookSize does.
    /// </summary>
    List<KeyValuePair<Book, GameObject>> sortedbookobjs;
    /// <summary>
    /// Shelf layout groups, top to bottom; the parent transform of each group is treated as the
    /// shelf object when destroying or resizing.
    /// </summary>
    List<HorizontalLayoutGroup> shelves;
    /// <summary>
    /// True in spine mode, where books sit directly in the vertical container and no shelves are
    /// filled.
    /// </summary>
    bool spines = false;
    /// <summary>
    /// Upper bound on books per shelf: 2 in portrait, 4 in landscape, as set by ChangeOrientation.
    /// </summary>
    int shelf_child_max = 2;
    int shelf_child_current = 2;

    /// <summary>
    /// Last applied sort key; SetSortOrder does nothing when the stored key equals it, and
    /// ClearObjects empties it so the next call always sorts.
    /// </summary>
    string sortorder = "";

    /// <summary>
    /// Slider values 0..1 map onto booksize between these bounds.
    /// </summary>
    float min_booksize = 0.58f;
    float max_booksize = 1;
    float scale_booksize = 1f;

    public TweeningPanel Fadeback;

    float booksize = 1f;

    /// <summary>
    /// Buttons waiting to play their unlock animation, popped last in, first out.
    /// </summary>
    Stack<OpenBookButton> unlock_stack = new Stack<OpenBookButton>();

    Coroutine unlock_routine = null;

    void Awake() {
        instance = this;
        // A global reload re-applies the sort order, which only re-sorts when the stored key has
        // changed.
        reloadEvent = Tin.Events.EventDispatcher.AddEvent(EventFlag.Global.ReloadBook, SetSortOrder);
    }

    void Start() {
    }

    bool initialised = false;
    void Init() {
        // Init subscribes first and sets initialised last, so this first ChangeOrientation call
        // swaps backgrounds without resizing books.
        OrientationController.instance.OnOrientationChange += ChangeOrientation;
        ChangeOrientation(OrientationController.instance.currentOrientation);
        initialised = true;
    }
    public void ChangeOrientation(DeviceOrientation o) {
        bool landscape = o == DeviceOrientation.LandscapeLeft || o == DeviceOrientation.LandscapeRight;
        scale_booksize = !landscape ? 1f : 0.48f;
        shelf_child_max = !landscape ? 2 : 4;
        PortraitBackground.SetActive(!landscape);
        LandscapeBackground.SetActive(landscape);
        PortraitTiler.SetActive(!landscape);
        LandscapeTiler.SetActive(landscape);

        if (initialised) {
            // Rotating resets the size to the slider maximum, recomputing scale and shelf layout
            // for the new orientation limits.
            ChangeBookSize(1);
        }
    }

    public void CreateShelvesOfBooks() {
        if (!initialised) Init();
        ClearObjects();
        currentShelf = CreateShelf();
        spines = false;
        bookobjs = new Dictionary<Book, GameObject>();
        sortedbookobjs = new List<KeyValuePair<Book, GameObject>>();
        List<Book> validbooks = new List<Book>();
        foreach(var kvp in BBGameController.LoadedBooks) {
            validbooks.Add(kvp.Value);
        }
        // With no books, only the single empty shelf remains and sorting and sizing are skipped.
        if (validbooks.Count == 0) {
            return;
        }
        for (int i = 0 ; i < validbooks.Count ; i++) {
            bookobjs[validbooks[i]] = CreateBook(validbooks[i]);
        }

        // ClearObjects emptied sortorder, so this always sorts and reorders; ChangeBookSize(1)
        // then lays out again at full size.
        SetSortOrder();
        ChangeBookSize(1);
        sizeSlider.value = Data.Get<float>("library size");
    }
    public GameObject CreateBook(Book book) {
        // Books start two to a shelf whatever the orientation; ReorderBooks redistributes them
        // afterwards.
        if (currentShelf.transform.childCount >= 2) {
            currentShelf = CreateShelf();
        }

        GameObject buttonObj = Instantiate(buttonPrefab, currentShelf.transform);
        OpenBookButton button = buttonObj.GetComponent<OpenBookButton>();
        button.SetBook(book);

        buttonObj.GetComponent<TweeningPanel>().Entry.MovementTarget = BookOpenTransform;

        return buttonObj;
    }

    HorizontalLayoutGroup CreateShelf() {
        if (shelves == null) {
            shelves = new List<HorizontalLayoutGroup>();
        }
        GameObject shelfObj = Instantiate(shelfPrefab, verticalContainer.transform);
        shelfObj.transform.SetAsLastSibling();
        shelves.Add(shelfObj.GetComponentInChildren<HorizontalLayoutGroup>());
        return shelfObj.GetComponentInChildren<HorizontalLayoutGroup>();
    }


    void ReorderBooks(List<KeyValuePair<Book, GameObject>> list = null) {
        // Converts booksize back to 0..1 and applies the orientation factor, e.g. portrait full
        // size gives 1, landscape full size gives 0.48.
        float ratio = Math.Map(min_booksize, max_booksize, 0, 1, booksize) * scale_booksize;
        // Example: ratio 1 gives 2+1 = 3, clamped to 2 in portrait; ratio 0.48 gives 2+2.08,
        // clamped to 4 and rounded to 4 in landscape; ratio 0 gives infinity, which clamps to the
        // maximum.
        shelf_child_current = Mathf.RoundToInt(Mathf.Clamp(2f + (1f / ratio), 1, shelf_child_max));
        int current_shelf_index = 0;

        Transform current_shelf = spines ? verticalContainer.transform : shelves[current_shelf_index].transform;

        // Shelf rows overlap more as books shrink, e.g. ratio 0.48 gives about -88 spacing and
        // ratio 1 gives 0.
        verticalContainer.spacing = spines ? 10f : Math.Map(0,1, -170f, 0f, ratio);
        verticalContainer.padding.top = spines ? 20 : (OrientationController.instance.isLandscape ? 80 : 300);

        if (list != null) {
            sortedbookobjs = list;
        }

        // Every button is first moved under this object so all shelves start empty; otherwise the
        // childCount checks below would count books from the previous layout.
        for (int clear = 0 ; clear < sortedbookobjs.Count ; clear++) {
            sortedbookobjs[clear].Value.transform.SetParent(transform);
        }
        
        for (int i = 0 ; i < sortedbookobjs.Count ; i++) {
            if (!spines) {

                // Horizontal spacing runs from -250 (overlapping) at ratio 0 to 20 at ratio 1.
                current_shelf.GetComponent<HorizontalLayoutGroup>().spacing = Math.Map(0, 1, -250, 20f, ratio);

                // A full shelf moves on to the next existing shelf, or creates one when all are
                // used.
                if (current_shelf.childCount >= shelf_child_current) {
                    current_shelf_index++;
                    if (shelves.Count <= current_shelf_index) {
                        current_shelf = CreateShelf().transform;
                    }else{
                        current_shelf = shelves[current_shelf_index].transform;
                    }
                }

                sortedbookobjs[i].Value.transform.SetParent(current_shelf);
            }else{
                 sortedbookobjs[i].Value.transform.SetParent(current_shelf);
                 // In spine mode the list position becomes the sibling position in the vertical
                 // container.
                 sortedbookobjs[i].Value.transform.SetSiblingIndex(i);
            }
        }

        //Destroy unused shelves
        if (shelves == null || shelves.Count == 0) return;

        // Only empty shelves after the last one used are destroyed; i-- offsets the shift caused
        // by RemoveAt.
        for (int i = current_shelf_index+1 ; i < shelves.Count ; i++) {
            if (shelves[i].transform.childCount == 0) {
                Destroy(shelves[i].transform.parent.gameObject);
                shelves.RemoveAt(i);
                i--;
            }
        }


        //resize all shelves
        foreach (var shelf in shelves) {
            (shelf.transform.parent as RectTransform).sizeDelta = new Vector2((shelf.transform.parent as RectTransform).sizeDelta.x, Math.Map(0, 1, 180, 500, ratio));
        }
    }

    /// <summary>
    /// num -1 means advance to the next style; force rebuilds even when the style is
    /// unchanged.
    /// </summary>
    public void ChangeStyle(int num = -1, bool force = false) {
        if (num == -1) {
            num = styleorder+1;
        }
        if (styleorder == num && !force) return;
        styleorder = num;

        if (styleorder > 1) {
            styleorder = 0;
        }
        styleorder = 1;

        // The chosen style is stored under "library style" before rebuilding.
        Data.Set("library style", styleorder);

        TIN.Bug("bookcreator", "Creating books  as " + styleorder);
        // Either branch clears existing objects and rebuilds the whole layout.
        switch (styleorder) {
            case 0:
                CreateSpines();
                break;
            case 1:
                CreateShelvesOfBooks();
                break;
        }
    }

    public void SetSortOrder() {

        // The order comes from saved data, defaulting to "recent"; an unrecognised key is recorded
        // but leaves the current order as it is.
        string order = Data.Get<string>("library sort order", "recent");
        if (sortorder == order) return;
        sortorder = order;
        switch (sortorder) {
            case "recent":
                SortBooksByRecent();
                break;
            case "chron":
                SortBooksByHistory();
                break;
            case "alpha":
                SortBooksByAlphabet();
                break;
        }
    }

    public void SortBooksByRecent() {
        sortingText.text = "Recent";
        List<KeyValuePair<Book, GameObject>> b = bookobjs.ToList();
        b.Sort((a,f) => {
            // Books without bookData sort after those with it, then books whose FFClassicsNumber
            // is below 1 go after the rest.
            if (a.Key == null || a.Key.bookData == null) {
                return (f.Key == null || f.Key.bookData == null) ? 0 : 1;
            }
            if (f.Key == null || f.Key.bookData == null) {
                return -1;
            }
            if (a.Key.bookData.FFClassicsNumber < 1) return f.Key.bookData.FFClassicsNumber < 1 ? 0 : 1;
            if (f.Key.bookData.FFClassicsNumber < 1) return -1;

            // Among listed books, purchased ones come first, then loaded ones.
            int existssort = BookExistsSort(a.Key,f.Key);
            if (existssort!=0) return existssort;

            // Negating the comparison puts the most recently opened book first.
            int date = -BBGameController.instance.Player.BookLastOpened(a.Key.ID).CompareTo(BBGameController.instance.Player.BookLastOpened(f.Key.ID));
            return date;
        });
        ReorderBooks(b);
    }

    public void SortBooksByHistory() {
        sortingText.text = "History";
        List<KeyValuePair<Book, GameObject>> b = bookobjs.ToList();
        b.Sort((a,f) => {
            if (a.Key == null || a.Key.bookData == null) {
                return (f.Key == null || f.Key.bookData == null) ? 0 : 1;
            }
            if (f.Key == null || f.Key.bookData == null) {
                return -1;
            }
            if (a.Key.bookData.FFClassicsNumber < 1) return f.Key.bookData.FFClassicsNumber < 1 ? 0 : 1;
            if (f.Key.bookData.FFClassicsNumber < 1) return -1;
            // Ascending classics number, e.g. 1, 2, 3.
            return a.Key.bookData.FFClassicsNumber.CompareTo(f.Key.bookData.FFClassicsNumber);
        });
        ReorderBooks(b);
    }



    public void SortBooksByAlphabet() {
        sortingText.text = "Name";
        List<KeyValuePair<Book, GameObject>> b = bookobjs.ToList();
        b.Sort((a,f) => {
            if (a.Key == null || a.Key.bookData == null) {
                return (f.Key == null || f.Key.bookData == null) ? 0 : 1;
            }
            if (f.Key == null || f.Key.bookData == null) {
                return -1;
            }
            if (a.Key.bookData.FFClassicsNumber < 1) return f.Key.bookData.FFClassicsNumber < 1 ? 0 : 1;
            if (f.Key.bookData.FFClassicsNumber < 1) return -1;
            // String.CompareTo is culture-sensitive, so title order follows the current culture.
            int alpha = a.Key.bookData.Title.CompareTo(f.Key.bookData.Title);
            return alpha;
        });
        ReorderBooks(b);
    }

    int BookExistsSort(Book a, Book b) {
        if (a.bookData == null && !a.DownloadingConfig()) {
            return 1;
        }
        if (b.bookData == null && !b.DownloadingConfig()) {
            return -1;
        }

        // Returns -1 when only a is purchased and 1 when only b is, putting purchased books first.
        int pursort = a.IsPurchased() ? b.IsPurchased() ? 0 : -1 : b.IsPurchased() ? 1 : 0;
        if (pursort != 0) {
            return pursort;
        }

        // Same pattern for loaded books: loaded before not loaded.
        int dloadsort = a.BookIsLoaded() ? b.BookIsLoaded() ? 0 : -1 : b.BookIsLoaded() ? 1 : 0;
        if (dloadsort != 0) {
            return dloadsort;
        }
        return 0;
    }
    
    public void ChangeBookSize(float val) {
        // Example: val 0.5 gives booksize 0.79, scaled to about 0.38 in landscape.
        booksize = Tin.Math.Map(0,1,min_booksize, max_booksize, val);
        
        float trueScale = booksize * scale_booksize;

        foreach (var bookobj in bookobjs.Values) {
            bookobj.transform.localScale = Vector3.one * trueScale;
        }
        ReorderBooks();
    }

    public void CreateSpines() {
        // Set before building so the ReorderBooks calls below stack books in the container instead
        // of on shelves.
        spines = true;
        if (!initialised) Init();
        ClearObjects();
        bookobjs = new Dictionary<Book, GameObject>();
        sortedbookobjs = new List<KeyValuePair<Book, GameObject>>();
        List<Book> validbooks = new List<Book>();
        verticalContainer.spacing = 20f;
        foreach(var kvp in BBGameController.LoadedBooks) {
            validbooks.Add(kvp.Value);
        }
        if (validbooks.Count == 0) {
            return;
        }
        for (int i = 0 ; i < validbooks.Count ; i++) {
            bookobjs[validbooks[i]] = AddSpine(validbooks[i]);
        }

        SetSortOrder();
        // Spines start at the smallest size, 0.58.
        ChangeBookSize(0);
        sizeSlider.value = Data.Get<float>("library size");
    }
    public GameObject AddSpine(Book book) {
        GameObject buttonObj = Instantiate(spinePrefab, verticalContainer.transform);
        OpenBookButton button = buttonObj.GetComponent<OpenBookButton>();
        button.SetBook(book);
        
        return buttonObj;
    }


    void OnDestroy() {
        // Unregisters both subscriptions made in Awake and Init.
        Tin.Events.EventDispatcher.RemoveReceiver(reloadEvent);

        OrientationController.instance.OnOrientationChange -= ChangeOrientation;
    }

    public void ClearObjects() {
        // Destroys every book button and shelf, then empties sortorder so the next SetSortOrder
        // re-sorts.
        if (bookobjs != null) {
            foreach (var book in bookobjs.Keys) {
                Destroy(bookobjs[book]);
            }
        }

        if (shelves != null) {
            for (int q = 0 ; q < shelves.Count ; q++) {
                Destroy(shelves[q].transform.parent.gameObject);
            }
            shelves.Clear();
        }

        if (currentShelf != null) {
            Destroy(currentShelf.transform.parent.gameObject);
        }
        sortorder = "";
    }

    public void QueueUnlock(OpenBookButton b) {
        unlock_stack.Push(b);
        // Only one coroutine runs at a time; buttons pushed while it runs are drained by the same
        // run.
        if (unlock_routine == null) {
            unlock_routine = StartCoroutine(QueueUnlockRoutine());
        }
    }

    IEnumerator QueueUnlockRoutine() {
        // The purchase sound plays once per run, not once per button.
        BBGameController.instance.SoundFX.Play("buybook");
        while (unlock_stack.Count>0) {
            OpenBookButton b = unlock_stack.Pop();
            b.PlayUnlock();
            yield return null;
        }
        // Clearing the handle lets the next QueueUnlock start a new run.
        unlock_routine = null;
        yield return null;
    }
    
    TinEvent reloadEvent;
    int styleorder;
}
