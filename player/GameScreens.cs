/*
 * Builds the game-screen objects of an open book in code and wires them to their scripts. Each
 * entry point takes the scene root or canvas it extends. AddToGamePage builds the sheet before the
 * fight, because Sheet returns the AdventureSheet that Fight gives to the combat controller as the
 * player's side. Windows come from Build.Panel, which returns a TweeningPanel and its Window
 * child. Buttons and labels are shown or enabled through EnableOnConfig gates keyed by config
 * titles such as book_read_status. Each prefab made here is a parentless object that is registered
 * with Host under a Prefabs/ path and also stored in a script field, with private fields set
 * through Build.Field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tin;
using Tin.Events;
using Tin.Dictionaries;
using static Build;

// The game screens of an open book: the adventure sheet, the fight, the bookmark list, the book's
// tools and the full-screen picture on the game page; the restart button of the book menu; the
// read/restart menu of a book opened in the library.
public static class GameScreens
{
	// At the end of the main scene, with its GameController root.
	public static void AddToMainScene(GameObject root)
	{
		BBGameController game = root.GetComponent<BBGameController>();
		Button("Restart Book", game.BookSubmenu.transform, "Restart", game.AskForRestart);
	}

	// At the end of the library scene, with its canvas: the open book's menu sits on the fadeback that
	// shows while a book is open. Reading goes as a second tap on the open book does; it shows for a
	// bought book, labelled with its read status, and buying for any other.
	public static void AddToLibrary(Transform canvas)
	{
		// The book menu is placed under the fadeback's target, the transform that the fadeback's
		// tweens act on.
		TweeningPanel fadeback = canvas.GetComponent<BookButtonCreator>().Fadeback;
		// When the fadeback starts its entry, it triggers the global UpdateConfigs flag, so the
		// gates below can check the config values again for the book that has just been opened.
		fadeback.Entry.TriggersOnStart = EventFlag.Global.UpdateConfigs;
		GameObject menu = Node("Book Menu", fadeback.Target);
		PlayBookButton play = menu.AddComponent<PlayBookButton>();
		// A null label makes Build.Button skip its Label child, so the button's visible text is
		// whichever status label below is showing.
		Button read = Button("Read Book", menu.transform, null, () => BBGameController.openbook.OnClick());
		// This gate is reversed with desired none. It shows the button whenever book_read_status
		// is anything but none; for example, a status of RESUME shows it.
		OnConfig(read.gameObject, "book_read_status", "none", true);
		// Three labels are stacked on the read button, and each is gated on its own status. With
		// status INSTALL, only the INSTALL label matches.
		foreach (string status in new[] { "READ", "RESUME", "INSTALL" })
			OnConfig(Label(status, read.transform, status, 300, 80).gameObject, "book_read_status", status);
		// Buy uses the same config and value as Read but is not reversed, so it shows in the case
		// where Read hides.
		OnConfig(Button("Buy Book", menu.transform, "Buy", () => BBGameController.openbook.PurchaseBook()).gameObject, "book_read_status", "none");
		Button restart = Button("Restart From Start", menu.transform, "Restart", play.RestartBook);
		// Because the button is passed in, enable_restart enables or disables the button instead
		// of hiding its object.
		OnConfig(restart.gameObject, "enable_restart", button: restart);
	}

	// At the end of the game page scene, with its canvas.
	public static void AddToGamePage(Transform canvas)
	{
		AdventureSheet sheet = Sheet(canvas);
		Fight(canvas, sheet);
		BookmarkList(canvas);
		Button bookmark = Button("Place Bookmark", canvas, "Bookmark");
		// The AddBookmark component is added first because the listener is a method on that new
		// component; Go Back is wired the same way.
		bookmark.onClick.AddListener(bookmark.gameObject.AddComponent<AddBookmark>().OnClick);
		Button back = Button("Go Back", canvas, "Back");
		back.onClick.AddListener(back.gameObject.AddComponent<GoBackButton>().OnClick);
		FullScreen(canvas);
	}

	// The page's picture over the whole screen, opened by a tap on it; a tap anywhere closes it.
	static void FullScreen(Transform canvas)
	{
		// The object is sized to the screen's pixel size when it is built; for example, a
		// 1920x1080 display gives a 1920x1080 node.
		GameObject go = Node("Full Screen Image", canvas, Screen.width, Screen.height);
		FullScreenImage full = go.AddComponent<FullScreenImage>();
		// The background Image sits on the root, so the sprite and the raw picture are drawn over
		// it as children.
		full.backgroundImage = go.AddComponent<Image>();
		full.targetImage = Image("Full Screen Sprite", go.transform);
		full.targetRaw = RawImage("Full Screen Picture", go.transform);
		full.targetRaw.gameObject.AddComponent<AspectRatioFitter>();
	}

	static AdventureSheet Sheet(Transform canvas)
	{
		Transform window;
		TweeningPanel panel = Panel("Character Sheet", canvas, out window);
		// The sheet toggles on the ViewAdventureSheet book event, which is the same flag the
		// Adventure Sheet button below posts. Its exit also answers the UI HideAll flag.
		panel.ToggleTriggers = EventFlag.Book.ViewAdventureSheet;
		panel.Exit.UITriggers = EventFlag.UI.HideAll;
		AdventureSheet sheet = panel.gameObject.AddComponent<AdventureSheet>();
		sheet.tweener = panel;
		sheet.ProfilePic = Image("Portrait", window);
		sheet.ProfileName = Label("Player Name", window);
		sheet.StatParent = (RectTransform)Node("Stats", window).transform;
		// The default stats start as an empty set. Build.Field looks up the private field by name
		// on the component's type and then on its base types.
		Field(sheet, "_DefaultStats", new UnityObjectSet());
		// The stat and group prefabs are built once here, so the sheet's fields and the registered
		// paths hold the same objects.
		Field(sheet, "StatPrefab", StatPrefab());
		Field(sheet, "GroupPrefab", GroupPrefab());
		sheet.InvPanel = Node("Inventory", window).AddComponent<Draggable>();
		sheet.InventoryRowA = (RectTransform)Node("Row A", sheet.InvPanel.transform).transform;
		sheet.InventoryRowB = (RectTransform)Node("Row B", sheet.InvPanel.transform).transform;
		// The overflow group reuses Group on a child of the window. It gets the same Title and
		// Items layout as the group prefab, but it is a scene object and is not registered.
		sheet.OverflowGroup = Group(Node("Overflow", window));
		sheet.OverflowGroup.gameObject.AddComponent<UIDragger>();
		Button("Heal", window, "Heal", window.gameObject.AddComponent<HealMeButton>().OnClick);

		ObjectMaster.ObjectPool pool = Pool("inventorygroupobject", ItemPrefab(), 0, 40);
		// The pools live in a private array on the first ObjectMaster found under the canvas. The
		// array is copied into a list, the inventory pool is appended, and a new array is written
		// back. A second call adds a second pool with the same name.
		ObjectMaster pools = canvas.GetComponentInChildren<ObjectMaster>();
		System.Reflection.FieldInfo field = typeof(ObjectMaster).GetField("_Pools", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		List<ObjectMaster.ObjectPool> list = new List<ObjectMaster.ObjectPool>((ObjectMaster.ObjectPool[])field.GetValue(pools));
		list.Add(pool);
		field.SetValue(pools, list.ToArray());

		// The button only posts the event and holds no reference to the panel; the panel reacts
		// through its ToggleTriggers.
		Button open = Button("Adventure Sheet", canvas, "Adventure Sheet", () => EventDispatcher.Post(EventFlag.Book.ViewAdventureSheet));
		OnConfig(open.gameObject, "enable_adventuresheet", button: open);
		return sheet;
	}

	static AdventureSheetStat StatPrefab()
	{
		GameObject root = Node("Stat", null);
		AdventureSheetStat stat = Stat(root);
		Host.RegisterPrefab("Prefabs/AdventureSheetStat", root);
		return stat;
	}

	static AdventureSheetStat Stat(GameObject go)
	{
		AdventureSheetStat stat = go.AddComponent<AdventureSheetStat>();
		// Only the title gets a LocalisedTMP on top of its TMP label; Value, AddedValue and Max
		// stay plain TMP texts.
		stat.Title = Label("Title", go.transform, string.Empty, 200, 60).gameObject.AddComponent<LocalisedTMP>();
		stat.Value = Label("Value", go.transform, string.Empty, 100, 60);
		stat.AddedValue = Label("Added", go.transform, string.Empty, 100, 60);
		stat.Max = Label("Max", go.transform, string.Empty, 100, 60);
		return stat;
	}

	static AdventureSheetGroup GroupPrefab()
	{
		GameObject root = Node("Group", null);
		AdventureSheetGroup group = Group(root);
		Host.RegisterPrefab("Prefabs/AdventureSheetGroup", root);
		return group;
	}

	static AdventureSheetGroup Group(GameObject go)
	{
		AdventureSheetGroup group = go.AddComponent<AdventureSheetGroup>();
		group.Title = Label("Title", go.transform, string.Empty, 400, 60).gameObject.AddComponent<LocalisedTMP>();
		// object_parent is private, so reflection points it at the group's Items child.
		Field(group, "object_parent", Node("Items", go.transform).transform);
		return group;
	}

	// One inventory row: the row is the button that uses the item.
	static GameObject ItemPrefab()
	{
		GameObject root = Node("Inventory Item", null, 400, 60);
		// The root Image gives the Button a graphic to receive taps. That same Button becomes the
		// TinButtons' main button, and the Icon image becomes the item's buttonObject.
		root.AddComponent<Image>();
		TinButtons button = root.AddComponent<TinButtons>();
		button.main = root.AddComponent<Button>();
		AdventureSheetInventoryObject item = root.AddComponent<AdventureSheetInventoryObject>();
		item.Title = Label("Title", root.transform, string.Empty, 340, 60);
		item.button = button;
		item.buttonObject = Image("Icon", root.transform).gameObject;
		Host.RegisterPrefab("Prefabs/InventoryItem", root);
		return root;
	}

	static void Fight(Transform canvas, AdventureSheet sheet)
	{
		Transform back;
		// The combat background is a separate panel whose window holds an Image. It goes to the
		// combat controller, not to the enemy sheet.
		TweeningPanel background = Panel("Combat Background", canvas, out back);
		back.gameObject.AddComponent<Image>();

		Transform window;
		TweeningPanel panel = Panel("Enemy Sheet", canvas, out window);
		// The exit's MovementTarget is an empty Enemy Sheet Parked node on the canvas.
		panel.Exit.MovementTarget = Node("Enemy Sheet Parked", canvas).transform;
		EnemySheet enemy = panel.gameObject.AddComponent<EnemySheet>();
		enemy.tweener = panel;
		UnityObjectSet stats = new UnityObjectSet();
		// Each key gets a stat row under the window and is stored in Stats under that key. For
		// example, skill maps to the object named Enemy skill.
		foreach (string key in new[] { "title", "skill", "stamina" })
			stats[key] = Stat(Node("Enemy " + key, window)).gameObject;
		Field(enemy, "Stats", stats);
		enemy.Description = Label("Combat Text", window, string.Empty, 800, 120);
		enemy.TapAlert = Label("Tap Alert", window, "Tap to go on").gameObject;
		GameObject attack = Node("Attack", window);
		enemy.AttackParent = attack;
		enemy.PlayerName = Label("Player Side", attack.transform, string.Empty, 200, 60);
		enemy.PlayerDice = new[] { Image("Player Die 1", attack.transform), Image("Player Die 2", attack.transform) };
		enemy.PlayerAttackValue = Label("Player Attack", attack.transform, string.Empty, 100, 60);
		enemy.vs_icon = Label("Versus", attack.transform, "vs", 60, 60).gameObject;
		enemy.EnemyAttackValue = Label("Enemy Attack", attack.transform, string.Empty, 100, 60);
		enemy.EnemyDice = new[] { Image("Enemy Die 1", attack.transform), Image("Enemy Die 2", attack.transform) };
		enemy.EnemyName = Label("Enemy Side", attack.transform, string.Empty, 200, 60);
		enemy.ButtonParent = Node("Combat Buttons", window);

		GameObject go = Node("Combat Controller", canvas);
		CombatController combat = go.AddComponent<CombatController>();
		combat.combatBackgroundTween = background;
		combat.playerSheet = sheet;
		combat.enemySheet = enemy;
		// The drop controller sits on the combat controller's own object. The buttons menu sits on
		// the enemy sheet's button parent, so the combat buttons live inside the enemy window.
		combat.dropController = go.AddComponent<DropController>();
		combat.CombatButtons = enemy.ButtonParent.AddComponent<CombatButtonsMenu>();
		combat.CombatButtons.Buttons = new UnityObjectSet();
		// The set keys are fight, luck and run, while the objects themselves are named Attack,
		// Test Luck and Escape.
		combat.CombatButtons.Buttons["fight"] = CombatButton("Attack", enemy.ButtonParent.transform, combat.PlayerAttackAction);
		combat.CombatButtons.Buttons["luck"] = CombatButton("Test Luck", enemy.ButtonParent.transform, combat.CombatLuck);
		combat.CombatButtons.Buttons["run"] = CombatButton("Escape", enemy.ButtonParent.transform, combat.CombatEscape);
		GameObject ui = Node("Combat UI", canvas);
		ui.AddComponent<TweenAnchoredItem>();
		combat.Combat_UI = ui.AddComponent<CombatUI>();
	}

	static GameObject CombatButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
	{
		Button b = Button(name, parent, name, onClick);
		// The private button field of UIButton is pointed, through reflection, at the Button on
		// the same object.
		Field(b.gameObject.AddComponent<UIButton>(), "button", b);
		return b.gameObject;
	}

	static void BookmarkList(Transform canvas)
	{
		Transform window;
		TweeningPanel panel = Panel("Bookmark List", canvas, out window);
		// Like the sheet, the bookmark list's exit answers UI HideAll. It has no event toggle, so
		// it is opened and closed only through its Toggle.
		panel.Exit.UITriggers = EventFlag.UI.HideAll;
		BookmarkListDisplay list = panel.gameObject.AddComponent<BookmarkListDisplay>();
		list.tweener = panel;
		list.container = window;
		Label("Bookmarks Title", window, "Bookmarks");
		// The note is a legacy UI Text with LocalisedText, unlike the TMP labels used elsewhere.
		list.note = OldLabel("Bookmarks Note", window).gameObject.AddComponent<LocalisedText>();
		Button("Close Bookmarks", window, "Close", panel.Toggle);

		// The row prefab is a parentless 600x80 object whose Button calls its BookmarkItemDisplay.
		// It is both registered and assigned to the list directly.
		GameObject item = Node("Bookmark", null, 600, 80);
		item.AddComponent<Image>();
		BookmarkItemDisplay display = item.AddComponent<BookmarkItemDisplay>();
		display.label = Label("Label", item.transform, string.Empty, 600, 80);
		item.AddComponent<Button>().onClick.AddListener(display.OnClick);
		Host.RegisterPrefab("Prefabs/BookmarkItem", item);
		list.bookmarkPrefab = item;

		// This button and Close both call Toggle, so either one flips the same panel.
		Button("Bookmarks", canvas, "Bookmarks", panel.Toggle);
	}
}
