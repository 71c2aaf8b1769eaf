/*
 * Each test starts the program on a new data folder and drives it with text commands through
 * Program.Run. The commands used here are click, type, text, key, drag, scroll and wait, and
 * Program.Run returns the screen's text, which the assertions search. Start must come first: it
 * clears the console permissions, may write a player record, and only then calls Program.Start.
 * Console opens the console with T+F1, types and submits a command, then closes it and returns the
 * screen shown after closing. State that lasts across steps lives in PlayerPrefs, the game
 * controller's instance and files under Host.PersistentDataPath.
 */
using System.Collections;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The other screens and tools (rules books, language, achievements, the ending, the section editor, gestures), through the start as a user works them.
public class ExtrasTests
{
	// A first run; the player's record may grant the console's debug commands among its permissions, as a tester's does.
	static void Start(bool debug = false)
	{
		Store.Up();
		// A new temporary folder on each call, so the run sees no files from an earlier test in
		// its data path.
		string data = Directory.CreateTempSubdirectory().FullName;
		// Cleared before each start, so a debug grant written for an earlier test does not carry
		// into this one.
		Tin.ConsoleControl.permissions.Clear();
		// The record is written before Program.Start reads the folder; the tests that use the
		// console's jumpto pass debug: true.
		if (debug) File.WriteAllText(Path.Combine(data, "player.json"), "{\"permissions\":[\"tester\",\"debug\"]}");
		Program.Start(data);
	}

	static string Console(string command)
	{
		// The same key opens the console here and closes it on the last line, so the screen
		// returned is the game's, not the console's.
		Program.Run("key T+F1");
		Program.Run("type ConsoleInput " + command);
		Program.Run("key Return");
		return Program.Run("key T+F1");
	}

	[Fact]
	public void TheRulesBookOpensOverTheGameAndResumeGoesBack()
	{
		Start();
		// Greyhill.Open returns the first section's screen; the rules book must hide this text and
		// Resume Game must bring it back.
		Assert.Contains("has lost its light", Greyhill.Open());
		string rules = Program.Run("click Rules Book");
		Assert.Contains("little book tells you how an adventure is read.", rules);
		Assert.DoesNotContain("has lost its light", rules);
		string game = Program.Run("click Resume Game");
		Assert.Contains("has lost its light", game);
		// Resume goes back to the same book by ID, not only to a screen with the same text.
		Assert.Equal("greyhill", BBGameController.instance.book.ID);
	}

	[Fact]
	public void TheNonGameBookOpensFromTheLibraryAndItsDifficultyLinkStoresTheChoice()
	{
		Start();
		// Opened from the library with no game book open, and the rules book becomes the
		// controller's current book.
		Assert.Contains("[Link: Choosing your difficulty]", Program.Run("click Read the Rules"));
		Assert.Equal("ffhub.rulebook", BBGameController.instance.book.ID);
		Program.Run("click Link: Choosing your difficulty");
		string page = Program.Run("click Link: Classic");
		// The chosen link's value is kept in PlayerPrefs under the character-creation difficulty
		// key.
		Assert.Equal("DifficultyLevelClassic", PlayerPrefs.GetString("BBCharacterCreateDifficulty"));
		Assert.Contains("a new adventure you may choose how hard it will be.", page);
	}

	[Fact]
	public void ChangingTheLanguageReloadsTheBookUnderItsLanguageName()
	{
		Start();
		Program.Run("click Read the Rules");
		// The library's book title stays English. The loaded rules book is renamed with the
		// language code as prefix, so ffhub.rulebook becomes fr_ffhub.rulebook, yet LoadedBooks
		// still keys it by its plain ID.
		Assert.Contains("The Lamp of Greyhill", Program.Run("click Francais"));
		Assert.Equal("fr", PlayerPrefs.GetString("au.com.privivel.language"));
		Assert.Equal("fr_ffhub.rulebook", BBGameController.LoadedBooks["ffhub.rulebook"].bookName);
		Assert.Contains("petit livre explique comment se lit une aventure.", Program.Run("click Read the Rules"));

		Program.Run("click English");
		Assert.Equal("en", PlayerPrefs.GetString("au.com.privivel.language"));
		Assert.Contains("little book tells you how an adventure is read.", Program.Run("click Read the Rules"));
	}

	[Fact]
	public void FrenchChosenInTheGameHoldsForTheRulesBookAndAfterARestart()
	{
		Start();
		Greyhill.Open();
		Program.Run("click Francais");
		Assert.Contains("petit livre explique", Program.Run("click Read the Rules"));
		// A restart on the same data path; the French chosen inside the game is still in force.
		Program.Start(Host.PersistentDataPath);
		Assert.Contains("petit livre explique", Program.Run("click Read the Rules"));
	}

	[Fact]
	public void AnAchievementIsRecordedWhenItsItemIsPickedUp()
	{
		Start(debug: true);
		Greyhill.Open();
		// Section 2 hands over the lantern. The Lantern achievement is stored as 1 in PlayerPrefs
		// and logged, while SilverKey gets no key at all.
		Assert.Contains("a hand lantern", Console("jumpto 2"));
		Assert.Equal(1, PlayerPrefs.GetInt("Lantern"));
		Assert.False(PlayerPrefs.HasKey("SilverKey"));
		Assert.Contains("Earned: Lantern", Host.Logs);
	}

