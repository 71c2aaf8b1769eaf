/*
 * Drives the whole program through Program.Run text commands and checks the screen text that each
 * command returns. Each test first calls Store.Up, then starts the program on a new temporary data
 * folder, so no save carries over from another test. The first test takes a new player from the
 * library through the illustration download, the three stat rolls and a link to section 2, then
 * into the typed console. The other two tests try the typed console on its own and the older
 * console that the backquote key opens on a page.
 */
using System.IO;
using System.Linq;
using Xunit;

public class PlayerTests
{
	[Fact]
	public void FirstRunOpensTheFreeBookFollowsALinkAndAnswersTheConsole()
	{
		Store.Up();
		Program.Start(Directory.CreateTempSubdirectory().FullName);
		string library = Program.Run("screen");
		Assert.Contains("The Lamp of Greyhill", library);
		Assert.Contains("The Saltmarsh Toll", library);

		// The first click opens the book's preview and the second tries to read it. With no
		// illustrations on disk a popup offers them; OK starts the download, and wait 5 gives it
		// time to finish.
		Program.Run("click Kindle the lamp");
		Assert.Contains("illustrations are not downloaded", Program.Run("click Kindle the lamp"));
		Program.Run("click OK");
		Program.Run("wait 5");
		Program.Run("click Kindle the lamp");
		string section1 = Program.Run("click Kindle the lamp");
		Assert.Contains("has lost its light", section1);
		// The link to section 2 stays disabled until all three stats are rolled.
		Assert.Contains("[Link: turn to 2] (disabled)", section1);

		Character hero = BBGameController.instance.character;
		foreach (string stat in new[] { "Skill", "Stamina", "Luck" })
		{
			string rolled = Program.Run("click Link: Roll for " + stat);
			// The number shown on screen must match the inventory item named after the stat.
			Assert.Contains("your " + stat + " is " + hero.InventoryItemQuantity(stat) + ".", rolled);
			Program.Run("click Continue");
		}
		Assert.All(UnityEngine.Object.FindObjectsOfType<StoryLinkAction>(), l => Assert.InRange(l.transform.position.x, 40f, 1040f));
		Assert.InRange(hero.InventoryItemQuantity("Skill"), 7, 12);
		Assert.InRange(hero.InventoryItemQuantity("Stamina"), 14, 24);
		string section2 = Program.Run("click Link: turn to 2");
		Assert.Contains("five gold pieces", section2);
		Assert.DoesNotContain("has lost its light", section2);
		Assert.Contains("[Link: turn to 3] (disabled)", section2);
		Assert.Equal(2, hero.currentSectionID);
		Assert.Equal("gate", hero.mapPosition);
		Assert.Equal(new[] { 5, 1, 1, 1 }, new[] { "Gold", "Rope", "Lantern", "Sword" }.Select(hero.InventoryItemQuantity));

		// T+F1 opens the typed console. Typing help into its ConsoleInput field and sending it
		// with Return lists the echo command among the answers.
		Program.Run("key T+F1");
		Program.Run("type ConsoleInput help");
		Assert.Contains("echo: ", Program.Run("key Return"));
		Assert.Contains("The Lamp of Greyhill", Program.Run("click Menu"));
		Assert.Equal("bye", Program.Run("quit"));
	}

	[Fact]
	public void TheTypedConsoleAnswersFromTheStart()
	{
		Store.Up();
		Program.Start(Directory.CreateTempSubdirectory().FullName);
		Program.Run("key T+F1");
		Program.Run("type ConsoleInput nosuch");
		Assert.Contains("Unknown command 'nosuch'", Program.Run("key Return"));
		Program.Run("type ConsoleInput echo hi there");
		Assert.Contains("hi there", Program.Run("key Return"));
		Assert.DoesNotContain("[Console Close]", Program.Run("key T+F1"));
	}

	[Fact]
	public void TheBackquoteKeyOnAPageOpensTheOldConsoleAndCloseHidesIt()
	{
		Store.Up();
		Program.Start(Directory.CreateTempSubdirectory().FullName);
		Program.Run("click Read the Rules");
		Program.Run("text help");
		Assert.Contains(">_", Program.Run("key BackQuote"));
		Program.Run("text help");
		Assert.Contains("exit: this will close the console", Program.Run("key Return"));
		Program.Run("text echo 'hi there' you");
		// Echo drops the quotes and upper-cases its words, so 'hi there' you comes back as HI
		// THERE YOU.
		Assert.Contains("HI THERE YOU ", Program.Run("key Return"));
		Program.Run("text xyzzy");
		Assert.Contains("DO NOT UNDERSTAND: XYZZY", Program.Run("key Return"));
		// After q, the same Return no longer gets the not-understood answer, which shows the
		// console has closed.
		Program.Run("text q");
		Assert.DoesNotContain("DO NOT UNDERSTAND", Program.Run("key Return"));
	}
}
