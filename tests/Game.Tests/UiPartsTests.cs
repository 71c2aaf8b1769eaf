/*
 * Tests the game's interface parts by building each one in code, wiring its child labels, images
 * and buttons by hand, and checking the text, colour, scale or state it ends up with. Most tests
 * start from SaveTests.Game(), so a character and config exist before any part reads them. Popup
 * tests parse a one-record link through Link and drive it with Host.Click on named buttons,
 * reading back through PopupPanel.instance. Animated parts are advanced with Host.Step before
 * their results are checked.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Tin.Editor.Tick;
using Xunit;

public class UiPartsTests
{
	/// <summary>
	/// Wraps the single JSON record in brackets so it decodes as an ArrayList, builds a section
	/// from it and returns the section's first link, so the record must produce a link at index 0.
	/// </summary>
	static PopupLink Link(string record)
	{
		return (PopupLink)new BBSection(40, (ArrayList)BBJSONParser.JsonDecode("[" + record + "]"), null, true, false).links[0];
	}

	/// <summary>
	/// Reads both sides of a trade popup as "in:out", so one assertion checks that they move
	/// together.
	/// </summary>
	static string Quantities(TradePopup side)
	{
		return side.InQuantity.text + ":" + side.OutQuantity.text;
	}

	[Fact]
	public void TradeQuantitiesStayWithinWhatIsHeldAndTheBet()
	{
		var game = SaveTests.Game();
		game.character.pickupItemWithID("Gold", 3);
		// With 3 Gold held and a 1:1 rate, the give side should stop at 3, which also shows that a
		// maxAllowed of 0 does not cap the trade at zero.
		var trade = Link(@"{""type"": ""trade"", ""link"": ""Swap"", ""style"": ""custom"", ""requiredID"": ""Gold"", ""requiredQty"": 1, ""purchasedID"": ""Bread"", ""purchasedQty"": 1, ""maxAllowed"": 0}");
		trade.DoPopup();
		for (int i = 0; i < 5; i++) Host.Click("Trade Give More");
		Assert.Equal("3:3", Quantities(PopupPanel.instance.Trader));
		// Five clicks down from 3 pass zero, so this checks the floor of 0:0.
		for (int i = 0; i < 5; i++) Host.Click("Trade Give Less");
		Assert.Equal("0:0", Quantities(PopupPanel.instance.Trader));
		// Raising the get side also moves the give side at the 1:1 rate, so two clicks give 2:2.
		Host.Click("Trade Get More");
		Host.Click("Trade Get More");
		Assert.Equal("2:2", Quantities(PopupPanel.instance.Trader));

		// The trade popup is hidden before the bet is opened on the same panel.
		PopupPanel.instance.Hide();
		// The character now holds 10 Gold, more than the maxBet of 4.
		game.character.pickupItemWithID("Gold", 7);
		var bet = Link(@"{""type"": ""trade"", ""link"": ""Wager"", ""style"": ""bet"", ""requiredID"": ""Gold"", ""requiredQty"": 2, ""purchasedID"": ""Gold"", ""maxBet"": ""4"", ""description"": ""Stake <Gold>.""}");
		bet.DoPopup();
		for (int i = 0; i < 6; i++) Host.Click("Bet Give More");
		// The cap here comes from maxBet, not from the 10 Gold held.
		Assert.Equal("4", PopupPanel.instance.Better.InQuantity.text);
		for (int i = 0; i < 6; i++) Host.Click("Bet Give Less");
		// Lowering stops at the requiredQty of 2, not at zero.
		Assert.Equal("2", PopupPanel.instance.Better.InQuantity.text);
	}

	[Fact]
	public void AnOlderImageManagerGoingLeavesTheNewerActive()
	{
		var older = Build.Node("Old Images", null).AddComponent<ImageManager>();
		var newer = Build.Node("Images", null).AddComponent<ImageManager>();
		// Only the older manager is destroyed, so activeInstance must still point at the newer one
		// that registered after it.
		Object.DestroyImmediate(older.gameObject);
		Assert.Same(newer, ImageManager.activeInstance);
	}

	[Fact]
	public void StatsShowTheirConfiguredItemMaxColourAndBonus()
	{
		var game = SaveTests.Game();
		var c = game.character;
		c.pickupItemWithID("Stamina", 14);
		c.pickupItemWithID("max_Stamina", 20);
		c.pickupItemWithID("Skill", 9);
		c.pickupItem(new BBInventoryItem(new Hashtable { { "gameID", "Blade" }, { "type", "melee" }, { "quantity", 1 }, { "stats", new Hashtable { { "Skill", 2 } } } }));
		c.refreshStats();

		// The inventory page: the key names the config entry holding the item ID.
		var inventory = Build.Node("Stamina Stat", null).AddComponent<InventoryStat>();
		inventory.value = Build.OldLabel("Value", inventory.transform);
		// The value shows item over max as "14/20" and takes the configured red colour.
		inventory.Setup(new StatConfig { inventoryKey = "stamina gameID", maxKey = "max_Stamina", statColor = new Colour(Color.red) });
		Assert.Equal("14/20", inventory.value.text);
		Assert.Equal(Color.red, inventory.value.color);
		c.dropItemWithID("Stamina", 4);
		// After 4 Stamina are dropped the label is read again only after UpdateDisplay, giving 10
		// over the unchanged 20.
		inventory.UpdateDisplay();
		Assert.Equal("10/20", inventory.value.text);

		// The combat panel: label from the config key, "/max" apart, text that is no number counts 0.
		var combat = Build.Node("Skill Stat", null).AddComponent<UIStat>();
		combat.Label = Build.Label("Label", combat.transform).gameObject.AddComponent<LocalisedTMP>();
		combat.Value = Build.Label("Value", combat.transform);
		combat.Max = Build.Label("Max", combat.transform);
		// The colour is built with its flag set to false, and the assertion below shows that the
		// red is then not applied to the value.
		combat.Setup(new StatConfig { inventoryKey = "Skill", labelKey = "trade accept", statType = StatType.Skill, statColor = new Colour(Color.red, false) });
		combat.SetValue(7, 12);
		// The expected string joins the localised label for the key, the value 7 and the max as
		// "/12".
		Assert.Equal(ConfigManager.instance.stringForKey("trade accept") + " 7 /12", combat.Label.GetComponent<TMPro.TextMeshProUGUI>().text + " " + combat.Value.text + " " + combat.Max.text);
		Assert.NotEqual(Color.red, combat.Value.color);
		// A delta of -3 on the shown 7 leaves 4.
		combat.UpdateValueAsInt(-3);
		Assert.Equal(4, combat.value);
		combat.Value.text = "?";
		Assert.Equal(0, combat.value);

		// The adventure sheet: the stat before its bonus, and the bonus apart.
		var sheet = Build.Node("Sheet Stat", null).AddComponent<AdventureSheetStat>();
		sheet.Title = Build.Label("Title", sheet.transform).gameObject.AddComponent<LocalisedTMP>();
		sheet.Value = Build.Label("Value", sheet.transform);
		sheet.AddedValue = Build.Label("Added", sheet.transform);
		// Skill is 9 as picked up, and the Blade's stats add 2 once refreshStats has run, so the
		// sheet shows the base and the bonus apart as "9 +2".
		sheet.Setup(new Mercury.Book.InventoryLayout.StatConfig { inventoryKey = "Skill", maxKey = "", inventoryConfig = "trade accept" }, c);
		sheet.UpdateDisplay();
		Assert.Equal("9 +2", sheet.Value.text + " " + sheet.AddedValue.text);
	}

	// A list emptied by a stash drops its rows and shows its empty message.
	[Fact]
	public void AnInventoryListEmptiedShowsItsEmptyMessage()
	{
		// One Satchel of type "stash" is held, which the list filtered on "stash" should show as a
		// single row.
		var c = SaveTests.Game().character;
		c.pickupItem(new BBInventoryItem("Satchel", "stash", "Satchel", 2, 0));
		var list = Build.Node("Stash List", null).AddComponent<InventoryInfo>();
		list.info = Build.OldLabel("Info", list.transform);
		list.prefab = Build.Node("Row", null).AddComponent<InventoryElement>();
		list.prefab.label = Build.OldLabel("Label", list.prefab.transform);
		list.Setup(new[] { "stash" }, null, false, true);
		Assert.Single(list.elements);
		// While there are rows, the info label carrying the empty message stays hidden.
		Assert.False(list.info.gameObject.activeSelf);
		// Stashing clears the held stash item; the list only changes after UpdateDisplay.
		c.stash();
		list.UpdateDisplay();
		Assert.Empty(list.elements);
		Assert.True(list.info.gameObject.activeSelf);
	}

	// A riddle that hides its answer ends quietly at any guess and leaves popups free to close.
	[Fact]
	public void ARiddleThatHidesItsAnswerEndsAtAGuess()
	{
		Store.Up();
		Program.Start(System.IO.Directory.CreateTempSubdirectory().FullName);
		Greyhill.Open();
		Link(@"{""type"": ""riddle"", ""link"": ""Ask"", ""gameID"": ""quietRiddle"", ""riddleAnswers"": ""yes"", ""tags"": [""hide answer""]}").DoPopup();
		// A wrong guess is typed and the popup's button is clicked.
		Program.Run("type Input no");
		Program.Run("click Popup Button 1");
		// Even after the wrong guess, the character carries the riddle's gameID, and IgnoreHide
		// has been set back to false.
		Assert.True(BBGameController.instance.character.carryingItem("quietRiddle"));
		Assert.False(PopupPanel.IgnoreHide);
	}

	// Parts on their own: a combat button disabled by its flip comes back, the frame counter shows the average rate, the
	// spinning die's texture is repainted rather than piled up, a picture a little taller than wide but over the width
	// is fitted to the width, and a square picture is shown square.
	[Fact]
	public void PartsReenableCountRepaintAndFitAsShown()
	{
		SaveTests.Game();
		var b = Build.Button("Attack", null, "Attack");
		var ui = b.gameObject.AddComponent<UIButton>();
		ui.icon = Build.Image("Icon", b.transform);
		ui.disabledicon = Build.Image("Off", b.transform);
		Host.Step();
		// The button is disabled and given 40 steps before being enabled and given 40 more, so
		// both animations can finish before the check.
		ui.SetAnimatedEnable(false);
		Host.Step(40);
		ui.SetAnimatedEnable(true);
		Host.Step(40);
		Assert.True(b.interactable);

		var fps = Build.Add<TextMesh>("Fps", null).gameObject.AddComponent<BBFps>();
		fps.textMesh = fps.GetComponent<TextMesh>();
		Host.Step(40);
		// After 40 steps the counter shows its averaged rate with two decimals.
		Assert.Equal("x:60.00", fps.textMesh.text);

		var die = Build.Add<MeshRenderer>("Die", null);
		die.gameObject.AddComponent<BBDynamicTexture>();
		Host.Step();
		Texture first = die.material.mainTexture;
		Host.Step();
		// A null texture is accepted; otherwise the second step must reuse the first texture
		// object rather than create a new one.
		Assert.True(first == null || first == die.material.mainTexture);

		var picture = Build.Add<BoxCollider>("Picture", null).gameObject.AddComponent<BBInlineImage>();
		picture.imageRenderer = Build.Add<MeshRenderer>("Plate", picture.transform);
		picture.colourButton = Build.Add<BoxCollider>("Colour", picture.transform).gameObject;
		picture.zoomButton = Build.Node("Zoom", picture.transform);
		// The listed size of 400 by 410 is a little taller than wide, and the check below expects
		// the width to be fitted to 300.
		picture.listedImageSize = new Vector2(400, 410);
		picture.loadTexture();
		Assert.Equal(300f, picture.imageRenderer.transform.localScale.x, 3);

		var full = Build.Image("Full Screen", null).gameObject.AddComponent<FullScreenImage>();
		full.backgroundImage = full.GetComponent<Image>();
		full.targetImage = Build.Image("Sprite", full.transform);
		full.targetRaw = Build.RawImage("Picture", full.transform);
		full.targetRaw.gameObject.AddComponent<AspectRatioFitter>();
		Host.Step();
		// A 4 by 4 texture has an aspect of 4/4, so the fitter should be set to 1.
		full.Show(new Texture2D(4, 4));
		Assert.Equal(1f, full.targetRaw.GetComponent<AspectRatioFitter>().aspectRatio);
	}

	[Fact]
	public void TheCombatPanelAddsEachSidesRolledDiceToItsSkill()
	{
		SaveTests.Game();
		var ui = Build.Node("Combat UI", null).AddComponent<CombatUI>();
		ui.Player = new StatValueGroup();
		ui.Enemy = new StatValueGroup();
		// Each of the five stat keys gets a UIStat with a value label on both sides, so the panel
		// finds every entry it writes.
		foreach (string key in new[] { "skill", "dice", "total", "luck", "stamina" })
			foreach (StatValueGroup side in new[] { ui.Player, ui.Enemy })
			{
				side[key] = Build.Node(key, null).AddComponent<UIStat>();
				side[key].Value = Build.Label("Value", side[key].transform);
			}
		ui.Description = Build.Label("Description", ui.transform);
		ui.EnemyName = Build.OldLabel("Enemy", ui.transform);
		ui.PlayerDice = new[] { Build.Image("P1", ui.transform), Build.Image("P2", ui.transform) };
		ui.EnemyDice = new[] { Build.Image("E1", ui.transform), Build.Image("E2", ui.transform) };
		ui.UpdateEnemyStats(new Hashtable { { "name", "Rat" }, { "attackValue", 5 }, { "lifeValue", 5 } });
		// The player total should be skill 8 plus the dice 6 and 5, giving 19; the enemy's should
		// be attackValue 5 plus 1 and 2, giving 8.
		ui.Player["skill"].SetValue(8);
		ui.AttackRoutine(new[] { 6, 5 }, new[] { 1, 2 });
		// The attack runs as an animation, so 120 steps are taken before the totals are read.
		Host.Step(120);
		Assert.Equal("19:8", ui.player_total + ":" + ui.enemy_total);
	}

	[Fact]
	public void AZombieFightWithFewerZombiesHidesTheRestOfAnEarlierOne()
	{
		SaveTests.Game();
		// A temporary config entry supplies the zombie image before the controller reads it.
		ConfigManager.instance.addTempConfigEntries(new Hashtable { { "zombieCombatImages", "zombie1.png" } });
		var zombies = Build.Node("Zombies", null).AddComponent<BBZombatZombiesController>();
		zombies.zombieParent = Build.Node("Grid", zombies.transform);
		for (int i = 0; i < 4; i++) Build.Node("Zombie", zombies.zombieParent.transform).AddComponent<BBZombatZombieImage>();
		zombies.zombieCount = 4;
		// The first update shows all four zombies, and the second, with a count of 2, must hide
		// the other two.
		zombies.updateZombies();
		zombies.zombieCount = 2;
		zombies.updateZombies();
		int shown = 0;
		// Only children whose own active flag is set are counted.
		foreach (Transform zombie in zombies.zombieParent.transform) if (zombie.gameObject.activeSelf) shown++;
		Assert.Equal(2, shown);
	}
}
