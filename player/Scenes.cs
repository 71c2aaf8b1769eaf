using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Tin;
using Tin.Events;
using static Build;

// The three scenes of the build, as their builders: 0 the persistent main scene, 1 the library,
// 2 the game page.
public static class Scenes
{
	public static void Register()
	{
		// Make is handed to the build; the scenes below read the prefab fields it fills.
		Host.Build(Prefabs.Make);
		Host.RegisterScene(0, "Main", MainScene);
		Host.RegisterScene(1, "Library", Library);
		Host.RegisterScene(2, "New_GamePage", GamePage);
	}

	static void MainScene()
	{
		// The root takes the name GameController, and GameScreens and the other builders look up
		// BBGameController on it.
		GameObject root = new GameObject("GameController");
		BBGameController game = root.AddComponent<BBGameController>();
		root.AddComponent<BBNotificationServer>();
		root.AddComponent<ConfigManager>();
		root.AddComponent<OrientationController>();
		root.AddComponent<AssetBundleMain>();
		root.AddComponent<IAPManager>();
		root.AddComponent<BBSceneLoadController>();
		root.AddComponent<ActionControl>();
		root.AddComponent<AchievementController>();
		game.Player = new PlayerData();
		game.CheckForBookBundles = true;
		game.InvLayout = Resources.Load<Mercury.Book.InventoryLayout>("Layouts/InventoryLayout");
		game.OfflineBooks = new List<MercuryCloudBook>();

		FontController fonts = root.AddComponent<FontController>();
		fonts.TinFonts = new[] { new TinFont { fontKey = "regular", fontAsset = ScriptableObject.CreateInstance<TMP_FontAsset>() }, new TinFont { fontKey = "classic", fontAsset = ScriptableObject.CreateInstance<TMP_FontAsset>() } };
		fonts.fontSets = new[] { new BBFontSet { fontKey = "regular" }, new BBFontSet { fontKey = "classic" } };
		// This shares the same array object, so a change made through either field shows in both.
		fonts.fontSetsLOW = fonts.fontSets;

		Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
		// The tag lets Camera.main find this camera.
		camera.gameObject.tag = "MainCamera";
		camera.transform.SetParent(root.transform, false);

		Transform canvas = Node("Canvas", root.transform, Screen.width, Screen.height).transform;
		canvas.gameObject.AddComponent<Canvas>();

		Transform fade;
		game.FadebackPanel = Panel("Fadeback", canvas, out fade);
		fade.gameObject.AddComponent<Image>();

		ResourceMaster resources = root.AddComponent<ResourceMaster>();
		game._ResourceMaster = resources;
		resources.ObjectsOnInit = new[] {
			new ResourceMaster.TinInitialiser { Name = "Options Menu", ResourceDirectory = "Prefabs/Options", Parent = canvas, InitialiseMessage = "Init" },
			new ResourceMaster.TinInitialiser { Name = "Popup", ResourceDirectory = "Prefabs/Popup", Parent = canvas, InitialiseMessage = "Init" },
		};
		resources.Portraits = new[] { BlankSprite("portrait1"), BlankSprite("portrait2"), BlankSprite("portrait3") };
		resources.MapIcons = new Sprite[0];
		resources.PreLoadedResources = new Tin.Dictionaries.UnityObjectSet();
		resources.PreLoadedResources["bookcoverdefault"] = Blank("bookcoverdefault");
		resources.Skins = new List<GameSkin> { new GameSkin { ID = "ffclassic", Title = "Classic" } };

		Transform menu;
		game.BottomMenu = Panel("BottomMenu", canvas, out menu);
		// The MenuButton component sits on the root, not on the button; only its OnClick is wired.
		Button("Menu", menu, "Library", root.AddComponent<MenuButton>().OnClick);
		Button("Options", menu, "Options", () => Tin.Events.EventDispatcher.Post(EventFlag.Book.ViewOptions));
		// GameScreens.AddToMainScene puts Restart Book under this node, so the node must exist
		// before that call.
		game.BookSubmenu = Node("Book Menu", menu);
		game.StoreSubmenu = Node("Store Menu", menu);

		Transform loading;
		SceneLoader loader = root.AddComponent<SceneLoader>();
		loader.LoadingPanel = Panel("Loading", canvas, out loading);
		Label("Loading Text", loading, "Loading...");
		game._SceneLoader = loader;

		new GameObject("Book Actions", typeof(FFHubGenericActions)).transform.SetParent(root.transform, false);

		// The screen builders run last because they read fields set above, such as BookSubmenu.
		Sound(root.transform, game);
		Dice(root.transform);
		Console(canvas);
		OldConsole(root.transform);
		Extras.AddToMainScene(root);
		GameScreens.AddToMainScene(root);
		MenuScreens.AddToMainScene(root);
	}

