using System.IO;
using UnityEngine;
using Xunit;

public class BookJobTests
{
	static string Open(int seed)
	{
		Program.Start(Directory.CreateTempSubdirectory().FullName);
		Random.InitState(seed);
		Program.Run("click The Lamp of Greyhill");
		Program.Run("click Read");
		return Program.Run("click Later");
	}

	static string Jump(int section)
	{
		BBMasterLayout.instance.jumpToSection(section);
		return Program.Run("wait 2");
	}

	[Fact]
	public void Scratch()
	{
		var log = new System.Text.StringBuilder();
		log.AppendLine(Open(1));
		var hero = BBGameController.instance.character;
		hero.pickupItemWithID("skill", 20);
		hero.pickupItemWithID("stamina", 20);
		log.AppendLine(Jump(5));
		var sk = BBGameController.instance.character.InventoryItem("skill");
		log.AppendLine("ITEM " + sk.quantity + " " + sk.preBonusQuantity + " " + sk.type + " keys " + string.Join(",", System.Linq.Enumerable.Select(BBGameController.instance.book.bookData._InventoryLayout.Stats, x => x.inventoryKey)));
		log.AppendLine("SAME " + (hero == BBGameController.instance.character) + " " + BBGameController.instance.character.InventoryItemQuantity("Skill"));
		foreach (string line in new[] { "click Link: Fight the rat", "click Attack", "wait 3", "click Attack", "wait 3", "click Attack", "wait 3", "click Attack", "wait 3", "click Continue", "wait 2" })
			log.AppendLine("> " + line + "\n" + Program.Run(line));
		log.AppendLine("WIN " + hero.InventoryItemQuantity("ratFightWIN") + " st " + hero.InventoryItemQuantity("stamina"));
		foreach (var e in Host.Exceptions) log.AppendLine("EXC " + e);
		File.WriteAllText("/tmp/booktests-scratch.txt", log.ToString());
	}
}
