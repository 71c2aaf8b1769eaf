/*
 * Checks that a character, bookmarks, purchases and settings are written to the data folder and
 * read back. Game builds a small free book, greyhill, straight into the controller: it starts at
 * section 1 and has no achievements, bundles or extra assets, and the character is then loaded for
 * it. Game(restart: true) starts the program again on the same Host.PersistentDataPath, so a test
 * can see only what was really stored. Turn pairs a section change with an autosave, as a page
 * does. Canon turns a character archive into text whose key order does not matter, so an archive
 * can be compared before and after a restart.
 */
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests
{
	// The program started on a data folder (a restart keeps the folder), with the sample book open in
	// its game controller as BBGameController opens a book.
	public static BBGameController Game(bool restart = false)
	{
		// A restart reuses the current data folder; any other call gets an empty temporary one.
		Program.Start(restart ? Host.PersistentDataPath : Directory.CreateTempSubdirectory().FullName);
		var game = BBGameController.instance;
		game.book = new Book("greyhill", true);
		game.book.bookData = ScriptableObject.CreateInstance<MercuryCloudBook>();
		game.book.bookData.ID = "greyhill";
		game.book.bookData.StartingSection = 1;
		game.book.bookData._InventoryLayout = game.InvLayout;
		game.book.bookData.Achievements = new AchievementController.Achievement[0];
		game.book.bookData.Bundles = new System.Collections.Generic.List<AssetBundleInfo>();
		game.book.bookData.OtherAssets = new Tin.Dictionaries.UnityObjectSet();
		game.book.bookData.Flags = BookFlags.FreeBook;
		game.BookIsLoaded = true;
		// The character is loaded only after the book is marked loaded, and is then pointed at the
		// same Book object.
		game.loadCharacter();
		game.character.book = game.book;
		return game;
	}

	// A move to another section as the page does it: the character changes, then the autosave.
	static void Turn(BBGameController game, int section)
	{
		game.changeSection(section);
		game.autoSave();
	}

	[Fact]
	public void ABookmarkIsRefusedWithoutTheRightAndPlacedWithIt()
	{
		var game = Game();
		// With unlimited bookmarks turned off and no debug permission, AddBookmark places nothing
		// and shows the "bookmarks empty" text.
		ConfigManager.instance.addBookConfigEntry("allowUnlimitedBookmarks", "NO");
		Turn(game, 1);
		var add = new GameObject("Bookmark").AddComponent<AddBookmark>();
		add.OnClick();
		Assert.Empty(BBGameController.CurrentBookmarkData.bookmarkNames());
		Assert.Equal(ConfigManager.instance.stringForKey("bookmarks empty"), PopupPanel.instance.contentsLabel.text);

		// The right kept in the player's record: the debug permission, read back after a restart.
		game.Player.AddPermission("debug");
		game = Game(restart: true);
		// The restarted program is given the same book config entry again before the second try.
		ConfigManager.instance.addBookConfigEntry("allowUnlimitedBookmarks", "NO");
		new GameObject("Ribbon").AddComponent<SectionController>().BookmarkTweener = new GameObject("Tweener").AddComponent<Tin.TweeningPanel>();
		add = new GameObject("Bookmark").AddComponent<AddBookmark>();
		add.OnClick();
		Assert.Single(BBGameController.CurrentBookmarkData.bookmarkNames());
		Assert.Equal(ConfigManager.instance.stringForKey("bookmark placed"), PopupPanel.instance.contentsLabel.text);
	}

	// The archive as JSON with its keys in order.
	static string Canon(object o)
	{
		// Hashtable keys are sorted and each value is made canonical in turn, while ArrayList
		// order is kept. Anything else is JSON-encoded, so {b:1, a:[2]} becomes {a:[2],b:1}.
		if (o is Hashtable h) return "{" + string.Join(",", h.Keys.Cast<string>().OrderBy(k => k).Select(k => k + ":" + Canon(h[k]))) + "}";
		if (o is ArrayList a) return "[" + string.Join(",", a.Cast<object>().Select(Canon)) + "]";
		return BBJSONParser.JsonEncode(o);
	}

	[Fact]
	public void ACharacterWithItemsStashesAndRouteSurvivesARestart()
	{
		var game = Game();
		var c = game.character;
		// Both turns below are autosaved after the CharacterFullyCreated item is held, as in the
		// other tests that check saved sections.
		c.pickupItemWithID("CharacterFullyCreated", 1);
		Turn(game, 1);
		Turn(game, 2);
		// The Satchel (type stash, quantity 2) and the Chest (type superStash) are picked up.
		// stash() and superStash() then move them out of the carried inventory, as the asserts
		// after the restart confirm.
		c.pickupItem(new BBInventoryItem("Satchel", "stash", "Satchel", 2, 0));
		c.pickupItem(new BBInventoryItem("Chest", "superStash", "Chest", 1, 0));
		c.stash();
		c.superStash();
		Turn(game, 5);
		Hashtable before = c.archiveRepresentation();

		game = Game(restart: true);
		c = game.character;
		// The whole archive must come back unchanged, including the 5 gold that section 2 gave.
		Assert.Equal(Canon(before), Canon(c.archiveRepresentation()));
		Assert.Equal(5, c.InventoryItemQuantity("Gold"));
		Assert.Equal(2, ((BBInventoryItem)c.stashedInventory["Satchel"]).quantity);
		Assert.True(c.superStashedInventory.ContainsKey("Chest"));
		Assert.False(c.carryingItem("Satchel"));
		// Map position 5 is recorded with section 2 as its way in.
		Assert.True(game.Player.HasVisitedMapPosition("greyhill", 5, out var entry, out var exit));
		Assert.Equal(new[] { 2 }, entry);

		// The route carries on from its last leg, and the reader is back where they were.
		game.loadCurrentCharacterSection();
		Assert.Equal(5, game.section.sectionID);
		Turn(game, 7);
		// The next move adds the leg from 5 to 7 at the end of mapList, so the saved route
		// continues.
		Assert.Equal(new Tin.IntPair(5, 7).Hash(), c.mapList.Last().Hash());
	}

	[Fact]
	public void GoingBackStepsOnceAndNotPastTheFirstSection()
	{
		var game = Game();
		game.character.pickupItemWithID("CharacterFullyCreated", 1);
		Turn(game, 1);
		// From the first section there is no step to go back to, and a popup says so.
		Assert.False(game.goBackOneStep());
		Assert.Equal("Could not step back!", PopupPanel.instance.contentsLabel.text);
		Assert.Equal(1, game.character.currentSectionID);

		Turn(game, 2);
		Assert.Equal(5, game.character.InventoryItemQuantity("Gold"));
		// Stepping back from section 2 to section 1 also undoes section 2's 5 gold. The autosave
		// bookmark now points at section 1, and a second step back fails.
		Assert.True(game.goBackOneStep());
		Assert.Equal(1, game.character.currentSectionID);
		Assert.False(game.character.carryingItem("Gold"));
		Assert.Equal(1, game.Player.LoadBookmark("greyhill", null).sectionID);
		Assert.False(game.goBackOneStep());
	}

	[Fact]
	public void APurchaseIsRecordedOnlyWhenItCompletes()
	{
		var game = Game();
		var locked = ScriptableObject.CreateInstance<MercuryCloudBook>();
		locked.ID = "saltmarsh";
		locked.GooglePlayProductID = "saltmarsh.book";
		// LoadedBooks is static. It is cleared here so only the locked book is known, and cleared
		// again at the end so later tests do not see it.
		BBGameController.LoadedBooks.Clear();
		BBGameController.LoadedBooks["saltmarsh"] = new Book("saltmarsh") { bookData = locked };
		var store = game.gameObject.AddComponent<IAPManager>();
		store.InitializePurchasing();
		// Two frames let the store initialise; after the buy, two more let it answer. A product
		// not marked as bought leaves the book locked.
		Host.Step(2);
		store.BuyProductID("saltmarsh.book");
		Host.Step(2);
		Assert.False(BBGameController.LoadedBooks["saltmarsh"].IsPurchased());

		// Once the host reports the product as bought, restoring records the purchase in the
		// player's data, where a restart still finds it.
		Host.MarkProductBought("saltmarsh.book");
		store.RestorePurchases();
		Host.Step(2);
		game = Game(restart: true);
		Assert.True(game.Player.HasPurchase("saltmarsh"));
		BBGameController.LoadedBooks.Clear();
	}

	[Fact]
	public void ADeadCharacterRestartsTheBookWithoutItsBookmarks()
	{
		var game = Game();
		game.character.pickupItemWithID("CharacterFullyCreated", 1);
		Turn(game, 1);
		Turn(game, 2);
		// A named bookmark at section 2, then a death at section 3 that is autosaved.
		BBGameController.CurrentBookmarkData.SaveCharacter(game.character, "greyhill");
		Turn(game, 3);
		game.character.die();
		game.autoSave();

		Assert.True(BBGameController.SetBookAndRun(game.book));
		// Opening the dead character's book shows a popup whose second button restarts the book.
		// That restart brings the character back to life at section 1, without section 2's gold
		// and with every bookmark gone.
		Program.Settle(1);
		Assert.Contains("[Popup Button 2] " + ConfigManager.instance.stringForKey("bookmark endgame restart"), Program.Run("screen"));
		Program.Run("click Popup Button 2");
		Assert.False(game.character.isDead());
		Assert.Equal(1, game.character.currentSectionID);
		Assert.False(game.character.carryingItem("Gold"));
		Assert.Empty(BBGameController.CurrentBookmarkData.bookmarkNames());
	}

	[Fact]
	public void FactoryResetClearsSavesPurchasesAndSettings()
	{
		var game = Game();
		Turn(game, 1);
		BBGameController.CurrentBookmarkData.SaveCharacter(game.character, "greyhill");
		game.Player.AddBookPurchase("saltmarsh");
		Tin.Data.Set("Font Size", 40);
		Tin.Data.SaveDataBlocks();

		// The reset asks first. Popup Button 1 must be there to confirm it, and two settle steps
		// let the reset finish before the purchase and the font size are checked.
		new GameObject("Factory Reset").AddComponent<BBFactoryResetAction>().OnClick();
		Program.Settle(1);
		Assert.DoesNotContain("nothing to click", Program.Run("click Popup Button 1"));
		Program.Settle(2);
		Assert.False(game.Player.HasPurchase("saltmarsh"));
		Assert.NotEqual(40, Tin.Data.Get<int>("Font Size"));

		// After a restart the save, the purchase and the font size of 40 are still gone, so the
		// reset reached the disk too.
		game = Game(restart: true);
		Assert.False(game.Player.HasPurchase("saltmarsh"));
		Assert.Null(game.Player.LoadBookmark("greyhill", null));
		Assert.Empty(BBGameController.CurrentBookmarkData.bookmarkNames());
		Assert.NotEqual(40, Tin.Data.Get<int>("Font Size"));
	}

	// Old saves rescued from the older engine: the autosave and each named bookmark keep their own place, and a roll stays a roll.
	[Fact]
	public void RescuedOldSavesKeepTheirBookmarksAndRolls()
	{
		var game = Game();
		// In the older format each top-level key is a bookmark. BBAutosaveBookmarkNameKey becomes
		// the autosave, read back with a null name. Tower is the same record with only "value":4
		// changed to 6; the "qty":3 field is untouched.
		string old = "{\"inventory\":[{\"gameID\":\"currentSectionID\",\"value\":4},{\"gameID\":\"ratRoll\",\"type\":\"roll\",\"qty\":3}],\"stashed\":[]}";
		game.createNewCharacterSaveFromRaw("{\"BBAutosaveBookmarkNameKey\":" + old + ",\"Tower\":" + old.Replace(":4", ":6") + "}");
		string id = BBGameController.bookWithName(BBGameController.GetBookPrefix()).ID;
		Assert.Equal(4, game.Player.LoadBookmark(id, null).sectionID);
		var tower = new Character(game.Player.LoadBookmark(id, "Tower").character);
		Assert.Equal(6, tower.currentSectionID);
		// The ratRoll item keeps its roll type through the rescue.
		Assert.Equal("roll", ((BBInventoryItem)tower.inventory["ratRoll"]).type);
	}

	[Fact]
	public void TheGameIsSavedWhenTheAppGoesToTheBackground()
	{
		var game = Game();
		game.character.pickupItemWithID("CharacterFullyCreated", 1);
		// The section change is not autosaved here, so only the pause can have saved section 3.
		game.changeSection(3);
		Host.ApplicationPause(true);
		Assert.Equal(3, Game(restart: true).character.currentSectionID);
	}

	// The rules book opens at its start each time, and Resume opens the bookmark it holds, here an older one of the game.
	[Fact]
	public void TheRulesBookStartsOverAndResumeOpensItsBookmark()
	{
		Store.Up();
		Program.Start(Directory.CreateTempSubdirectory().FullName);
		Greyhill.Open();
		var game = BBGameController.instance;
		// Autosave at section 1, before the stats are rolled and the player moves on to section 2.
		var mark = game.autoSave();
		Greyhill.RollStats();
		Program.Run("click Link: turn to 2");
		Program.Run("click Rules Book");
		Program.Run("click Link: Choosing your difficulty");
		Program.Run("click Resume Game");
		// Opening the rules book again shows its start, with the link that was already followed.
		Assert.Contains("[Link: Choosing your difficulty]", Program.Run("click Rules Book"));
		// With the older bookmark set, Resume returns to section 1 rather than section 2.
		game.ResumeGameBookmark = mark;
		Assert.Contains("has lost its light", Program.Run("click Resume Game"));
		Assert.Equal(1, game.character.currentSectionID);
	}
}
