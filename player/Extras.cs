using UnityEngine;
using UnityEngine.UI;
using static Build;

// The objects of the other screens and tools, added to the scenes that use them: the rules and
// non-game books, the language choice, achievements, the dice wall, lightning and fades, the page flip
// gestures and the IMGUI section editor.
public static class Extras
{
	// At the end of the main scene, with its GameController root.
	public static void AddToMainScene(GameObject root)
	{
		BBGameController game = root.GetComponent<BBGameController>();

		BBControllerCreator creator = new GameObject("Controller Creator").AddComponent<BBControllerCreator>();
		creator.supportedLanguages = new[] { BBLanguage.ENGLISH, BBLanguage.FRENCH };

		Transform book = game.BookSubmenu.transform;
		Button rules = Button("Rules Book", book, "Rules");
		rules.onClick.AddListener(rules.gameObject.AddComponent<LoadRulesButton>().OnClick);
		Button resume = Button("Resume Game", book, "Resume", root.GetComponent<ActionControl>().ResumeBook);
		OnConfig(resume.gameObject, "enable_resumegame", button: resume);
		// The rules book sets enable_resumegame as it loads: the gates look again once the loading screen is gone.
		game._SceneLoader.LoadingPanel.Exit.TriggersOnFinish = Tin.Events.EventFlag.Global.UpdateConfigs;
		Language("English", book, BBLanguage.ENGLISH);
		Language("Francais", book, BBLanguage.FRENCH);

		Button("Achievements", game.BottomMenu.Target, "Achievements").gameObject.AddComponent<AchievementsButton>();

		root.GetComponentInChildren<BBDiceThrower>().retainerWall.AddComponent<BBDiceWall>();

		GameObject camera = root.transform.Find("Main Camera").gameObject;
		BBLightningEffect lightning = camera.AddComponent<BBLightningEffect>();
		lightning.effect = camera.AddComponent<ImageEffectBase>();
		lightning.effect.enabled = false;
		lightning.thunder = camera.AddComponent<AudioSource>();
	}

	// A button that sends OnClick to its action, as the old UI's buttons did.
	static void Language(string name, Transform parent, BBLanguage language)
	{
		Button b = Button(name, parent, name);
		BBChangeLanguageAction action = b.gameObject.AddComponent<BBChangeLanguageAction>();
		action.language = language;
		b.onClick.AddListener(() => action.SendMessage("OnClick"));
	}

	// At the end of the library scene, with its canvas.
	public static void AddToLibrary(Transform canvas)
	{
		Button rules = Button("Read the Rules", canvas, "How to Read");
		LoadNonGameBookButton load = rules.gameObject.AddComponent<LoadNonGameBookButton>();
		load.cloudBookSetup = Resources.Load<MercuryCloudBook>("Books/ffhub.rulebook");
		rules.onClick.AddListener(load.OnClick);

		GameObject title = new GameObject("Library Title");
		title.transform.SetParent(canvas, false);
		TextMesh text = title.AddComponent<TextMesh>();
		text.text = "Library";
		text.font = new Font();
		text.font.material = title.GetComponent<MeshRenderer>().material;
		title.AddComponent<BBFadeIn>();
	}

