/*
 * Starts the program on new data folders and checks options, resolution, map, gallery, library
 * shelves and popups through the screen text Program.Run returns. Two tests restart on
 * Host.PersistentDataPath to show that their choices persist. ToTheGate reaches section 2, so the
 * map has a visited location and the gallery an image. The scaled-map test builds a bare map from
 * Build.Node parts and calls AutoScale on it directly.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The menu screens from the start: options, map, gallery and popups.
public class MenuScreensTests
{
	// The sample book opened from the library and read to section 2, the gate: a map position and a plate.
	static void ToTheGate()
	{
		Store.Up();
		Program.Start(Directory.CreateTempSubdirectory().FullName);
		Greyhill.Open();
		Greyhill.RollStats();
		Program.Run("click Link: turn to 2");
	}

	[Fact]
	public void OptionsChosenOnTheScreenSurviveARestart()
	{
		Store.Up();
		Program.Start(Directory.CreateTempSubdirectory().FullName);
		string before = Program.Run("click Options");
		Assert.Contains("Modern", before);
		Assert.Contains("Tavern Tales", before);
		Assert.Contains("[Free Read] Free read: off", before);
		// The text size stays within its bounds.
		var size = (FontSizeControl)Object.FindObjectOfType(typeof(FontSizeControl));
		// Forty steps either way are more than the range holds, so the size stops at 48 going up
		// and 20 going down.
		for (int i = 0; i < 40; i++) size.PlusSize();
		Assert.Equal("48", size.sizeTMP.text);
		for (int i = 0; i < 40; i++) size.MinusSize();
		Assert.Equal("20", size.sizeTMP.text);
		// From 20, one Larger Text gives 21, the size read back after the restart.
		Program.Run("click Larger Text");
		Program.Run("click Next Font");
		Program.Run("click Next Ambience");
		Program.Run("click Free Read");
		Program.Run("click Quick Dice");
		OptionsMenu.instance.MusicSlider.value = 0.25f;
		Program.Run("click Player");
		Program.Run("click Next Portrait");
		Program.Run("type PlayerName Ada");
		// The quit comes before the restart on the same data path, which must bring every choice
		// back.
		Host.ApplicationQuit();
		// The settings are not kept as plain text.
		Assert.DoesNotContain(Directory.GetFiles(Host.PersistentDataPath, "*", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("Quick Dice"));

		Program.Start(Host.PersistentDataPath);
		Program.Run("click Options");
		string after = Program.Run("click General");
		// The two Next choices replaced Modern and Tavern Tales with Classic and Dark Forest.
		Assert.Contains("Classic", after);
		Assert.Contains("Dark Forest", after);
		Assert.Contains("[Free Read] Free read: on", after);
		Assert.Contains("[Quick Dice] Quick dice: on", after);
		Assert.Equal(21, FontController.GetFontSize());
		Assert.Equal(0.25f, OptionsMenu.instance.MusicSlider.value);
		// Next Portrait moved to portrait2 before the restart, and one more click after it gives
		// portrait3.
		Assert.Equal("portrait2", OptionsMenu.instance.Portrait.sprite.name);
		Assert.Contains("{PlayerName} Ada", Program.Run("click Player"));
		Program.Run("click Next Portrait");
		Assert.Equal("portrait3", OptionsMenu.instance.Portrait.sprite.name);
	}

	[Fact]
	public void TheResolutionChosenSurvivesARestart()
	{
		Store.Up();
		Program.Start(Directory.CreateTempSubdirectory().FullName);
		// Two steps down from 1920 x 1080 reach 1366 x 768. After the restart the stored choice is
		// shown and applied again.
		Assert.Contains("1920 x 1080 @ 60Hz\n[Lower Resolution] <", Program.Run("click Options"));
		Program.Run("click Lower Resolution");
		Assert.Contains("1366 x 768 @ 60Hz", Program.Run("click Lower Resolution"));
		Program.Run("click Apply Resolution");
		Assert.Equal(new Vector2(1366, 768), new Vector2(Screen.width, Screen.height));
		Host.ApplicationQuit();

		Program.Start(Host.PersistentDataPath);
		Assert.Contains("1366 x 768 @ 60Hz", Program.Run("click Options"));
		Program.Run("click Apply Resolution");
		Assert.Equal(new Vector2(1366, 768), new Vector2(Screen.width, Screen.height));
	}

	[Fact]
	public void TheMapShowsTheVisitedLocationsAndMarksTheCurrentOne()
	{
		ToTheGate();
		string map = Program.Run("click Map");
		// Only gate has been visited, so tunnel is not listed, and the marker sits at gate's
		// position.
		Assert.Contains("gate\nYou are here\n[Close Map] Close", map);
		Assert.DoesNotContain("tunnel", map);
		var locations = Object.FindObjectsOfType<MapLocation>();
		var here = GameObject.Find("You Are Here(Clone)");
		Assert.Equal(locations.Single(l => l.id == "gate").transform.position, here.transform.position);
		Assert.DoesNotContain("You are here", Program.Run("click Close Map"));
	}

	[Fact]
	public void AScaledMapFitsItsMarkersWithAMargin()
	{
		// A 1000 by 1400 panel with three 80-pixel markers at (100,300), (400,200) and (250,600).
		var panel = (RectTransform)Build.Node("Map Panel", null, 1000, 1400).transform;
		var map = Build.Node("Map", panel, 1000, 1400).AddComponent<Mercury.MercuryMap>();
		map.LocationParent = Build.Node("Locations", map.transform, 1000, 1400);
		map.LocationObjects = new Tin.Dictionaries.MonoSet();
		foreach (var at in new[] { new Vector2(100, 300), new Vector2(400, 200), new Vector2(250, 600) })
		{
			var location = Build.Node("Location", map.LocationParent.transform, 80, 80).AddComponent<MapLocation>();
			((RectTransform)location.transform).anchoredPosition = at;
			// Each marker is keyed by its x and also set as startingLocation, so the last one, at
			// 250, ends as the start.
			map.LocationObjects["at " + at.x] = map.startingLocation = location;
		}
		// AutoScale fits the panel to the markers' extent plus 20 on each side: x 100 to 400 gives
		// 80 to 420, and y 200 to 600 gives 180 to 620.
		map.AutoScale();
		Assert.Equal(new Vector2(80, 180), panel.offsetMin);
		Assert.Equal(new Vector2(420, 620), panel.offsetMax);
	}

	[Fact]
	public void TheGalleryShowsTheImagesSeenAndHidesTheOthers()
	{
		ToTheGate();
		string gallery = Program.Run("click View Gallery");
		// The seen image shows, and the unseen one is hidden behind a ?.
		Assert.Contains("[Gallery Image(Clone)]\n[Gallery Image(Clone)] ?\n", gallery);
		Assert.Contains("[Close Image] Close", Program.Run("click Gallery Image(Clone)"));
		Assert.NotNull(BBGameController.Gallery.fullscreen.texture);
	}

	[Fact]
	public void ARebuiltLibraryStillPacksItsBooksOntoShelves()
	{
		Store.Up();
		Program.Start(Directory.CreateTempSubdirectory().FullName);
		var creator = BookButtonCreator.instance;
		creator.ChangeStyle(1, true);
		// Turned wide, up to four books share a shelf.
		Screen.SetResolution(1920, 1080, true);
		Program.Run("wait 0.1");
		// Three books, all under one parent, so they share a single shelf.
		Assert.Equal(3, creator.bookobjs.Count);
		Assert.Single(creator.bookobjs.Values.Select(b => b.transform.parent).Distinct());
	}

	[Fact]
	public void APopupShowsItsTitleAndRunsTheChosenAction()
	{
		Store.Up();
		Program.Start(Directory.CreateTempSubdirectory().FullName);
		// The first tap selects the book; the second offers to buy it, with two buttons only.
		Program.Run("click The Saltmarsh Toll");
		string buy = Program.Run("click The Saltmarsh Toll");
		Assert.Contains("The Saltmarsh Toll\nBuy this book?\n[Popup Button 1] Buy\n[Popup Button 2] Not now", buy);
		Assert.DoesNotContain("Popup Button 3", buy);
		Assert.DoesNotContain("Buy this book?", Program.Run("click Not now"));

		// A fatal error popup shows the config's popup_ok label on its one button.
		PopupPanel.PopupError(PopupPanel.Severity.Fatal, "The book is broken.");
		Assert.Contains("The book is broken.\n[Popup Button 1] " + ConfigManager.Get<string>("popup_ok"), Program.Run("screen"));
		Assert.DoesNotContain("The book is broken.", Program.Run("click Popup Button 1"));

		Program.Run("click Options");
		Assert.Contains("Quit the game?\n[Popup Button 1] OK\n[Popup Button 2] Cancel", Program.Run("click Quit"));
		Assert.DoesNotContain("Quit the game?", Program.Run("click Cancel"));
		// Cancel leaves quit unrequested; the OK below requests it.
		Assert.False(Host.QuitRequested);
		Program.Run("click Quit");
		Program.Run("click OK");
		Assert.True(Host.QuitRequested);
	}
}