	[Fact]
	public void VictoryEndsTheBookAutosavesAndGoesBackToTheLibrary()
	{
		Start(debug: true);
		Greyhill.Open();
		// Section 12 holds the victory link.
		Console("jumpto 12");
		string library = Program.Run("click Link: Return to Greyhill in triumph.");
		Assert.Contains("[Book] The Lamp of Greyhill", library);
		Assert.Contains("[Read the Rules]", library);
		// The autosaved greyhill bookmark holds section 12, and its inventory carries
		// BBCharacterIsDead even though the book was won.
		Hashtable saved = BBGameController.instance.Player.LoadBookmark("greyhill", null).character;
		Assert.Equal(12, System.Convert.ToInt32(saved["sectionID"]));
		Assert.True(((Hashtable)saved["inventory"]).ContainsKey("BBCharacterIsDead"));
	}

	[Fact]
	public void TheSectionEditorSplitsAChunkAtTheTypedNewLine()
	{
		Start();
		Program.Run("click Read the Rules");
		// The editor lists the section's text chunks as numbered text areas, and TextArea2 starts
		// with 'Read on about: '.
		Assert.Contains("{TextArea2} Read on about: ", Program.Run("click Edit Section"));
		Program.Run("click TextArea2");
		Program.Run("text A new first line");
		Program.Run("key Return");
		// After a frame the split shows: the typed line becomes TextArea2 and the old chunk moves
		// down to TextArea3.
		string editor = Program.Run("wait 1");
		Assert.Contains("{TextArea2} A new first line\n", editor);
		Assert.Contains("{TextArea3} Read on about: \n", editor);

		// Closing and reopening the editor; the second split pushes the old chunk on to TextArea4,
		// with TextArea5 after it.
		Program.Run("click Edit Section");
		Program.Run("click Edit Section");
		Program.Run("click TextArea3");
		Program.Run("text A second line");
		Program.Run("key Return");
		editor = Program.Run("wait 1");
		Assert.Contains("{TextArea2} A new first line\n{TextArea3} A second line\n{TextArea4} Read on about: \n{TextArea5}", editor);
		// Closing the editor shows the page with both typed lines.
		string page = Program.Run("click Edit Section");
		Assert.Contains("A new first line", page);
		Assert.Contains("A second line", page);
	}

	[Fact]
	public void TheSectionEditorSavesItsEditIntoTheBookWhenItCloses()
	{
		Start();
		Program.Run("click Read the Rules");
		Program.Run("click Edit Section");
		// The typed text replaces the chunk's opening words, so 'Learn about:' runs straight into
		// the following 'Dice and rolls'.
		Program.Run("type TextArea2 Learn about:");
		Assert.Contains("Learn about:Dice and rolls", Program.Run("click Edit Section"));
		// Reopening shows the chunk stored as a JSON value, and the edit is also written to the
		// book's external text file in the data path.
		Assert.Contains("\"value\":\"Learn about:\"", Program.Run("click Edit Section"));
		Assert.Contains("Learn about:", File.ReadAllText(Path.Combine(Host.PersistentDataPath, "ffhub.rulebook00_external.txt")));
	}

	// Two labels on one font: each takes its own colour, and a scale of 1.2 shrinks to 0.2, not past zero.
	[Fact]
	public async Task ConfigTextMeshesKeepTheirOwnColourAndShrinkNoFurtherThanZero()
	{
		Start();
		Font font = new Font { material = new GameObject("Font").AddComponent<MeshRenderer>().material };
		FontController.instance.labelFont = font;
		TextMesh[] meshes = new TextMesh[2];
		for (int i = 0; i < 2; i++)
		{
			meshes[i] = new GameObject("Label").AddComponent<TextMesh>();
			meshes[i].font = font;
			meshes[i].transform.localScale = Vector3.one * 1.2f;
			BBConfigTextMesh label = meshes[i].gameObject.AddComponent<BBConfigTextMesh>();
			label.configKey = "popup_ok";
			label.textColor = i == 0 ? Color.red : Color.blue;
			label.maxWidth = 0.1f;
		}
		// The frame runs on another task with a ten-second limit, so a layout that never finishes
		// fails the test instead of hanging it.
		Task step = Task.Run(() => Host.Step());
		Assert.Same(step, await Task.WhenAny(step, Task.Delay(10000)));
		Assert.Equal(Color.red, meshes[0].color);
		// The shared font's material stays white: each colour lands on its own mesh, not on the
		// material both labels use.
		Assert.Equal(Color.white, font.material.color);
		Assert.Equal(0.2f, meshes[1].transform.localScale.x, 3);
	}

	[Fact]
	public void TheWheelZoomsTheMapAndADragPansIt()
	{
		Start();
		Greyhill.Open();
		Program.Run("click Map");
		Transform content = GameObject.Find("Map Content").transform;
		Program.Run("scroll 1.5");
		Assert.Equal(2.5f, content.localScale.x, 3);
		// The drag moves 200 pixels on each axis; divided by the scale of 2.5, that gives the 80
		// local units asserted below.
		Program.Run("drag 300 900 500 1100");
		// 200 pixels at scale 2.5: the map stays under the pointer.
		Assert.Equal(80f, content.localPosition.x, 3);
		Assert.Equal(80f, content.localPosition.y, 3);
	}

	[Fact]
	public void ATapOnThePageCentreShowsThePageButtonsAndARollHidesThem()
	{
		Start();
		Greyhill.Open();
		Transform bar = GameObject.Find("Page Buttons").transform;
		float parked = bar.position.y;
		// A drag that starts and ends at the same point, the screen centre (540, 960), counts as a
		// tap.
		Program.Run("drag 540 960 540 960");
		Program.Run("wait 1");
		// A second after the tap, the bar has risen 150 above its parked height.
		Assert.Equal(parked + 150f, bar.position.y, 3);
		// Starting a roll lowers the bar back to where it was parked.
		Program.Run("click Link: Roll for Skill");
		Program.Run("wait 1");
		Assert.Equal(parked, bar.position.y, 3);
	}
}
