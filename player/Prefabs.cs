/*
 * Builds the shared prefabs once in code. Each prefab is a parentless object tree with its
 * scripts' fields filled in, registered with Host under a Prefabs/ path. Make is the single entry
 * point: it calls the private makers in turn, stores some results in the public static fields, and
 * finishes by handing over to MenuScreens.MakePrefabs. Those fields stay null until Make has run,
 * so it has to come before any scene builder reads them. Popup and Options build tweening windows
 * with Build's panel helpers, while the book button, page, link and die makers lay out the pieces
 * their components expect and set private fields through Build.Field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Tin;
using static Build;

// The prefabs: the ones the scripts load from Resources are registered under their path; the ones the
// scenes hand to the scripts are kept here for the scene builders.
public static class Prefabs
{
	/// <summary>
	/// Each field is set during Make at the same moment its prefab is registered, so the field and
	/// the path refer to the same object. WindowButton is set inside Options.
	/// </summary>
	public static GameObject BookButton, Shelf, Page, LinkButton, PageCounter, Die, Shadow, WindowButton, Coin, CoinShadow;

	public static void Make()
	{
		// Popup and Options are registered without a field here.
		Host.RegisterPrefab("Prefabs/Popup", Popup());
		Host.RegisterPrefab("Prefabs/Options", Options());
		Host.RegisterPrefab("Prefabs/BookButton", BookButton = MakeBookButton());
		Host.RegisterPrefab("Prefabs/Shelf", Shelf = MakeShelf());
		Host.RegisterPrefab("Prefabs/Page", Page = MakePage());
		Host.RegisterPrefab("Prefabs/LinkButton", LinkButton = MakeLinkButton());
		// The page dot is built inline as a 20x20 Image. It is registered as PageDot and kept in
		// PageCounter.
		GameObject counter = Node("PageDot", null, 20, 20);
		counter.AddComponent<Image>();
		Host.RegisterPrefab("Prefabs/PageDot", PageCounter = counter);
		Host.RegisterPrefab("Prefabs/Die", Die = MakeDie());
		GameObject shadow = new GameObject("DieShadow");
		Host.RegisterPrefab("Prefabs/DieShadow", Shadow = shadow);
		// The coin is created with a Rigidbody through the constructor's type list, and the coin
		// shadow is created with TrackingShadow in the same way.
		Host.RegisterPrefab("Prefabs/Coin", Coin = new GameObject("Coin", typeof(Rigidbody)));
		Host.RegisterPrefab("Prefabs/CoinShadow", CoinShadow = new GameObject("Coin Shadow", typeof(TrackingShadow)));
		// This call comes last, so every prefab above exists before MenuScreens makes its own.
		MenuScreens.MakePrefabs();
	}

	static GameObject Popup()
	{
		GameObject root = Node("Popup", null);
		PopupPanel popup = root.AddComponent<PopupPanel>();
		Transform window;
		// The window is assigned inside the Panel call, so the popup's tweener targets this Window
		// child. Panel's default leaves that child starting hidden.
		popup.tweener = Panel(root.AddComponent<TweeningPanel>(), window = Node("Window", root.transform).transform);
		window.gameObject.AddComponent<CanvasGroup>();
		popup.TitleObject = Node("Title", window);
		// The title text lives inside TitleObject, so hiding TitleObject hides the text as well.
		popup.contentsTitle = Label("TitleText", popup.TitleObject.transform);
		popup.contentsLabel = Label("Text", window, string.Empty, 800, 400);
		popup.inputField = Node("Input", window, 600, 60).AddComponent<TMP_InputField>();
		List<Button> buttons = new List<Button>();
		// This makes Popup Button 1 to 4, each with the empty TMP Label child that
		// PopupPanel.SetButtonLabel looks for.
		for (int i = 0; i < 4; i++)
			buttons.Add(Button("Popup Button " + (i + 1), window, string.Empty));
		popup.buttons = buttons.ToArray();
		// Trade and bet share the TradePopup layout. Their buttons are told apart by a name
		// prefix, such as Bet Give More.
		popup.Trader = Trade("Trade", window);
		popup.Better = Trade("Bet", window);

		// The splash is a second panel beside the main window, with its picture inside its own
		// Window. Unlike the main window, it gets no CanvasGroup.
		GameObject splash = Node("Splash", root.transform);
		Transform splashWindow = Node("Window", splash.transform).transform;
		Image("Picture", splashWindow);
		popup.SplashTweener = Panel(splash.AddComponent<TweeningPanel>(), splashWindow);
		return root;
	}

	static TradePopup Trade(string name, Transform parent)
	{
		TradePopup trade = Node(name, parent).AddComponent<TradePopup>();
		Transform t = trade.transform;
		trade.InName = Label("Give", t);
		// Each side has a name, a quantity that starts at 0, and plus and minus buttons. No
		// listeners are added to those buttons here.
		trade.InQuantity = Label("Give Quantity", t, "0", 100, 60);
		trade.InMore = Button(name + " Give More", t, "+");
		trade.InLess = Button(name + " Give Less", t, "-");
		trade.OutName = Label("Get", t);
		trade.OutQuantity = Label("Get Quantity", t, "0", 100, 60);
		trade.OutMore = Button(name + " Get More", t, "+");
		trade.OutLess = Button(name + " Get Less", t, "-");
		return trade;
	}

	static GameObject Options()
	{
		GameObject root = Node("Options", null);
		OptionsMenu options = root.AddComponent<OptionsMenu>();
		// The window stays active, as Init finds the labels of the tabs it makes there, and shows by fading in.
		Transform window = Node("Window", root.transform).transform;
		// FadingPanel adds the window's CanvasGroup at alpha 0 with raycasts off, so the closed
		// options take no taps. tweener is private and is set by reflection.
		TweeningPanel tweener = FadingPanel(root.AddComponent<TweeningPanel>(), window);
		Field(options, "tweener", tweener);
		Transform tabs = Node("Tabs", window).transform;
		Field(options, "windowbutton_parent", tabs);
		// The tab is a 200x60 prefab with a localised label. It is registered as OptionsTab, kept
		// in WindowButton, and given as windowbutton_prefab, with Tabs as windowbutton_parent.
		GameObject tab = Node("Tab", null, 200, 60);
		tab.AddComponent<Image>();
		tab.AddComponent<Button>();
		Label("Label", tab.transform).gameObject.AddComponent<LocalisedTMP>();
		Host.RegisterPrefab("Prefabs/OptionsTab", WindowButton = tab);
		Field(options, "windowbutton_prefab", tab);

		GameObject general = Node("general", window);
		GameObject book = Node("book", window);
		GameObject player = Node("player", window);
		// Set keys each window by its object name, so the keys are general, book and player, and
		// renaming a node changes its key.
		options.Windows = Set(general, book, player);

		options.Name = Node("PlayerName", player.transform, 600, 60).AddComponent<TMP_InputField>();
		// EditName runs when editing ends, not on every keystroke.
		options.Name.onEndEdit.AddListener(options.EditName);
		options.Portrait = Image("Portrait", player.transform);
		Button("Previous Portrait", player.transform, "<", () => options.CyclePortrait(-1));
		Button("Next Portrait", player.transform, ">", () => options.CyclePortrait(1));

		// The lambdas ignore the slider value, which stays between 0 and 1 as Build.Slider sets
		// it. Each change calls SliderMusic or SliderFX with no argument.
		options.MusicSlider = Slider("Music Volume", general.transform, v => options.SliderMusic());
		options.FXSlider = Slider("Effects Volume", general.transform, v => options.SliderFX());
		options.deviceID = Label("Device", general.transform);
		options.version = Label("Version", general.transform);
		List<GameObject> buttons = new List<GameObject>();
		// The button objects are keyed by name in Buttons. Both reportbug and reportbug_alert call
		// BugReport.
		buttons.Add(Button("quit", general.transform, "Quit", () => options.QuitGame(true)).gameObject);
		buttons.Add(Button("restore", general.transform, "Restore Purchases", options.RestorePurchases).gameObject);
		buttons.Add(Button("reportbug", general.transform, "Report a Bug", options.BugReport).gameObject);
		buttons.Add(Button("reportbug_alert", general.transform, "Report a Bug", options.BugReport).gameObject);
		buttons.Add(Button("rating", general.transform, "Rate", options.RatingCheck).gameObject);
		buttons.Add(Button("credits", general.transform, "Credits", options.Credits).gameObject);
		options.Buttons = Set(buttons.ToArray());
		GameObject screen = Node("screen_options", general.transform);
		GameObject illustrations = Node("illustrations_title", book.transform);
		options.BundleTitle = Label("Illustrations", illustrations.transform, "Illustrations");
		// screen_options and illustrations_title are kept by name; the latter holds the
		// Illustrations title label.
		options.OptionsObjects = Set(screen, illustrations);
		options.RulesButton = Button("Rules", book.transform, "Rules", options.Rules).gameObject;

		Transform bundles = Node("Bundles", book.transform).transform;
		bundles.gameObject.AddComponent<ContentSizeFitter>();
		Field(options, "BundleParent", bundles);
		// A single bundle bar is built under Bundles and given as BundlePrefab, so that prefab
		// object is itself a child inside the options window.
		DownloadProgressBar bar = Node("Bundle", bundles).AddComponent<DownloadProgressBar>();
		bar.StatusText = Label("Status", bar.transform).gameObject.AddComponent<LocalisedTMP>();
		bar.ProgressImage = Image("Progress", bar.transform);
		bar.DownloadImage = Image("Download", bar.transform);
		bar.BarParent = Node("Bar", bar.transform);
		// The arrows call CycleBundle with -1 and +1.
		bar.arrows = new List<GameObject> {
			Button("Previous Illustrations", bar.transform, "<", () => options.CycleBundle(-1)).gameObject,
			Button("Next Illustrations", bar.transform, ">", () => options.CycleBundle(1)).gameObject };
		Button("Download Illustrations", bar.transform, "Download", bar.ClickProgress);
		Field(options, "BundlePrefab", bar);
		Button("Close Options", window, "Close", options.HideWindows);
		// MenuScreens receives the options only after every field above has been set.
		MenuScreens.AddToOptions(options);
		return root;
	}

	static GameObject MakeBookButton()
	{
		GameObject root = Node("BookButton", null, 300, 450);
		root.AddComponent<Image>();
		OpenBookButton book = root.AddComponent<OpenBookButton>();
		// The book itself takes the taps, on the shelf and where it opens.
		Transform cover = Node("Book", root.transform, 300, 450).transform;
		cover.gameObject.AddComponent<CanvasGroup>();
		cover.gameObject.AddComponent<Image>();
		cover.gameObject.AddComponent<Button>().onClick.AddListener(book.OnClick);
		// The cover tweens over 0.3 seconds. Exit.State true and StartingState None keep the cover
		// active in both directions, matching what Build.FadingPanel does for windows.
		TweeningPanel tweener = Panel(root.AddComponent<TweeningPanel>(), cover, false, 0.3f);
		tweener.Exit.State = true;
		tweener.StartingState = State.None;

		book.backgroundSprite = RawImage("Cover", cover);
		book.lockedBackground = RawImage("Locked", cover);
		book.titleSprite = Image("Logo", cover);
		book.Title = Label("Title", cover, string.Empty, 300, 120);
		book.Author = Label("Author", cover, string.Empty, 300, 80);
		book.Number = Label("Number", cover, string.Empty, 80, 60);
		book.Version = Label("Version", cover, string.Empty, 80, 60);
		book.bookmark = Image("Bookmark", cover);
		book.lockSprite = Image("Lock", cover);
		GameObject banner = Node("banner", cover);
		RawImage shadow = RawImage("shadow", cover);
		// The banner and the shadow go into Objects under their names, banner and shadow.
		book.Objects = Set(banner, shadow.gameObject);
		// Under the book's texts, so that a tap on the open book lands on the book.
		GameObject flip = Button("Flip", cover, "Flip", book.FlipPage).gameObject;
		// Flip starts inactive and is kept in Buttons under the key Flip.
		flip.SetActive(false);
		book.Buttons = Set(flip);
		Image front = Image("Front", cover);
		Image back = Image("Back", cover);
		Field(book, "FrontMask", front);
		Field(book, "BackMask", back);
		// The blurb and credits texts are children of the back mask, so they sit with the back;
		// the masks and blurbs are all private fields.
		Field(book, "BookBlurb", Label("Blurb", back.transform, string.Empty, 300, 300));
		Field(book, "CreditsBlurb", Label("Credits", back.transform, string.Empty, 300, 150));
		Image status = Image("Sash", cover);
		Field(book, "BookStatus_Background", status);
		Field(book, "BookStatus_Blurb", Label("Sash Text", status.transform, string.Empty, 150, 50));
		// The four blank sprites are named sash_update, sash_new, sash_sale and sash_install, and
		// sit in the list in that order.
		Field(book, "Sashes", new List<Sprite> { BlankSprite("sash_update"), BlankSprite("sash_new"), BlankSprite("sash_sale"), BlankSprite("sash_install") });
		book.PriceObject = Node("Price", cover);
		// The price goes with the library's buy button: it shows only for a book that is not bought.
		OnConfig(Label("Price Text", book.PriceObject.transform, string.Empty, 300, 60).gameObject, "book_read_status", "none");
		book.ButtonParent = Node("Buttons", cover);
		book.SideButtonParent = Node("Side Buttons", cover);

		// The effects sit beside the cover under the root instead of inside the cover; the coin
		// image carries both a colour tween and a position tween.
		book.effectsContainer = Node("Effects", root.transform);
		book.coinSprite = Image("Coin", book.effectsContainer.transform);
		book.coinColorTween = book.coinSprite.gameObject.AddComponent<TweenItemColor>();
		book.coinPositionTween = book.coinSprite.gameObject.AddComponent<TweenItem>();
		book.chainParticles = Node("Chains", book.effectsContainer.transform).AddComponent<ParticleSystem>();
		// The downloading icon also hangs on the root, with its progress image as a child.
		book.DownloadingIcon = Image("Downloading", root.transform).gameObject;
		book.DownloadingProgress = Image("Progress", book.DownloadingIcon.transform);
		return root;
	}

	static GameObject MakeShelf()
	{
		GameObject root = Node("Shelf", null, 1000, 500);
		// The Books child arranges the shelf's books in a row, and its 450 height fits a 300x450
		// book button.
		Node("Books", root.transform, 1000, 450).AddComponent<HorizontalLayoutGroup>();
		return root;
	}

	static GameObject MakePage()
	{
		GameObject root = Node("Page", null, 1000, 1600);
		Page page = root.AddComponent<Page>();
		Transform t = root.transform;
		page.Backing = root.AddComponent<Image>();
		page.maskImage = Image("Mask", t);
		page.header = RawImage("Header", t);
		page.header.gameObject.AddComponent<AspectRatioFitter>();
		page.header.gameObject.AddComponent<PageFade>();
		page.basicHeader = Label("Book Title", t);
		page.pageNumber = Label("Section Number", t, string.Empty, 200, 60);
		page.pageNumber.gameObject.AddComponent<PageFade>();
		// Texts names its labels with an index, so the single regular text here is Text0 at
		// 900x1200 and the picture text is Picture Text0 at 900x500.
		page.regularTexts = Texts("Text", t, 1, 900, 1200);
		page.imageContainer = Node("Picture", t).transform;
		// The page stores the ShowFullScreenRawImage component rather than the RawImage it sits
		// on.
		page.raw_image = RawImage("Image", page.imageContainer).gameObject.AddComponent<ShowFullScreenRawImage>();
		page.imageTexts = Texts("Picture Text", page.imageContainer, 1, 900, 500);
		page.initialPageContainer = Node("Initial Layout", t).transform;
		page.Initial = Image("Initial", page.initialPageContainer);
		// The initial layout has two texts: one beside the initial at 750x150 and one below it at
		// 900x1050.
		page.initialTexts = new[] { Label("Beside Initial", page.initialPageContainer, string.Empty, 750, 150), Label("Below Initial", page.initialPageContainer, string.Empty, 900, 1050) };
		// Every text in all three groups gets a PageFade, the same as the header and the section
		// number.
		foreach (TextMeshProUGUI text in page.regularTexts) text.gameObject.AddComponent<PageFade>();
		foreach (TextMeshProUGUI text in page.imageTexts) text.gameObject.AddComponent<PageFade>();
		foreach (TextMeshProUGUI text in page.initialTexts) text.gameObject.AddComponent<PageFade>();
		page.buttonContainer = Node("Links", t).transform;
		page.spacerImage = Image("Spacer", t);
		page.placeHolder = Image("Placeholder", t);
		return root;
	}

	static GameObject MakeLinkButton()
	{
		GameObject root = Node("Link", null, 120, 80);
		root.AddComponent<Image>();
		Button main = root.AddComponent<Button>();
		StoryLinkAction action = root.AddComponent<StoryLinkAction>();
		root.AddComponent<PageFade>();
		// The root Button calls the link's OnClick. The icon's own Button is stored in a private
		// field but gets no listener here.
		main.onClick.AddListener(action.OnClick);
		GameObject icon = Node("Icon", root.transform, 80, 80);
		icon.AddComponent<Image>();
		Field(action, "main", main);
		Field(action, "icon", icon.AddComponent<Button>());
		Field(action, "rim", Image("Rim", root.transform));
		return root;
	}

	static GameObject MakeDie()
	{
		// The die is a plain GameObject without a RectTransform, unlike the UI prefabs built with
		// Node.
		GameObject root = new GameObject("Die");
		root.AddComponent<Rigidbody>();
		root.AddComponent<AudioSource>();
		BBDie die = root.AddComponent<BBDie>();
		// Normal and Retro are each created with a MeshRenderer and parented to the die without
		// keeping their world position.
		die.normalDiceObject = new GameObject("Normal", typeof(MeshRenderer));
		die.normalDiceObject.transform.SetParent(root.transform, false);
		die.retroDiceObject = new GameObject("Retro", typeof(MeshRenderer));
		die.retroDiceObject.transform.SetParent(root.transform, false);
		return root;
	}
}
