/*
 * Builds the menu screens' objects in code and adds them to scenes and prefabs that are already
 * made. MakePrefabs registers the gallery and one book map as prefabs, and AddToMainScene adds an
 * initialiser that names the same "Prefabs/Gallery" path. The gallery wires a panel, a download
 * bar, a pooled tile prefab, a fullscreen view and a credits panel into one GalleryMenu. Map reads
 * a book's JSON text and places one location per map position it finds. AddToGamePage builds the
 * map panel and hands its content to Extras.AddToMap for pan and zoom. Slide lets Program's `type`
 * input set a slider when no text field matches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Tin;
using Tin.Events;
using static Build;

// The menu screens' objects: the option rows (text size and font, ambience, resolution, the data choices), the
// gallery with the credits, and each book's map with its panel in the game page.
public static class MenuScreens
{
	// In Prefabs.Make: the gallery made at start, and the map of each book whose text marks map positions.
	public static void MakePrefabs()
	{
		Host.RegisterPrefab("Prefabs/Gallery", Gallery());
		// Only the greyhill book gets a map here; Map reads its text from GAML/greyhill.
		Host.RegisterPrefab("Prefabs/Map/greyhill", Map("greyhill"));
	}

	// At the end of Prefabs.Options: the rows of the general window.
	public static void AddToOptions(OptionsMenu options)
	{
		Transform general = ((GameObject)options.Windows["general"]).transform;

		FontSizeControl size = Node("Text Size", general).AddComponent<FontSizeControl>();
		// The size label is 100 wide; the other rows' labels keep Label's default width of 600.
		size.sizeTMP = Label("Size", size.transform, string.Empty, 100, 60);
		Button("Smaller Text", size.transform, "Smaller text", size.MinusSize);
		Button("Larger Text", size.transform, "Larger text", size.PlusSize);

		FontStyleControl style = Node("Font Style", general).AddComponent<FontStyleControl>();
		style.styleTMP = Label("Font", style.transform).gameObject.AddComponent<LocalisedTMP>();
		Button("Previous Font", style.transform, "<", style.LastFont);
		Button("Next Font", style.transform, ">", style.NextFont);

		ChangeAmbience ambience = Node("Ambience", general).AddComponent<ChangeAmbience>();
		ambience.ambienceValue = Label("Track", ambience.transform);
		// The lambdas pass a step of -1 or 1, so one method serves both arrow buttons.
		Button("Previous Ambience", ambience.transform, "<", () => ambience.CycleAmbience(-1));
		Button("Next Ambience", ambience.transform, ">", () => ambience.CycleAmbience(1));

		Transform screen = ((GameObject)options.OptionsObjects["screen_options"]).transform;
		ChangeResolution resolution = Node("Resolution", screen).AddComponent<ChangeResolution>();
		resolution.ResolutionValue = Label("Size", resolution.transform);
		Button("Lower Resolution", resolution.transform, "<", () => resolution.OnClick(-1));
		Button("Higher Resolution", resolution.transform, ">", () => resolution.OnClick(1));
		Button("Apply Resolution", resolution.transform, "Apply", resolution.ScreenSettingsChanged);

		Choice("Quick Dice", "Quick Dice", general, "settings_quickdice_", "0", "1");
		Choice("Quick Combat", "Quick Combat", general, "settings_quickcombat_", "0", "1");
		// Free Read stores under "BBFreeReadActive"; the other choices reuse their display name as
		// the data key.
		Choice("Free Read", "BBFreeReadActive", general, "settings_freeread_", "0", "1");
		Choice("Turn Speed", "Turn Speed", general, "settings_", "turnspeed_slow", "turnspeed_mid", "turnspeed_fast");
	}

	// A button showing the stored choice; each click takes the next.
	static void Choice(string name, string key, Transform parent, string prefix, params string[] values)
	{
		// The label text is string.Empty and not null, because Build.Button only makes the TMP
		// child when label is non-null, and the GetComponentInChildren below needs that child.
		Button b = Button(name, parent, string.Empty);
		DataChoiceList choice = b.gameObject.AddComponent<DataChoiceList>();
		choice.DataKey = key;
		choice.TargetKeys = values;
		choice.LabelConfigPrefix = prefix;
		choice.Label = b.GetComponentInChildren<TextMeshProUGUI>().gameObject.AddComponent<LocalisedTMP>();
		b.onClick.AddListener(() => choice.Change(1));
	}

	// At the end of Scenes.MainScene: the gallery made at start, the book menu's map and gallery buttons.
	public static void AddToMainScene(GameObject root)
	{
		BBGameController game = root.GetComponent<BBGameController>();
		ResourceMaster resources = root.GetComponent<ResourceMaster>();
		// ObjectsOnInit is an array, so it is copied to a list, extended and written back; the new
		// entry borrows the first entry's Parent, so the array must already hold at least one
		// entry.
		List<ResourceMaster.TinInitialiser> init = new List<ResourceMaster.TinInitialiser>(resources.ObjectsOnInit);
		init.Add(new ResourceMaster.TinInitialiser { Name = "Gallery", ResourceDirectory = "Prefabs/Gallery", Parent = init[0].Parent, InitialiseMessage = "Init" });
		resources.ObjectsOnInit = init.ToArray();
		resources.MapFont = ScriptableObject.CreateInstance<TMP_FontAsset>();

		Transform book = game.BookSubmenu.transform;
		// The Map button posts the Book.ViewMap event instead of referring to the map panel, which
		// is built in the game page scene.
		Button("Map", book, "Map", () => Tin.Events.EventDispatcher.Post(EventFlag.Book.ViewMap));
		Button gallery = Button("View Gallery", book, "Gallery", root.GetComponent<ActionControl>().GoToGallery);
		// The gallery button is enabled only while the enable_gallery config value holds.
		OnConfig(gallery.gameObject, "enable_gallery", button: gallery);
	}

	static GameObject Gallery()
	{
		GameObject root = Node("Gallery", null);
		GalleryMenu gallery = root.AddComponent<GalleryMenu>();

		gallery.GalleryParent = Node("Gallery Panel", root.transform);
		gallery.GalleryParent.AddComponent<AspectRatioFitter>();
		Transform window = Node("Window", gallery.GalleryParent.transform).transform;
		window.gameObject.AddComponent<CanvasGroup>();
		// The gallery panel starts hidden, as Panel's shown defaults to false.
		Panel(gallery.GalleryParent.AddComponent<TweeningPanel>(), window);
		ScrollRect scroll = gallery.GalleryParent.AddComponent<ScrollRect>();
		gallery.BundleTitle = Label("Bundle Title", window);
		gallery.Alert = Label("Alert", window).gameObject.AddComponent<LocalisedTMP>();
		gallery.ViewportParent = Node("Images", window, 1000, 1400).transform;
		gallery.ViewportParent.gameObject.AddComponent<GridLayoutGroup>();
		// The image grid is the scroll view's content, so tiles added under ViewportParent scroll.
		scroll.content = (RectTransform)gallery.ViewportParent;

		DownloadProgressBar bar = Node("Gallery Bundle", window).AddComponent<DownloadProgressBar>();
		bar.StatusText = Label("Status", bar.transform).gameObject.AddComponent<LocalisedTMP>();
		bar.ProgressImage = Image("Progress", bar.transform);
		bar.DownloadImage = Image("Download", bar.transform);
		bar.BarParent = Node("Bar", bar.transform);
		bar.arrows = new List<GameObject>();
		Button("Gallery Download", bar.transform, "Download", bar.ClickProgress);
		// ImageBar is set by reflection because it is a non-public serialized field on
		// GalleryMenu.
		Field(gallery, "ImageBar", bar);
		Button("Close Gallery", window, "Close", gallery.Hide);

		// A tile: the picture, its frame and the "?" of one not yet seen.
		GameObject tile = Node("Gallery Image", null, 300, 300);
		tile.AddComponent<RawImage>();
		tile.AddComponent<Button>();
		Image("Frame", tile.transform);
		OldLabel("Unseen", tile.transform);
		Host.RegisterPrefab("Prefabs/GalleryImage", tile);
		// The pool starts empty and holds at most 20 tiles.
		gallery.ImagePool = Pool("gallery-", tile, 0, 20);

		gallery.FullscreenParent = Node("Gallery Fullscreen", root.transform);
		gallery.fullscreen = RawImage("Fullscreen Image", gallery.FullscreenParent.transform);
		Button("Close Image", gallery.FullscreenParent.transform, "Close", gallery.HideFullScreen);

		GameObject credits = Node("Credits Panel", root.transform);
		credits.AddComponent<AspectRatioFitter>();
		Transform creditsWindow = Node("Window", credits.transform).transform;
		creditsWindow.gameObject.AddComponent<CanvasGroup>();
		gallery.CreditsTweener = Panel(credits.AddComponent<TweeningPanel>(), creditsWindow);
		gallery.CreditsText = Label("Credits Text", creditsWindow, string.Empty, 900, 1200);
		// Closing the credits hides their panel by clearing visible, leaving the gallery open.
		Button("Close Credits", creditsWindow, "Close", () => gallery.CreditsTweener.visible = false);
		return root;
	}

	// The map as the editor leaves it in the book's bundle: a location for each section whose text marks a map
	// position, one below the other, named by that position.
	static GameObject Map(string bookID)
	{
		GameObject root = Node("Map " + bookID, null, 1000, 1400);
		Mercury.MercuryMap map = root.AddComponent<Mercury.MercuryMap>();
		map.LocationParent = Node("Locations", root.transform, 1000, 1400);
		map.LinkParent = Node("Links", root.transform, 1000, 1400);

		// Sections are read as section_1, section_2 and so on until the first missing number, so a
		// gap ends the scan: with sections 1 to 3 and 5, section 5 is never read.
		Hashtable book = (Hashtable)BBJSONParser.JsonDecode(Resources.Load<TextAsset>("GAML/" + bookID).text);
		for (int section = 1; book.ContainsKey("section_" + section); section++)
			foreach (Hashtable token in (ArrayList)book["section_" + section])
			{
				// The `as string` cast makes a token whose type is missing or not a string count
				// as no map position.
				if (token["type"] as string != "mapPosition") continue;
				string id = token["value"] as string;
				GameObject go = Node("Location " + id, map.LocationParent.transform, 80, 80);
				// Node has already parented the new location, so childCount includes it: the first
				// sits at y 600 - 150 = 450, the second at 300, the third at 150.
				go.transform.localPosition = new Vector3(0, 600 - 150 * map.LocationParent.transform.childCount, 0);
				MapLocation location = go.AddComponent<MapLocation>();
				location.image = go.AddComponent<Image>();
				location.descriptionLabel = OldLabel("Description", go.transform, id);
				location.descriptionLabel.enabled = false;
				location.labelText = Label("Label", go.transform, id, 300, 60);
				// Each location lists only the section it was found in; a repeated position id
				// makes a second location rather than adding to the first.
				location.sections = new List<int> { section };
				location.id = id;
				location.description = id;
			}
		return root;
	}

	// At the end of Scenes.GamePage: the map panel the book menu's Map button opens, with pan and zoom.
	public static void AddToGamePage(Transform canvas)
	{
		// The window stays active, as MapController finds its parts at Start, and shows by fading in.
		GameObject go = Node("Map Panel", canvas);
		MapController map = go.AddComponent<MapController>();
		Transform window = Node("Window", go.transform).transform;
		// FadingPanel keeps the window active and shows it by fading a CanvasGroup, so
		// MapController can find the window's parts at Start while it looks hidden.
		map.panel = FadingPanel(go.AddComponent<TweeningPanel>(), window);
		ScrollRect scroll = Node("Map View", window, 1000, 1400).AddComponent<ScrollRect>();
		GameObject content = Node("Map Content", scroll.transform, 1000, 1400);
		scroll.content = (RectTransform)content.transform;
		Image("Map Background", content.transform);
		map.mapContainer = content.transform;
		// The marker has no parent; it exists to be registered and copied, not shown itself.
		GameObject marker = Node("You Are Here", null, 60, 60);
		marker.AddComponent<Image>();
		Label("Label", marker.transform, "You are here", 200, 40);
		Host.RegisterPrefab("Prefabs/YouAreHere", marker);
		map.youAreHerePrefab = marker;
		Button("Close Map", window, "Close", () => map.panel.visible = false);
		// AddToMap moves this content's parent, the scroll view, to the world origin and adds the
		// pan and zoom behaviours.
		Extras.AddToMap(content);
	}

	// `type NAME VALUE` on a slider: the handle dragged to that value.
	public static bool Slide(string rest)
	{
		// The last space splits name from value, so a name may hold spaces: "Music Volume 0.5"
		// gives the name "Music Volume" and the value 0.5.
		int space = rest.LastIndexOf(' ');
		float value;
		// The invariant culture makes "0.5" parse on any system locale; no space or an unreadable
		// number returns false.
		if (space < 0 || !float.TryParse(rest.Substring(space + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)) return false;
		GameObject go = GameObject.Find(rest.Substring(0, space));
		Slider slider = go != null ? go.GetComponent<Slider>() : null;
		// False here sends Program on to report that there was no field to type in.
		if (slider == null) return false;
		// Unity clamps the value to the slider's range, so 0 to 1 for sliders made by
		// Build.Slider.
		slider.value = value;
		return true;
	}
}