	static void Sound(Transform parent, BBGameController game)
	{
		GameObject go = new GameObject("SoundFX");
		go.transform.SetParent(parent, false);
		BBSoundFX sound = go.AddComponent<BBSoundFX>();
		game.SoundFX = sound;
		sound.AmbientTracks = new[] { new BBSoundFX.SoundContainer { name = "Tavern Tales" }, new BBSoundFX.SoundContainer { name = "Dark Forest" } };
		sound.FX = new List<BBSoundFX.SoundContainer>();
		foreach (string name in new[] { "openbook", "closebook", "buybook" })
			sound.FX.Add(new BBSoundFX.SoundContainer { name = name });
		sound.sources = new[] { go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>() };
		sound.musicSourceBackground = Music("Music", go.transform);
		sound.musicSourceCombat = Music("Combat Music", go.transform);
	}

	static BBSoundFader Music(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		BBSoundFader fader = go.AddComponent<BBSoundFader>();
		fader.source = go.AddComponent<AudioSource>();
		return fader;
	}

	static void Dice(Transform parent)
	{
		GameObject go = new GameObject("DiceThrower");
		go.transform.SetParent(parent, false);
		BBDiceThrower dice = go.AddComponent<BBDiceThrower>();
		go.AddComponent<AudioSource>();
		dice.diceCamera = new GameObject("Dice Camera").AddComponent<Camera>();
		dice.diceCamera.transform.SetParent(go.transform, false);
		// The dice camera starts disabled.
		dice.diceCamera.enabled = false;
		// This relies on Prefabs.Make having already filled Die and Shadow.
		dice.dicePrefab = Prefabs.Die;
		dice.shadowPrefab = Prefabs.Shadow;
		dice.touchCollector = new GameObject("Dice Touch");
		dice.touchCollector.transform.SetParent(go.transform, false);
		dice.retainerWall = new GameObject("Dice Wall");
		dice.retainerWall.transform.SetParent(go.transform, false);
		dice.RollColors = new Tin.Dictionaries.ColorSet();
	}

	// The older text console: hidden until the backquote key opens it; then typed characters (text ..., key Return)
	// go to its parser.
	static void OldConsole(Transform parent)
	{
		GameObject go = new GameObject("Old Console");
		go.transform.SetParent(parent, false);
		// The console object starts inactive and its components do not update. The opener
		// therefore sits on the active parent and holds a reference to it.
		go.SetActive(false);
		parent.gameObject.AddComponent<ConsoleOpener>().console = go;
		go.AddComponent<TextMesh>();
		ConsolePixelBuffer stdout = go.AddComponent<ConsolePixelBuffer>();
		ConsoleCommandParser parser = go.AddComponent<ConsoleCommandParser>();
		parser.stdout = stdout;
		ConsoleInputBuffer input = go.AddComponent<ConsoleInputBuffer>();
		input.stdout = stdout;
		input.commandParser = parser;
		go.AddComponent<StandardCommands>();
		go.AddComponent<TestCommands>();
		go.AddComponent<BBFactoryResetAction>();
		go.AddComponent<CubeSpinner>().enabled = false;
	}

	static void Console(Transform canvas)
	{
		GameObject go = Node("Console", canvas);
		ConsoleTool console = go.AddComponent<ConsoleTool>();
		Transform window;
		console.ConsoleView = Panel("Console View", go.transform, out window);
		console.LogParent = (RectTransform)Node("Log", window, 1000, 1200).transform;
		console.LogText = OldLabel("Log Text", console.LogParent);
		console.LogTextB = Label("Log", console.LogParent, string.Empty, 1000, 1200);
		// Both log labels stay under LogParent, but only the TMP one, LogTextB, is shown.
		console.LogText.enabled = false;
		console.inputField = Node("ConsoleInput", window, 1000, 60).AddComponent<InputField>();
		console.QuickButton = Button("Console Close", window, "Close", console.Close).gameObject;
	}

