/*
 * Opens the sample book on a new data folder with a fixed random seed, rolls its stats and jumps
 * to a section. The tests then play fights, trades, bookmarks, page turns and popups through
 * Program.Run, reading the screen text it returns. Open returns the controller's character, so a
 * test can set stats before it acts. Fight, Round and FightLink drive or inspect the rat fight at
 * section 5. Temporary config entries and edits to the book's own records change one fight's rules
 * for a single test.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

// The game screens of the open sample book, through the start as a user works them.
public class GameScreensTests
{
	// A first run that opens the sample book and rolls the three stats, then turns to the section.
	static Character Open(int section)
	{
		Store.Up();
		Program.Start(Directory.CreateTempSubdirectory().FullName);
		// The seed is set before the book opens, so the stat rolls and dice that follow repeat
		// from run to run.
		UnityEngine.Random.InitState(7);
		Greyhill.Open();
		Greyhill.RollStats();
		BBMasterLayout.instance.jumpToSection(section);
		Program.Settle(1);
		return BBGameController.instance.character;
	}

	// Attacks until the fight's end shows.
	static string Fight()
	{
		string screen = Program.Run("click Link: Fight the rat");
		// At most 60 steps, so a fight that never ends fails the assertion instead of looping.
		// Attack is clicked whenever it shows; otherwise the test waits a second.
		for (int i = 0; i < 60 && !screen.Contains("[Popup Button 1]"); i++)
			screen = Program.Run(screen.Contains("[Attack]") ? "click Attack" : "wait 1");
		return screen;
	}

	[Fact]
	public void AFightWonOpensTheWinningLink()
	{
		Character character = Open(5);
		// A Skill of 20 so the fight is won.
		character.InventoryItem("Skill").resetQuantity(20);
		Assert.Contains("You have won the fight.", Fight());
		string page = Program.Run("click Continue");
		Assert.Contains("[Link: turn to 6]\n", page);
		// The losing link stays on the page but disabled, and the win is recorded as the
		// ratFightWIN item.
		Assert.Contains("[Link: turn to 11] (disabled)", page);
		Assert.True(character.carryingItem("ratFightWIN"));
	}

	// Clicks Attack and lets the round play out until a button shows again.
	static string Round(string click = "click Attack")
	{
		string screen = Program.Run(click);
		// Up to 20 one-second waits, until Attack or the popup's button shows again.
		for (int i = 0; i < 20 && !screen.Contains("[Attack]") && !screen.Contains("[Popup Button 1]"); i++)
			screen = Program.Run("wait 1");
		return screen;
	}

	static Hashtable FightLink()
	{
		// Returns the record of the section's first CombatLink, or null if it has none; tests edit
		// this table before clicking the link.
		foreach (StoryLink link in BBGameController.instance.section.links)
			if (link is CombatLink) return link.record;
		return null;
	}

	[Fact]
	public void ALuckTestAndARoundsConfigUpdateDoNotCountTwice()
	{
		Open(5).InventoryItem("Skill").resetQuantity(20);
		// Caps the fight at two rounds, adds a skill offset of 1 and an empty config update at
		// round 1. The offset appears as a temporary skill of 1, and after the luck test the fight
		// offers Attack instead of declaring neither side the victor.
		ConfigManager.instance.addTempConfigEntries(new Hashtable { { "ffcombat max round count", "2" }, { "ffplayer skill offset", "1" }, { "ffcombat config update round 1", "{}" } });
		Program.Run("click Link: Fight the rat");
		Assert.Contains("[Test Luck]", Round());
		Assert.Equal(1, CombatController.instance.playerSheet["skill"].tempstat);
		string screen = Round("click Test Luck");
		Assert.DoesNotContain("neither side the victor", screen);
		Assert.Contains("[Attack]", screen);
	}

	[Fact]
	public void PerTurnEffectsOfTheEnemyAndTheLinkEachWaitForTheirOutcome()
	{
		Open(5).InventoryItem("Skill").resetQuantity(20);
		// The enemy's per-turn effect is an outcome action, and the link's effect sends a popup
		// message. The round stops at that popup and shows no Attack through two seconds; only
		// dismissing the popup brings Attack back.
		BBGameController.instance.book.gameObjectWithID("CaveRat")["perturn"] = new Hashtable { { "type", "outcomeAction" } };
		FightLink()["perturn"] = new Hashtable { { "type", "SendMessage" }, { "message", "The rat squeals." }, { "delegate", "popup" } };
		Program.Run("click Link: Fight the rat");
		Assert.Contains("The rat squeals.", Round());
		Assert.DoesNotContain("[Attack]", Program.Run("wait 2"));
		Assert.Contains("[Attack]", Round("click Popup Button 1"));
	}

	[Fact]
	public void ARandomDropCompletesWhenItsPopupIsDismissed()
	{
		Open(5);
		// With choice false and the controller tag set to the drop controller, the link shows the
		// drop message instead of a fight. The link stays enabled until OK dismisses it.
		FightLink()["choice"] = "false";
		ConfigManager.instance.addTempConfigEntries(new Hashtable { { "combatControllerTag", "dropController" }, { "dropped random none", "You keep all you carry." }, { "dropped ok", "OK" } });
		Program.Run("click Link: Fight the rat");
		string screen = Program.Run("wait 1");
		Assert.Contains("You keep all you carry.", screen);
		Assert.Contains("[Link: Fight the rat]\n", screen);
		Assert.Contains("[Link: Fight the rat] (disabled)", Program.Run("click OK"));
	}

	[Fact]
	public void ARollWithoutARollMapThrowsTwoDiceForThePlayer()
	{
		Character character = Open(1);
		// Null for both arguments; five seconds later rollObject holds a two-dice total between 2
		// and 12.
		BBDiceThrower.instance.RollAndCompareOutcomes(null, null);
		Program.Run("wait 5");
		Assert.InRange(character.InventoryItemQuantity("rollObject"), 2, 12);
	}

	[Fact]
	public void AFightLostEndsTheAdventureAndTheBookOffersTheLastBookmark()
	{
		Character character = Open(5);
		// A bookmark at section 5 before the fight, which the ending later offers to go back to.
		Program.Run("click Place Bookmark");
		Program.Run("click OK");
		// Skill 0 and Stamina 2 so the rat wins, and Stamina ends at 0.
		character.InventoryItem("Skill").resetQuantity(0);
		character.InventoryItem("Stamina").resetQuantity(2);
		Assert.Contains("You have been defeated.", Fight());
		Assert.Contains("[Link: turn to 6] (disabled)", Program.Run("click Continue"));
		Assert.Equal(0, character.InventoryItemQuantity("Stamina"));
		Program.Run("click Link: turn to 11");
		// Section 11's ending link returns to the library with the character dead.
		Assert.Contains("[Book] The Lamp of Greyhill", Program.Run("click Link: Your adventure ends here."));
		Assert.True(BBGameController.instance.character.isDead());

		Program.Run("click Kindle the lamp");
		// For a dead character, the second tap asks whether to go back to the last bookmark or
		// start again.
		string choice = Program.Run("click Kindle the lamp");
		Assert.Contains("Your adventure is over. Go back to your last bookmark, or start again?", choice);
		string page = Program.Run("click Last bookmark");
		Assert.Contains("[Link: Fight the rat]\n", page);
		// Loading the bookmark brings back section 5 and a living character.
		Assert.False(BBGameController.instance.character.isDead());
		Assert.Equal(5, BBGameController.instance.character.currentSectionID);
	}

	[Fact]
	public void TheAdventureSheetShowsStatsAndItemsAndUsingBreadHeals()
	{
		Character character = Open(6);
		Program.Run("click Link: Take the bread");
		character.pickupItemWithID("Lantern", 1);
		// A portrait item added directly; its sprite name, portrait3, becomes the sheet's profile
		// picture.
		character.pickupItem(new BBInventoryItem("Portrait", "characterSprite", "portrait3", 1, 0));
		Program.Run("click Take it");
		int stamina = character.InventoryItemQuantity("Stamina");
		string sheet = Program.Run("click Adventure Sheet");
		Assert.Equal("portrait3", (Object.FindObjectOfType(typeof(AdventureSheet)) as AdventureSheet).ProfilePic.sprite.name);
		Assert.Contains("Stamina\n" + stamina + "\n", sheet);
		// The lantern appears in the backpack disabled, while the bread under provisions can be
		// used.
		Assert.Contains("Backpack\n[Inventory Item(Clone)] Hand Lantern (disabled)\n", sheet);
		Assert.Contains("Provisions\n[Inventory Item(Clone)] Travel Bread\n", sheet);
		Assert.Contains("Use Travel Bread?", Program.Run("click Travel Bread"));
		sheet = Program.Run("click Use");
		// The bread adds 4 Stamina and is gone from the sheet afterwards.
		Assert.Equal(stamina + 4, character.InventoryItemQuantity("Stamina"));
		Assert.Contains("Stamina\n" + (stamina + 4) + "\n", sheet);
		Assert.DoesNotContain("Travel Bread", sheet);
	}

	// The book opened again has a new sheet: a tap on it before the sheet's own setup builds it.
	[Fact]
	public void TheSheetOfABookOpenedAgainIsBuiltForAnEarlyTap()
	{
		Open(6);
		Program.Run("click Menu");
		Program.Run("click Kindle the lamp");
		Host.Click("Kindle the lamp");
		AdventureSheet sheet = null;
		// Steps one frame at a time, up to 600, until the new sheet exists. Two more frames
		// follow, and then the tap on the sheet must find its Stats already built.
		for (int i = 0; i < 600 && sheet == null; i++, Host.Step(1))
			sheet = Object.FindObjectOfType(typeof(AdventureSheet)) as AdventureSheet;
		Host.Step(2);
		Host.Click("Adventure Sheet");
		Assert.NotNull(sheet.Stats);
	}

	[Fact]
	public void TheKeyIsBoughtForTheGoldChosenInTheTrade()
	{
		Character character = Open(6);
		int gold = character.InventoryItemQuantity("Gold");
		string trade = Program.Run("click Link: Buy the key");
		// The trade starts at 1 gold for 1 key, and each Give More raises both by one, so two
		// clicks show 3 and 3.
		Assert.Contains("You hold " + gold + " Gold Pieces. Trade for 1 Silver Key?", trade);
		Assert.Contains("Gold Pieces\n1\n", trade);
		Assert.Contains("Silver Key\n1\n", trade);
		Program.Run("click Trade Give More");
		trade = Program.Run("click Trade Give More");
		Assert.Contains("Gold Pieces\n3\n", trade);
		Assert.Contains("Silver Key\n3\n", trade);
		// Button 2 declines. Reopening resets the trade to 1 for 1, and Button 1 accepts it,
		// taking 1 gold and leading to the turn to 7 link.
		Program.Run("click Popup Button 2");
		trade = Program.Run("click Link: Buy the key");
		Assert.Contains("Gold Pieces\n1\n", trade);
		Assert.Contains("Silver Key\n1\n", trade);
		Assert.Contains("[Link: turn to 7]\n", Program.Run("click Popup Button 1"));
		Assert.Equal(gold - 1, character.InventoryItemQuantity("Gold"));
		Assert.Equal(1, character.InventoryItemQuantity("SilverKey"));
	}

	[Fact]
	public void BackAfterALuckTestKeepsTheLuckPointSpent()
	{
		// Luck 12, so the test spends one point; going back from section 5 leaves Luck at 11 and
		// the test link disabled.
		Open(3).InventoryItem("Luck").resetQuantity(12);
		Program.Run("click Link: Test your Luck");
		Program.Run("click Continue");
		Program.Run("click Link: turn to 5");
		Program.Run("click Go Back");
		Assert.Contains("[Link: Test your Luck] (disabled)", Program.Run("click Popup Button 1"));
		Assert.Equal(11, BBGameController.instance.character.InventoryItemQuantity("Luck"));
	}

	[Fact]
	public void ABookmarkPlacedIsListedAndLoadedAndBackGoesOneStep()
	{
		Open(6);
		Assert.Contains("Your place is marked.", Program.Run("click Place Bookmark"));
		Program.Run("click OK");
		Program.Run("click Link: turn to 8");
		// Go Back asks first; Popup Button 1 confirms and returns to section 6.
		Assert.Contains("Go back one step?", Program.Run("click Go Back"));
		Assert.Contains("[Link: Buy the key]", Program.Run("click Popup Button 1"));
		Assert.Equal(6, BBGameController.instance.character.currentSectionID);

		Program.Run("click Link: turn to 8");
		string list = Program.Run("click Bookmarks");
		// The list names the marked section, and choosing it then Use loads section 6 again.
		Assert.Contains("[Bookmark(Clone)] Section 6", list);
		Program.Run("click Section 6");
		Assert.Contains("[Link: Buy the key]", Program.Run("click Use"));
		Assert.Equal(6, BBGameController.instance.character.currentSectionID);
	}

	// At a larger text size the gate's section runs onto a second page: a swipe to the left turns to it, one to the right back.
	[Fact]
	public void ASwipeTurnsTheLongSectionsPages()
	{
		Open(1);
		// Set before the turn to section 2, so that section is laid out at the larger size.
		Tin.Data.Set("Font Size", 40);
		Assert.DoesNotContain("[Link: turn to 4]", Program.Run("click Link: turn to 2"));
		// A drag from x 900 to 200 at the same height is a swipe to the left.
		string next = Program.Run("drag 900 1400 200 1400");
		Assert.Contains("[Link: turn to 4]", next);
		Assert.DoesNotContain("[Link: Test your Skill]", next);
		Assert.Contains("[Link: Test your Skill]", Program.Run("drag 200 1400 900 1400"));
		// A turn while the page is being refreshed leaves only the page turned to.
		PageTurner turner = SectionController.instance.currentPageTurner;
		// StartRefresh and TurnLeft run with no frame between them; two seconds later the first
		// page's link is gone.
		turner.StartRefresh();
		turner.TurnLeft();
		Assert.DoesNotContain("[Link: Test your Skill]", Program.Run("wait 2"));
	}

	// A book whose config lists no spacers lays its sections out; a style set twice opens one tag.
	[Fact]
	public void ABookWithoutSpacersLaysOutAndAStyleSetTwiceOpensOneTag()
	{
		Open(1);
		// Spacers set to null on the loaded book's data before the turn to section 2 lays it out.
		BBGameController.instance.book.bookData.Spacers = null;
		Assert.Contains("[Link: Test your Skill]", Program.Run("click Link: turn to 2"));
		Page page = SectionController.instance.currentPageTurner.ThisPage;
		// After Clear, the first italic opens <i>, the repeated italic adds nothing, and normal
		// closes the tag, leaving <i></i>.
		page.Clear();
		page.SetStyle("italic");
		page.SetStyle("italic");
		page.SetStyle("normal");
		Assert.Equal("<i></i>", page.ThisText.text);
	}

	// A popup button whose action opens the next popup leaves that one showing.
	[Fact]
	public void APopupOpenedByAPopupButtonStaysOpen()
	{
		Store.Up();
		Program.Start(Directory.CreateTempSubdirectory().FullName);
		// The first popup's button action opens the second popup, and the screen after the click
		// shows that second one.
		PopupPanel.PopupSingleButton("First", "Next", () => PopupPanel.PopupSingleButton("Second", "Done"));
		Assert.Contains("Second\n[Popup Button 1] Done", Program.Run("click Next"));
	}
}
