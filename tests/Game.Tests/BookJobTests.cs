/*
 * Drives the game through console commands as a player would: it jumps to sections of the sample
 * book, then checks which links open after each roll and what the inventory holds. Every test
 * starts a fresh program in a temporary directory and reseeds the dice. The roll it reads back
 * from the screen decides which side of each assertion applies.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The jobs of the book model, through the program as the player starts it. The books come from the
// store stand-in named by BB_STORE_URL, as .ci/run serves it.
public class BookJobTests
{
	static Character Hero => BBGameController.instance.character;

	/// <summary>
	/// The seed is set after the book has opened, so the dice that follow depend on it alone and
	/// not on whatever opening drew.
	/// </summary>
	static string Open(int seed)
	{
		Store.Up();
		Program.Start(Directory.CreateTempSubdirectory().FullName);
		string screen = Greyhill.Open();
		Random.InitState(seed);
		return screen;
	}

	// The console's jumpto, for a section the dice would take long to reach.
	static string Jump(int section)
	{
		BBMasterLayout.instance.jumpToSection(section);
		return Program.Run("wait 2");
	}

	static string Click(string what) => Program.Run("click " + what);

	/// <summary>
	/// Reads the first "You rolled N" on the screen; on a screen without one, int.Parse throws and
	/// the test fails.
	/// </summary>
	static int Rolled(string screen) => int.Parse(Regex.Match(screen, @"You rolled (\d+)").Groups[1].Value);

	static void Shows(string screen, string link, bool open)
	{
		// An open link's line ends right after its bracket, and a disabled one ends with "
		// (disabled)".
		Assert.Contains("[Link: " + link + "]" + (open ? "\n" : " (disabled)"), screen);
	}

	[Fact]
	public void EachKindOfRollLinkResolvesFromTheDice()
	{
		Open(2);
		Hero.pickupItemWithID("Skill", 8);
		Hero.pickupItemWithID("Stamina", 18);
		Hero.pickupItemWithID("Luck", 9);

		Jump(2);
		// With Skill 8, a roll of 8 or less opens 3 and a higher roll opens 4; either way the
		// skill test is disabled afterwards.
		int roll = Rolled(Click("Link: Test your Skill"));
		string screen = Click("Continue");
		Shows(screen, "Test your Skill", false);
		Shows(screen, "turn to 3", roll <= 8);
		Shows(screen, "turn to 4", roll > 8);

		Jump(4);
		int stamina = Hero.InventoryItemQuantity("Stamina");
		roll = Rolled(Click("Link: Roll one die"));
		screen = Click("Continue");
		Assert.Equal(stamina - roll, Hero.InventoryItemQuantity("Stamina"));
		Shows(screen, "turn to 5", true);
		Shows(screen, "turn to 11", false);

		Jump(8);
		bool found = Click("Link: Search the rubble").Contains("You find two gold pieces among the stones.");
		Click("Continue");
		// A find adds two gold pieces, so Gold is 7 rather than 5, and the rubble count lies in
		// 4..6 rather than 1..3.
		Assert.Equal(found ? 7 : 5, Hero.InventoryItemQuantity("Gold"));
		Assert.InRange(Hero.InventoryItemQuantity("rubble"), found ? 4 : 1, found ? 6 : 3);
		Assert.Contains("Roll the dice to see how you fare.", Click("Link: Test your Skill"));
		roll = Rolled(Click("Roll"));
		screen = Click("Continue");
		Shows(screen, "turn to 9", roll <= 8);
		Shows(screen, "turn to 10", roll > 8);

		Jump(10);
		roll = Rolled(Click("Link: Roll two dice"));
		screen = Click("Continue");
		// The two-dice total is kept as bladeRoll: 6 or less leads to 11, 7 or more to 9.
		Assert.Equal(roll, Hero.InventoryItemQuantity("bladeRoll"));
		Shows(screen, "turn to 11", roll <= 6);
		Shows(screen, "turn to 9", roll >= 7);

		// The wall of section 3 costs a Stamina point, and its luck test a Luck point.
		stamina = Hero.InventoryItemQuantity("Stamina");
		Jump(3);
		Assert.Equal(stamina - 1, Hero.InventoryItemQuantity("Stamina"));
		roll = Rolled(Click("Link: Test your Luck"));
		screen = Click("Continue");
		Shows(screen, "turn to 5", roll <= 9);
		Shows(screen, "turn to 4", roll > 9);
		Assert.Equal(8, Hero.InventoryItemQuantity("Luck"));
	}

	[Fact]
	public void PedlarsScriptPaysOutAndTheDoorRiddleResolves()
	{
		Open(4);
		Hero.pickupItemWithID("Luck", 9);
		Hero.pickupItemWithID("Rope", 1);
		Hero.pickupItemWithID("Gold", 3);
		string screen = Jump(6);
		// Section 6 takes the Rope and raises Gold from 3 to 5.
		Assert.Equal(5, Hero.InventoryItemQuantity("Gold"));
		Assert.False(Hero.carryingItem("Rope"));
		Shows(screen, "turn to 7", false);

		Hero.pickupItemWithID("SilverKey", 1);
		Jump(7);
		Assert.False(Hero.carryingItem("SilverKey"));
		Click("Link: Answer the riddle");
		Program.Run("type Input lamp");
		// A wrong answer shows the retry text, and the riddle can then be opened and answered
		// again.
		Assert.Contains("That is not the answer. Try again.", Click("Popup Button 1"));
		Click("Popup Button 1");
		Assert.Contains("Your lantern makes me.", Click("Link: Answer the riddle"));
		Program.Run("type Input Shadow");
		Assert.Contains("That is the answer.", Click("Popup Button 1"));
		screen = Click("Popup Button 1");
		Assert.Equal(2, Hero.InventoryItemQuantity("doorRiddlePASS"));
		Shows(screen, "turn to 9", true);
		Shows(screen, "turn to 8", false);
	}
}