	// At the end of the game page scene, with its canvas.
	public static void AddToGamePage(Transform canvas)
	{
		// The strip lies in front of the main camera, the middle three fifths of its view high; BBCenterNavButton
		// stretches it to the screen's width.
		BBTouchController touch = Node("Touch Controller", canvas).AddComponent<BBTouchController>();
		GameObject nav = Node("Center Nav", canvas);
		nav.transform.position = Camera.main.transform.position + Vector3.forward;
		nav.AddComponent<BoxCollider>().size = new Vector3(1, Camera.main.orthographicSize * 1.2f, 1);
		nav.AddComponent<BBCenterNavButton>();
		touch.cameras = new[] { Camera.main };
		touch.cullingMask = 1 << nav.layer;

		// The page buttons slide out of sight and back on a tap of the strip; the flip buttons are the bottom bar.
		BBButtonSlider slider = canvas.gameObject.AddComponent<BBButtonSlider>();
		Transform previous = canvas.Find("Previous Page");
		slider.bottomButtons = Node("Page Buttons", canvas);
		slider.bottomButtons.transform.SetSiblingIndex(previous.GetSiblingIndex());
		slider.bottomButtons.transform.localPosition = new Vector3(0, -Screen.height / 2f + 100, 0);
		previous.SetParent(slider.bottomButtons.transform, false);
		canvas.Find("Next Page").SetParent(slider.bottomButtons.transform, false);
		slider.topButtons = Node("Top Buttons", canvas);
		slider.topButtons.transform.localPosition = new Vector3(0, Screen.height / 2f - 100, 0);
		slider.cheatButtons = Node("Cheat Buttons", canvas);
		slider.bottomButtonsNonGame = Node("Non-Game Page Buttons", canvas);
		slider.pageMarker = canvas.Find("Page Counter").gameObject;

		Image black = Image("Black Fade", canvas);
		black.color = Color.black;
		TweenItemColor tween = black.gameObject.AddComponent<TweenItemColor>();
		tween.shownColor = Color.black;
		black.gameObject.AddComponent<BlackFade>().tween = tween;

		GameObject editor = Node("Section Editor", canvas, false);
		BBGUIController gui = editor.AddComponent<BBGUIController>();
		gui.skin = ScriptableObject.CreateInstance<GUISkin>();
		GameObject tagEditor = new GameObject("Tag Editor");
		tagEditor.AddComponent<BBGUITagEditor>();
		Host.RegisterPrefab("Prefabs/GUITagEditor", tagEditor);
		BBGUISectionEditor sections = editor.AddComponent<BBGUISectionEditor>();
		sections.tagEditorPrefab = tagEditor;
		editor.AddComponent<BBGUIRawJSONView>().editor = sections;
		BBGUIButton add = editor.AddComponent<BBGUIButton>();
		add.widgetRect = new Rect(0.7f, 0.05f, 150, 40);
		BBGUITextField note = editor.AddComponent<BBGUITextField>();
		note.widgetRect = new Rect(0.7f, 0.12f, 0.2f, 0.05f);
		note.stringContents = "Section 1";
		// Each opening is a fresh copy of the hidden editor, so its Start starts the split checker every time; closing
		// destroys the copy, and its OnDisable saves the section.
		GameObject open = null;
		Button("Edit Section", canvas, "Section Editor", () =>
		{
			if (open != null)
				Object.Destroy(open);
			else
				(open = Object.Instantiate(editor, canvas)).SetActive(true);
		});
	}

	// On the map screen's content: drag to pan, wheel or pinch to zoom, snapping back inside the view. The pan centres
	// the map on the world's origin, so the map view sits there under its own camera, a unit a pixel, and the corners
	// mark the content's texture.
	public static void AddToMap(GameObject mapContent)
	{
		GameObject scale = mapContent.transform.parent.gameObject;
		scale.transform.position = Vector3.zero;
		Camera camera = new GameObject("Map Camera").AddComponent<Camera>();
		camera.orthographicSize = Screen.height / 2f;
		camera.enabled = false;
		mapContent.AddComponent<BBMapScale>();
		BBMapPan pan = mapContent.AddComponent<BBMapPan>();
		pan.scaleObject = scale;
		pan.scaleObject2 = mapContent;
		pan.textureObj = Node("Map Texture", mapContent.transform);
		Vector2 size = ((RectTransform)mapContent.transform).sizeDelta;
		pan.textureObj.transform.localScale = new Vector3(size.x, size.y, 1);
		pan.panCam = camera;
		pan.upperLeft = Node("Map Upper Left", pan.textureObj.transform);
		pan.lowerRight = Node("Map Lower Right", pan.textureObj.transform);
		pan.upperLeft.transform.localPosition = new Vector3(-0.5f, 0.5f, 0);
		pan.lowerRight.transform.localPosition = new Vector3(0.5f, -0.5f, 0);
	}
}
