using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Tin.Editor.Tick;
using Xunit;

public class UiPartsTests
{
	static PopupLink Link(string record)
	{
		return (PopupLink)new BBSection(40, (ArrayList)BBJSONParser.JsonDecode("[" + record + "]"), null, true, false).links[0];
	}

	static string Quantities(TradePopup side)
	{
		return side.InQuantity.text + ":" + side.OutQuantity.text;
	}

	[Fact]
	public void TradeQuantitiesStayWithinWhatIsHeldAndTheBet()
	{
		var game = SaveTests.Game();
		game.character.pickupItemWithID("Gold", 3);
		var trade = Link(@"{""type"": ""trade"", ""link"": ""Swap"", ""style"": ""custom"", ""requiredID"": ""Gold"", ""requiredQty"": 1, ""purchasedID"": ""Bread"", ""purchasedQty"": 1, ""maxAllowed"": 0}");
		trade.DoPopup();
		for (int i = 0; i < 5; i++) Host.Click("Trade Give More");
		Assert.Equal("3:3", Quantities(PopupPanel.instance.Trader));
		for (int i = 0; i < 5; i++) Host.Click("Trade Give Less");
		Assert.Equal("0:0", Quantities(PopupPanel.instance.Trader));
		Host.Click("Trade Get More");
		Host.Click("Trade Get More");
		Assert.Equal("2:2", Quantities(PopupPanel.instance.Trader));

		PopupPanel.instance.Hide();
		game.character.pickupItemWithID("Gold", 7);
		var bet = Link(@"{""type"": ""trade"", ""link"": ""Wager"", ""style"": ""bet"", ""requiredID"": ""Gold"", ""requiredQty"": 2, ""purchasedID"": ""Gold"", ""maxBet"": ""4"", ""description"": ""Stake <Gold>.""}");
		bet.DoPopup();
		for (int i = 0; i < 6; i++) Host.Click("Bet Give More");
		Assert.Equal("4", PopupPanel.instance.Better.InQuantity.text);
		for (int i = 0; i < 6; i++) Host.Click("Bet Give Less");
		Assert.Equal("2", PopupPanel.instance.Better.InQuantity.text);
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
		inventory.Setup(new StatConfig { inventoryKey = "stamina gameID", maxKey = "max_Stamina", statColor = new Colour(Color.red) });
		Assert.Equal("14/20", inventory.value.text);
		Assert.Equal(Color.red, inventory.value.color);
		c.dropItemWithID("Stamina", 4);
		inventory.UpdateDisplay();
		Assert.Equal("10/20", inventory.value.text);

		// The combat panel: label from the config key, "/max" apart, text that is no number counts 0.
		var combat = Build.Node("Skill Stat", null).AddComponent<UIStat>();
		combat.Label = Build.Label("Label", combat.transform).gameObject.AddComponent<LocalisedTMP>();
		combat.Value = Build.Label("Value", combat.transform);
		combat.Max = Build.Label("Max", combat.transform);
		combat.Setup(new StatConfig { inventoryKey = "Skill", labelKey = "trade accept", statType = StatType.Skill, statColor = new Colour(Color.red, false) });
		combat.SetValue(7, 12);
		Assert.Equal(ConfigManager.instance.stringForKey("trade accept") + " 7 /12", combat.Label.GetComponent<TMPro.TextMeshProUGUI>().text + " " + combat.Value.text + " " + combat.Max.text);
		Assert.NotEqual(Color.red, combat.Value.color);
		combat.UpdateValueAsInt(-3);
		Assert.Equal(4, combat.value);
		combat.Value.text = "?";
		Assert.Equal(0, combat.value);

		// The adventure sheet: the stat before its bonus, and the bonus apart.
		var sheet = Build.Node("Sheet Stat", null).AddComponent<AdventureSheetStat>();
		sheet.Title = Build.Label("Title", sheet.transform).gameObject.AddComponent<LocalisedTMP>();
		sheet.Value = Build.Label("Value", sheet.transform);
		sheet.AddedValue = Build.Label("Added", sheet.transform);
		sheet.Setup(new Mercury.Book.InventoryLayout.StatConfig { inventoryKey = "Skill", maxKey = "", inventoryConfig = "trade accept" }, c);
		sheet.UpdateDisplay();
		Assert.Equal("9 +2", sheet.Value.text + " " + sheet.AddedValue.text);
	}

	[Fact]
	public void TheCombatPanelAddsEachSidesRolledDiceToItsSkill()
	{
		SaveTests.Game();
		var ui = Build.Node("Combat UI", null).AddComponent<CombatUI>();
		ui.Player = new StatValueGroup();
		ui.Enemy = new StatValueGroup();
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
		ui.Player["skill"].SetValue(8);
		ui.AttackRoutine(new[] { 6, 5 }, new[] { 1, 2 });
		Host.Step(120);
		Assert.Equal("19:8", ui.player_total + ":" + ui.enemy_total);
	}

	[Fact]
	public void AZombieFightWithFewerZombiesHidesTheRestOfAnEarlierOne()
	{
		SaveTests.Game();
		ConfigManager.instance.addTempConfigEntries(new Hashtable { { "zombieCombatImages", "zombie1.png" } });
		var zombies = Build.Node("Zombies", null).AddComponent<BBZombatZombiesController>();
		zombies.zombieParent = Build.Node("Grid", zombies.transform);
		for (int i = 0; i < 4; i++) Build.Node("Zombie", zombies.zombieParent.transform).AddComponent<BBZombatZombieImage>();
		zombies.zombieCount = 4;
		zombies.updateZombies();
		zombies.zombieCount = 2;
		zombies.updateZombies();
		int shown = 0;
		foreach (Transform zombie in zombies.zombieParent.transform) if (zombie.gameObject.activeSelf) shown++;
		Assert.Equal(2, shown);
	}
}
