using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;


using LitJson;
using Tin;
using UnityEngine.UI;
using UnityEngine.Events;
using Mercury.Book;
using Tin.Events;

using Facebook.Unity;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class BBGameController : MonoBehaviour
{
    //musings: we need one place to save static settings that deal with multiple books (items, character etc).
    public static string CurrentScenario;
    public static bool initialised = false;
    public bool CheckForBookBundles = false;
    public bool DoInitialise = true;
    static BBGameController sharedInstance = null;
    public PopupPanel PanelInstance;
    public BookmarkListDisplay BookmarkList;
    public BookmarkSaveData ResumeGameBookmark;

    private static string _bookPrefix = "wofmBook";
    private static string target_splash = "champions";

    public static GalleryMenu Gallery;

    public ResourceMaster _ResourceMaster;
    public PlayerData Player;
    public BBSoundFX SoundFX;

    public Book book; // we only ever have one book at a time.
    public bool BookIsLoaded;
    public Character character;
    public BBSection section;

    public BBSaveGamesController saveGameController;


    public List<MercuryCloudBook> OfflineBooks = new List<MercuryCloudBook>();

    public float lastMarkerTime;

    public bool launchedFromMain;


    public SceneLoader _SceneLoader;

    //Popups/Menus
    public TweeningPanel FadebackPanel;
    public TweeningPanel BottomMenu;

    public GameObject StoreSubmenu;
    public GameObject BookSubmenu;

    public Mercury.Book.InventoryLayout InvLayout;

    public string bookName { get { return GetBook().bookName; } }
    public static Coroutine BookLoadingRoutine; public bool IsNonGameBook => false;

    public static BookmarkGroupData CurrentBookmarkData => instance.Player.BookmarksFor(instance.book.ID);

    public static string GetBookPrefix() { return _bookPrefix; }

    public static Book GetBook() { return instance.book; }
    public static MercuryCloudBook GetBookData() { return instance.book.bookData; }

    public static BBGameController instance { get {
            if (sharedInstance == null)
            {
                sharedInstance = FindObjectOfType(typeof(BBGameController)) as BBGameController;
                if (sharedInstance == null) Debug.Log("Could not locate a BBGameController object. You have to have exactly one BBGameController in the scene.");
            }
            return sharedInstance;
        }
    }

    public static Dictionary<string, Book> LoadedBooks = new Dictionary<string, Book>();
    public static Book GetLoadedBook(string id) {
        return LoadedBooks.ContainsKey(id) ? LoadedBooks[id] : null;
    }

    private static string LoadingStatus = string.Empty;
    // Use this for initialization
    void Awake()
    {

        if (instance != null && instance != this)   {        
            Destroy(gameObject);
            return;
        }
        else   {   // This is the first instance - make it persist               
            DontDestroyOnLoad(this.gameObject);
        }
        
        BBNotificationServer.instance.addObserver(gameObject, "BBGameSaveNotification");
        Data.LoadDataBlocks();
    }

    IEnumerator Start()
    {

        Application.targetFrameRate = 60;

        var init_datetime = System.DateTime.Now;

        instance.Player.LoadData();

        ConfigManager.instance.InitConfigs();

        ActionControl.Init();
        SoundFX.Init();

        if (DoInitialise)
        {

            EventDispatcher.AddEvent(EventFlag.Global.SceneChange, () =>
            {
                BookSubmenu.SetActive(SceneLoader.CurrentScene == 2);
            });
            EventDispatcher.AddEvent(EventFlag.UI.OnRelease, () =>
            {
                ActionControl.CheckFadeback();
            });
            ResetButtons();
            yield return StartCoroutine(Initialize());
        }

        var init_time = (System.DateTime.Now - init_datetime).Seconds;
        $"Total initialisation took {init_time} secs".Log();

    }
    
    IEnumerator Initialize()
    {
        LoadingStatus = "Loading Resources";

        StartCoroutine(_ResourceMaster.Init());
        _SceneLoader.LoadingPanel.visible = true;

        OrientationController.instance.OnOrientationChange += OnOrientationChange;

        yield return new WaitWhile(() => _SceneLoader.LoadingPanel._animating);

        LoadingStatus = "Loading Books";

        yield return StartCoroutine(AssetBundleMain.instance.Initialize());

        //Setup the Menu, preparing to go there
        LoadingStatus = "Loading Menu";
        yield return null;

        FadebackPanel.visible = false;

        if(_SceneLoader.StartAsyncLoad(1, WaitForBookCreation(), false))
        {
            while (SceneLoader.IsRunning())
                yield return null;
            yield return null;
        }

        IAPManager.activeInstance.InitializePurchasing();

        BottomMenu.visible = true;

        yield return null;

        initialised = true;
        EventDispatcher.Post(EventFlag.Global.GameLoaded);

        LoadingStatus = "Ready";
    }

    void OnOrientationChange(DeviceOrientation newOrientation)
    {
    }

    public void StartWaitForBookCreation()
    {
        StartCoroutine(WaitForBookCreation());
    }

    public IEnumerator WaitForBookCreation()
    {
        FadebackPanel.visible = false;
        if (instance.CheckForBookBundles)
        {
            yield return StartCoroutine( AssetBundleMain.instance.LoadAllBooks());
            LoadingStatus = "Creating Books";
        }
        else yield return StartCoroutine(AssetBundleMain.instance.CheckInstalledBooks());

        LoadingStatus = "Creating Shelves";

        //load the frame on parent loaded
        while (BookButtonCreator.instance == null) yield return null;
        BookButtonCreator.instance.ChangeStyle(Data.Get<int>("library style"), true);


        //Splash screen.
        if (Data.Get<string>("splashscreen") != target_splash)
        {
            Data.Set("splashscreen", target_splash);
            PopupPanel.instance.SplashTweener.visible = true;
            FadebackPanel.visible = true;
            this.DoAfterSeconds(20f, () => {
                if (PopupPanel.instance.SplashTweener.visible) { PopupPanel.instance.SplashTweener.visible = false; FadebackPanel.visible = false; }
            });
        }

    }

    public void Update()
    {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if(SceneLoader.CurrentScene == 2)
            {
                MainMenu();
            }
            else if (SceneLoader.CurrentScene == 1)
            {
                if (ActionControl.CheckFadeback())
                    EventDispatcher.Post(EventFlag.UI.HideAll);
                else
                    OptionsMenu.instance.QuitGame(true);
            }
        }
    }

    public static void MainMenu()
    {
        clearCache();
        BBNotificationServer.instance.postNotification("BBCrossfadeToBackground");

        if (instance._SceneLoader.StartAsyncLoad(1, instance.WaitForBookCreation(), false))
        {
            instance.BottomMenu.visible = true;
            LoadingStatus = "Ready";
        }
        instance.ResetButtons();
    }

    void ResetButtons()//Call after library
    {
        Data.Set("menu", "none");
        Data.Set("enable_resumegame", false);
        Data.Set("page_left", false);
        Data.Set("page_right", false);
        
    }

    public void GoToLastBookmark()
    {
        loadLastBookmark();

        loadCurrentCharacterSection();

        _SceneLoader.StartAsyncLoad("New_GamePage");
    }

    public void AskForRestart()
    {
        PopupPanel.instance.SetPopupContents(ConfigManager.instance.stringForKey("restart popup"));
        PopupPanel.instance.buttonCount = 2;
        PopupPanel.instance.SetButtonLabel(0, ConfigManager.instance.stringForKey("restart yes"));
        PopupPanel.instance.SetButtonAction(0, RestartBook);
        PopupPanel.instance.SetButtonLabel(1, ConfigManager.instance.stringForKey("restart no"));
        PopupPanel.instance.SetButtonAction(1, null);
        PopupPanel.instance.ShowPopup();        
    }

    public void RestartBook()
    {
        SetBook(instance.book, true);
        resetCharacter();
        Data.Set("enable_adventuresheet", true);
        character.pickupItemWithID("CharacterFullyCreated", 1);
        changeSection(book.bookData.StartingSection);

        _SceneLoader.StartAsyncLoad("New_GamePage");        
    }

    public void OpenNonGameBook(Book nonGameBook, bool launchedFromMain = false)
    {
        this.launchedFromMain = launchedFromMain;
        book = nonGameBook;
        loadCharacter(null);
        changeSection(book.bookData.StartingSection);

        var sceneLoader = (BBSceneLoadController)FindObjectOfType(typeof(BBSceneLoadController));
        if (sceneLoader == null)
        {
            print ("CANNOT FIND SCENE LOADER!!");
            return;
        }

        sceneLoader.loadLevelInBackground("New_GamePage");
    }
   
    public void profileMark(string name)
    {
        float elapsed = Time.realtimeSinceStartup - lastMarkerTime;
        if (elapsed < 0.0001) elapsed = 0.0f;
        Debug.Log("mark:" + lastMarkerTime + "==>" + elapsed + " -> " + name);
        lastMarkerTime = Time.realtimeSinceStartup;
    }


    void OnApplicationQuit()
    {
        if (!initialised) return;

        BBNotificationServer.instance.postNotification("BBGameSaveNotification");
        Data.SaveDataBlocks();
    }

    void OnApplicationPause(bool paused)
    {
        if (!initialised) return;

        if (paused == false)
        {
            if (FB.IsInitialized)
                FB.ActivateApp();
            else
                FB.Init(FB.ActivateApp);
        }

        //Go ahead and perform a save notification
        BBNotificationServer.instance.postNotification("BBGameSaveNotification");
        Data.SaveDataBlocks();
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)// resumed after pause
        {
            if (OptionsMenu.bugalert)
            {
                OptionsMenu.bugalert = false;
                PopupPanel.PopupSingleButton("Thanks for the feedback!", "OK");
            }        
        }
        else
        {
            Data.SaveDataBlocks();
        }
    }

    public static void clearCache()
    {
        if (instance.book == null || instance.book.ID.IsNullOrEmpty()) return;

        LoadingStatus = "Clearing Cache";

        instance.BookIsLoaded = false;
        if (BookLoadingRoutine != null) instance.StopCoroutine(BookLoadingRoutine);

        for (int i=0;i<instance.book.bookData.Bundles.Count;i++)
        {
            instance.book.bookData.Bundles[i].Unload();
        }

        instance.book = null;
        OptionsMenu.instance.SetBook(null);
        Data.Set("enable_adventuresheet", true);
    }

    public static void UnloadOtherAssets(Book b = null) {
        Debug.Log("Unloading all books except " + b?.ID);
        foreach(Book book in LoadedBooks.Values) {
            if (b != null && book == b) continue;
            if(book.bookData != null) {
                foreach(var info in book.bookData.Bundles) {
                    if(info.asset != null) info.asset.Unload(true);
                }
            }

            if(book.BookBundle != null && book.BookBundle.asset != null) book.BookBundle.asset.Unload(true);
        }
    }

    public static Book readCustomBook(string prefix, BookSetup bookSetup)
    {
        //load the book object
        return bookWithName(_bookPrefix);
    }

    public static Book GenerateBook(string s)
    {
        Book generatedBook = bookWithName(s);
        generatedBook.ID = s;
        LoadedBooks[s] = generatedBook;
        return generatedBook;
    }

	public static Book GenerateBook(MercuryCloudBook c, Book targbook = null)
	{
		LoadCustomBook(c, targbook);
		return LoadedBooks[c.ID];
	}

    public static OpenBookButton openbook;

    public static void SetOpenBook(OpenBookButton b)
    {
        openbook = b;
    }

    public static void PreEmptBook(Book b) {

        _bookPrefix = b.bookName;
        if(!LoadedBooks.ContainsKey(b.ID) || LoadedBooks[b.ID] != b)
        {
            LoadedBooks[b.ID] = b;
        }
        instance.book = b;
        instance.BookIsLoaded = false;

        instance.loadCharacter(b.bookData.ID);

        instance.LoadLocalImages(b, true);

        instance.launchedFromMain = true;
        $"Pre-Empted book: {b.ID} - {b.bookVersion}".Log();

    }

    public static void SetBook(Book b, bool launchfrommain = true)   {

        if (instance.book != b) PreEmptBook(b);

        var cloud = b.bookData;

        instance.Player.OpenBook(cloud.ID);

        instance.launchedFromMain = launchfrommain;
        instance.loadCharacter(cloud.ID);

        OptionsMenu.instance.SetBook(instance.book);

        b.Open();
        UnloadOtherAssets(b);

        Data.Set("enable_map", false);
        Data.Set("enable_adventuresheet", true);
        Data.Set("freeread_choice", true);
        Data.Set("freeread_back", true);


        Data.Set("lastbookplayed", b.ID);
        Data.Set("menu", "none");

        instance.BookIsLoaded = true;
        $"Loading book: {b.ID + " - " + b.bookVersion}".Log();
    }

    public static bool SetBookAndRun(Book b, bool launchfrommain = true)
    {
        SetBook(b, launchfrommain);

        if (instance.book == null)
        {
            PopupPanel.PopupError(1, "Could not load book! [GameControl.473]");
            return false;
        }

        if (ConfigManager.instance.boolForKey("backgroundMusicOnlyInMenu")) BBNotificationServer.instance.postNotification("BBCrossfadeToNothing");

        if (instance.character.isNewPlayer() || b.bookData.AlwaysRestart)
        {
            instance.RestartBook();
            return true;
        }

        if (instance.character.isDead())
        {
            if (instance.hasPlacedBookmarks())//character has died and has placed bookmarks
            {
                PopupPanel.instance.SetPopupContents(ConfigManager.instance.stringForKey("bookmark endgame"));
                PopupPanel.instance.buttonCount = 2;
                PopupPanel.instance.SetButtonLabel(0, ConfigManager.instance.stringForKey("bookmark endgame goto last"));
                PopupPanel.instance.SetButtonAction(0, instance.GoToLastBookmark);
                PopupPanel.instance.SetButtonLabel(1, ConfigManager.instance.stringForKey("bookmark endgame restart"));
                PopupPanel.instance.SetButtonAction(1, instance.RestartBook);
                PopupPanel.instance.ShowPopup();
                return true;
            }
            else//character dead but no bookmarks
            {
                instance.RestartBook();
                return true;
            }
        }
        if (instance.IsNonGameBook)
            loadMainBook();

        if (instance._SceneLoader.StartAsyncLoad("New_GamePage", null))
        {
            instance.loadCurrentCharacterSection();
            return true;
        }

        return false;
    }


    public static void SetBookAndRun(string s)
    {
        if(!LoadedBooks.ContainsKey(s)) {
            PopupPanel.PopupError(1, "Could not load book " + s + "! You may have to download it.");
            return;
        }

        SetBookAndRun(LoadedBooks[s]);
    }

    public static void OverloadBook(string s, bool reset_character = false) {
        if(!LoadedBooks.ContainsKey(s)) {
            PopupPanel.PopupError(1, "Could not load book " + s + "! You may have to download it.");
            return;
        }

        Book b = LoadedBooks[s];

        instance.StartCoroutine(instance.OverloadBook_Routine(b, reset_character));
    }

    IEnumerator OverloadBook_Routine(Book b, bool reset_character = false) {
        if(_SceneLoader.StartAsyncLoad("New_GamePage", null, true))  {
            yield return StartCoroutine(AssetBundleMain.instance.LoadBook(b));
            SetBook(b);

            if(reset_character) {
                resetCharacter();
                character.pickupItemWithID("CharacterFullyCreated", 1);
            }

            changeSection(character.isNewPlayer() ? book.bookData.StartingSection : character.currentSectionID);
        }

        yield return null;
    }

    public static void SetBookFromCloud(MercuryCloudBook cloudBook, bool launchfrommain = false)
    {
        _bookPrefix = cloudBook.Title;

        if (LoadedBooks.ContainsKey(cloudBook.ID))
        {
            instance.book = LoadedBooks[cloudBook.ID];
        }
        else
        {
            instance.book = CreateBookFromCloud(cloudBook);
        }

        OptionsMenu.instance.SetBook(instance.book);

        instance.Player.OpenBook(cloudBook.ID);

        instance.BookIsLoaded = true;
        instance.launchedFromMain = launchfrommain;

        $"Loading book from cloud: {cloudBook.Title + " - " + instance.book.bookVersion}".Log();
    }

    public static void LoadCustomBook(MercuryCloudBook cloud, Book targbook = null)
    {
		if (targbook == null)
		{
			if (LoadedBooks.ContainsKey(cloud.ID))
			{
				targbook = LoadedBooks[cloud.ID];
			}
			else
			{
				targbook = CreateBookFromCloud(cloud);
			}
		}

        targbook.bookData = cloud;

        LoadedBooks[cloud.ID] = targbook;
        if (targbook != null && instance != null)
            instance.Player.SetupBookmarkData(cloud.saveID, string.Empty);
    }

    public static Book CreateBookFromCloud(MercuryCloudBook cloud)
    {
        string lang = PlayerPrefs.GetString("au.com.privivel.language", "en");
        string newBookName = cloud.ID;

        if (lang != "en")
            newBookName = $"{lang}_{cloud.ID}";

        Book tempBook = new Book(newBookName, cloud);

        if (instance)
        {
            TIN.Bug("gamecontroller", "CANNOT FIND BOOK IN CACHE. LOADING NEW ONE. " + newBookName);
        }
        
        LoadedBooks[tempBook.ID] = tempBook;
        return tempBook;
    }

    public static Book GetBook(string title)
    {
        if (title.IsNullOrEmpty()) return null;
        return LoadedBooks.ContainsKey(title) ? LoadedBooks [title] : null;
    }

    public static Book CreateBookFromJSON(string title, string raw)
    {
        Book tempBook = new Book(title, raw);
        LoadedBooks[tempBook.ID] = tempBook;
        return tempBook;
    }

	public static void loadCustomBook(string prefix, BookSetup bookSetup)
   {
        TIN.Bug("gamecontroller", "LOAD CUSTOM BOOK -----> " + prefix);
        _bookPrefix = prefix;
        loadMainBook(bookSetup);
    }

   public static Book loadMainBook(BookSetup bookSetup = null)
   {
        TIN.Bug("gamecontroller", "LOAD MAIN BOOK -----> " + _bookPrefix);
        Book returnBook = bookWithName(_bookPrefix);
        instance.book = returnBook;
        if(returnBook != null)
            instance.Player.SetupBookmarkData(returnBook.ID, string.Empty);


        return returnBook;
    }

    public static void AddBookPurchase(string id)
    {
        instance.Player.AddBookPurchase(id);
    }


    public static void reloadMainBook()
    {
        TIN.Bug("gamecontroller", "RELOAD MAIN BOOK -------------------------------------------->");
        string lang = PlayerPrefs.GetString("au.com.privivel.language", "en");
        foreach (Book loaded in new List<Book>(LoadedBooks.Values))
        {
            if (loaded.bookData != null) CreateBookFromCloud(loaded.bookData);
            else loaded.bookName = (lang != "en") ? $"{lang}_{loaded.ID}" : loaded.ID;
        }
        TIN.Bug("gamecontroller", "cacheing book as " + instance.bookName);
    }

    public static Book bookWithName(string bookName)
    {
        string lang = PlayerPrefs.GetString("au.com.privivel.language", "en");
        string newBookName = bookName;
        if (lang != "en")
        {
            newBookName = $"{lang}_{bookName}";
        }
        else 
        {
            newBookName = bookName;
        }
        TIN.Bug("gamecontroller", "CANNOT FIND BOOK IN CACHE. LOADING NEW ONE. " + newBookName);
        return new Book(newBookName, false);
    }

    public void BBGameSaveNotification()
    {
        Player.SaveData();
        if (IsNonGameBook) return;
        autoSave();
    }

    public void createNewCharacterSaveFromRaw(string raw)
    {
        PlayerPrefs.SetString("BBHasRescuedCharacters", "YES");
        if (raw == null || raw.Length == 0) return;

        Book bookToUse = bookWithName(_bookPrefix);

        var values = (Hashtable)BBJSONParser.JsonDecode(raw);
        foreach (string key in values.Keys)
        {
            Hashtable item = values[key] as Hashtable;
            Character character = new Character();
            character.book = bookToUse;
            character.loadFromOldEngineFile(item);
            
            if (key == "BBAutosaveBookmarkNameKey")
            {
                Player.Autosave(bookToUse.ID, character);                
            }
            else
            {
                Player.BookmarksFor(bookToUse.ID).SetBookmark(key, new BookmarkSaveData(character, bookToUse.ID));
            }
        }
    }

    public void LoadLocalImages(Book b, bool loadAll = false)
    {
        Debug.Log("Loading local images");
        var targBundle = instance.Player.GetImageBundle(b.ID);
        if (targBundle == "ignore") return;
        
        var info = b.bookData.GetBundleByID(targBundle);

        if (info != null && info.asset == null)
        {
            SetImages(b, info, loadAll);
        }
        
    }

    //Force sets an image atlas even if it simply replaces the atlas
    public void SetImages(Book b, AssetBundleInfo a, bool loadAll = false, bool update_cloud = true)
    {
        if (b == null) b = instance.book;

        if (b.GetImageBundle() != a && !loadAll) b.UnloadAssets(null, false); //unload anything other than the target image.
        
        if (LoadedBooks.ContainsKey(b.ID) && LoadedBooks[b.ID] != null && LoadedBooks[b.ID] != b)
        {
            LoadedBooks[b.ID].SetImageBundle(a);
        }
        else
        {
            b.SetImageBundle(a);
        }

        Debug.Log("setting images");
        if (update_cloud) instance.Player.SetImageBundle(b.ID, a.BundleID);

            AssetBundleMain.CheckTargetBundle(b, loadAll);

        this.DoWhenTrue(() => {
            return a.status == AssetStatus.READY; //check the status as we skip over many when switching.
        }, ()=> {
                BBNotificationServer.instance.postNotification("ImageBundleUpdated"); //Propogate a message across the app that we've changed image, this is usually handled within UI_Sprite_Sheet.cs
        });

    }

    //Check that we don't lose our images.
    public void CheckLocalImages(Book b)
    {
        var targBundle = instance.Player.GetImageBundle(b.ID);
        if (targBundle == "ignore") return;
        
        var info = b.bookData.GetBundleByID(targBundle);

        if (info != null)
        {

            if (LoadedBooks.ContainsKey(b.ID) && LoadedBooks[b.ID] != null && LoadedBooks[b.ID] != b)
            {
                LoadedBooks[b.ID].SetImageBundle(info);
            }
            else
            {
                b.SetImageBundle(info);
            }
        }

        AssetBundleMain.CheckBundleDirectories(new string[] {
            Data.StreamingDirectory(),
            Data.DataDirectory(b.ID)

        }, b.bookData.Bundles.ToArray());
    }

    public void loadCharacter(string id = null)
    {
        if (id == null) id = instance.book.ID;
        TIN.Bug("gamecontroller", "save game controller: " + saveGameController);
       
        BookmarkSaveData bm = instance.Player.LoadBookmark(id, null);
        if (bm != null)
            character = new Character(bm.character);
        else
            character = new Character();

    }

    public bool hasPlacedBookmarks()
    {
        if (Player.BookmarksFor(book.ID).bookmarkNames().Count > 0)
        {
            return true;
        }
        return false;

    }

    public void loadLastBookmark()
    {
        ArrayList gameNamesArray = CurrentBookmarkData.bookmarkNames();
        //gets the *actual* most recent savegame, not just the alphabetically last one!
        this.loadSavedGame(gameNamesArray[gameNamesArray.Count - 1] as string);
    }
    ////the player picks a saved game and it gets loaded
    public void loadSavedGame(string theName)
    {
        character = new Character(CurrentBookmarkData.LoadBookmark(theName).character);
        loadCurrentCharacterSection();
        Player.Autosave(book.ID, character);
        CurrentBookmarkData.DeleteBookmark(DataConstants.BOOKMARK_BACKSTEP);
    }

    ////loads the current section as specified by the character
    public void loadCurrentCharacterSection()
    {
        if (character == null) loadCharacter();

        if (IsNonGameBook == true) //nongame book, always reload from beginning.
        {
            changeSection(book.bookData.StartingSection);
        }
        else
        {
            changeSection(character.currentSectionID);
        }
    }

    public bool goBackOneStep()
    {
        if (CurrentBookmarkData.LoadBookmark(DataConstants.BOOKMARK_BACKSTEP) != null)
        {
            loadSavedGame(DataConstants.BOOKMARK_BACKSTEP);
            return true;
        }
        PopupPanel.PopupSingleButton("Could not step back!", "OK", PopupPanel.instance.Hide);
        PopupPanel.IgnoreHide = true;
        return false;
    }
    
    public void ResumeBook()
    {
        if(LoadBookFromBookmark(ResumeGameBookmark))
        {
            Data.Set("enable_resumegame", false);
        }
    }


    public static bool Conjure(string id, int qty)
    {
        if (ObjectMaster.Contains(id)) {
			BBDiceThrower.instance._ConjureObject(id, qty);
            return true;
        }
        return false;
    }

    public BookmarkSaveData autoSave(bool saveStep)
    {
        if (IsNonGameBook || !instance.BookIsLoaded) return null;

        return instance.Player.Autosave(instance.book.ID, character);
    }

    public BookmarkSaveData autoSave()
    {
        return autoSave(true);
    }
    ////resets a character
    public void resetCharacter()
    {
        character = new Character();
        if (saveGameController != null)
        {
            saveGameController.clearSaves();
        }
        CurrentBookmarkData.ClearBookmarks();
        loadCurrentCharacterSection();
    }

    public bool deadPlayer()
    {
        return character.isDead();
    }

    ////when a character changes sections
    public void changeSection(int newSectionNumber)
    {
        changeSection(newSectionNumber, true);
    }

    public void changeSection(int newSectionNumber, bool doModifyCharacter)
    {
        character.book = book;
        if (book == null)
            return;

        if (newSectionNumber == -1)
        {
            if (doModifyCharacter && !IsNonGameBook)
            {
                character.die();
                this.autoSave();
            }
            return;
        }
        //find the section and set the segue state
        section = book.sectionWithID(newSectionNumber);
        if (doModifyCharacter && !IsNonGameBook)
        {
            character.modifyWithSection(section);
        }
        CurrentScenario = "reading";
    }

    public bool LoadBookFromBookmark(BookmarkSaveData save)
    {
        if (save == null)
        {
            return false;
        }

        string saveID = !save.book.IsNullOrEmpty() ? save.book : instance.book.ID;
        //A few things can happen here

        if (!string.Equals(instance.book.ID, saveID))
        {
            //Id's are different, it's a cross book action perhaps
            if (!LoadedBooks.ContainsKey(saveID)) return false;

            //Becomes similar logic to what we have in the BookmarkActionType.LOAD_BOOKMARK, setting and saving the character in our player
            character = new Character(save.character);
            Player.Autosave(saveID, character);
            BBGameController.OverloadBook(saveID);
        }
        else
        {
            character = new Character(save.character);
            loadCurrentCharacterSection();
        }
        return true;
    }

}