	static void Library()
	{
		Transform canvas = Node("Library", null, Screen.width, Screen.height).transform;
		canvas.gameObject.AddComponent<Canvas>();
		BookButtonCreator creator = canvas.gameObject.AddComponent<BookButtonCreator>();
		creator.PortraitBackground = Node("Portrait Background", canvas);
		creator.LandscapeBackground = Node("Landscape Background", canvas);
		creator.PortraitTiler = Node("Portrait Tiles", canvas);
		creator.LandscapeTiler = Node("Landscape Tiles", canvas);
		creator.buttonPrefab = Prefabs.BookButton;
		creator.shelfPrefab = Prefabs.Shelf;
		creator.verticalContainer = Node("Shelves", canvas, 1080, 1600).AddComponent<VerticalLayoutGroup>();
		Transform fade;
		// The fadeback must be set here, because GameScreens.AddToLibrary reads it to place the
		// open book's menu.
		creator.Fadeback = Panel("Library Fadeback", canvas, out fade);
		Node("Backdrop", fade, Screen.width, Screen.height).AddComponent<Image>().gameObject.AddComponent<BackgroundTouched>();
		creator.BookOpenTransform = (RectTransform)Node("Open Book", Node("Preview", canvas).transform, 600, 900).transform;
		// The size is stored under "library size" before the books are resized.
		creator.sizeSlider = Slider("Book Size", canvas, v => { Data.Set("library size", v); creator.ChangeBookSize(v); });
		creator.sortingText = OldLabel("Sorting", canvas);
		Extras.AddToLibrary(canvas);
		GameScreens.AddToLibrary(canvas);
	}

	static void GamePage()
	{
		Transform canvas = Node("Game Page", null, Screen.width, Screen.height).transform;
		Canvas main = canvas.gameObject.AddComponent<Canvas>();

		GameObject go = Node("Master Layout", canvas);
		go.tag = "masterLayout";
		BBMasterLayout layout = go.AddComponent<BBMasterLayout>();
		layout.sectionController = go.AddComponent<SectionController>();
		layout.imageManager = go.AddComponent<BBLayoutImageManager>();
		LayoutLinkManager links = go.AddComponent<LayoutLinkManager>();
		links.arrowButtonPrefab = Prefabs.LinkButton;
		links.linkDelegate = layout;
		links.mainCanvas = main;

		PageTurner turner = Node("Page Turner", canvas, 1000, 1600).AddComponent<PageTurner>();
		layout.sectionController.currentPageTurner = turner;
		turner.pageFlipTransform = (RectTransform)Node("Page Flip", turner.transform, 1000, 1600).transform;
		turner.head = (RectTransform)Node("Head", turner.pageFlipTransform, 10, 10).transform;
		// -1000 and +1000 are one page width, 1000, to either side.
		turner.pageLeft = new Vector2(-1000, 0);
		turner.pageRight = new Vector2(1000, 0);
		Transform pages = Node("Pages", turner.transform, 1000, 1600).transform;
		// The turner starts with one page made from the prefab. Further pages come from the
		// "page-" pool below.
		Page first = Object.Instantiate(Prefabs.Page, pages).GetComponent<Page>();
		first.name = "Page-1";
		turner.pages = new List<Page> { first };
		turner.PageCounter = Node("Page Counter", canvas);
		turner.PageCounterPrefab = Prefabs.PageCounter;

		layout.leftButton = Button("Previous Page", canvas, "<", turner.TurnRight).gameObject;
		layout.rightButton = Button("Next Page", canvas, ">", turner.TurnLeft).gameObject;

		// This ObjectMaster and its _Pools must be set before GameScreens.AddToGamePage, which
		// finds it under the canvas and appends the inventory pool.
		ObjectMaster pools = go.AddComponent<ObjectMaster>();
		Field(pools, "_PoolerParent", Node("Pooler", canvas));
		// The pools are static and the last ObjectMaster to start sets them, so the dice thrower's coins (testcoins, conjure
		// coin) are pooled here with the pages.
		Field(pools, "_Pools", new[] { Pool("page-", Prefabs.Page, 2, 8), Pool("coin", Prefabs.Coin, 10, 30),
			Pool("shadow", Prefabs.CoinShadow, 10, 30), Pool("coin shadow", Prefabs.CoinShadow, 10, 30) });

		Transform ribbon;
		layout.sectionController.BookmarkTweener = Panel("Bookmark Ribbon", canvas, out ribbon);
		Image("Ribbon", ribbon);
		Extras.AddToGamePage(canvas);
		// This comes after Extras and before MenuScreens, and after the pools are set above.
		GameScreens.AddToGamePage(canvas);
		MenuScreens.AddToGamePage(canvas);
	}
}
