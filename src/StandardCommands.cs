/*
 * Registers the console's standard commands with the parser: close, help, jump to a section,
 * override the book, and add or remove inventory items. Each command is a delegate stored under
 * one or more names, so its aliases share one action. The inventory commands change the character
 * and refresh its stats. They then find the master layout by tag and call its rollDidComplete.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class StandardCommands : ConsoleCommands
{
	public StandardCommands ()
	{
	}
	
	public override void registerCommands()
	{		

		
		
		// Closing only posts BBSlideOutConsole, which ConsoleOpener answers by deactivating the
		// console object.
		Action<List<string>> close = delegate (List<string> args) {
			BBNotificationServer.instance.postNotification("BBSlideOutConsole");
		};
		
		// Names are registered in lower case because the parser lower-cases the first word before
		// lookup.
		commandParser.registerCommand("close",close);
		commandParser.registerCommand("exit",close);
		commandParser.registerCommand("quit",close);
		commandParser.registerCommand("q",close);
		
		// Help lists exit, turnto and pickup only.
		Action<List<string>> help = delegate (List<string> args) {
			commandParser.stdout.pushLine("exit: this will close the console");
			commandParser.stdout.pushLine("turnto <x>: turnto page");
			commandParser.stdout.pushLine("pickup <gameID> [<quantity>]: pickup the item quantity = 1 if left off");
		};
		
		commandParser.registerCommand("help",help);
		commandParser.registerCommand("h",help);
		
		// The wrappers adapt private methods to the Action<List<string>> that the parser stores.
		Action<List<string>> tt = delegate (List<string> args) {
			turnto(args) ;
		};
		
		commandParser.registerCommand("turnto",tt);
		commandParser.registerCommand("tt",tt);
		
		Action<List<string>> setbook = delegate (List<string> args) {
			setBook(args) ;
		};
		commandParser.registerCommand("setbook",setbook);
		
		Action<List<string>> pickup = delegate (List<string> args) {
			this.pickup(args);
		};
		
		commandParser.registerCommand("pickup",pickup);
		commandParser.registerCommand("pu",pickup);

		Action<List<string>> drop = delegate (List<string> args) {
			this.drop(args);
		};
		
		commandParser.registerCommand("drop",drop);
		commandParser.registerCommand("dr",drop);
		
		Action<List<string>> dropall = delegate (List<string> args) {
			this.dropAll(args);
		};
		
		commandParser.registerCommand("dropall",dropall);
		
	}
	
	private void turnto(List<string> args) {
		int sectionNumber = 0;
		// Needs exactly the command and one number: "TURNTO 12" jumps to section 12, while "TURNTO
		// X" prints the usage.
		if (args.Count != 2) {
			commandParser.stdout.pushLine("usage: turnto <sectionNumber>");
			return;
		}
		
		if (args.Count > 1) {
			if (!int.TryParse(args[1], out sectionNumber)) {
				commandParser.stdout.pushLine("usage: turnto <sectionNumber>");
				return;
			}
		}
		
		BBMasterLayout masterLayout = GameObject.FindGameObjectWithTag("masterLayout").GetComponent<BBMasterLayout>();
		// This check covers a tagged object that has no BBMasterLayout.
		if (masterLayout == null) {
			commandParser.stdout.pushLine("Cannot find the master layout object");
		} else {
			masterLayout.linkActionTo(sectionNumber);
		}

		// After the jump, the console closes by running close through the parser, which posts the
		// slide-out notification.
		commandParser.parseCommand("close");
		
		
		
	}
	

	
	private void setBook(List<string> args) {
		if (args.Count != 2) {
			commandParser.stdout.pushLine("usage: setBook <bookID>" );
			commandParser.stdout.pushLine("  example: setBook ga.templeofthespidergod");
			return;
		}
		
		// Stores the lower-cased ID in PlayerPrefs; nothing here reads it back.
		PlayerPrefs.SetString("mainbookOverrideBookID",args[1].ToLower());
	}
	
	private void pickup(List<string> args) {
		// Takes an ID and an optional quantity that defaults to 1: "PICKUP PESTADO 50" adds 50 of
		// "pestado".
		if (args.Count < 2 || args.Count > 3) {
			commandParser.stdout.pushLine("usage: pickup <gameID> [quantity]" );
			commandParser.stdout.pushLine("  example: pickup pestado 50" );
			commandParser.stdout.pushLine("  example: pickup healingPotion" );			
			return;
		}
		
		int quantity = 1;
		
		if (args.Count > 2) {
			// A quantity that is not a number prints the usage and changes nothing.
			if (!int.TryParse(args[2],out quantity)) {
				commandParser.stdout.pushLine("usage: pickup <gameID> [quantity]" );
				commandParser.stdout.pushLine("  example: pickup pestado 50" );
				commandParser.stdout.pushLine("  example: pickup healingPotion" );			
				
				return;
			}
		}
		Debug.Log ("pickup " + args[1]);
		// The ID is lower-cased because console input arrives upper-cased.
		BBGameController.instance.character.pickupItemWithID(args[1].ToLower(),quantity);
		BBGameController.instance.character.refreshStats();
		
		BBMasterLayout masterLayout = GameObject.FindGameObjectWithTag("masterLayout").GetComponent<BBMasterLayout>();
		if (masterLayout == null) {
			commandParser.stdout.pushLine("Cannot find the master layout object");
		} else {
			// Telling the layout the roll is complete follows the stats refresh.
			masterLayout.rollDidComplete();
		}
		

		return;
	}

	private void drop(List<string> args) {
		// Same argument rules as pickup: an ID and an optional quantity, 1 by default.
		if (args.Count < 2 || args.Count > 3) {
			commandParser.stdout.pushLine("usage: drop <gameID> [quantity]" );
			commandParser.stdout.pushLine("  example: drop pestado 50" );
			commandParser.stdout.pushLine("  example: drop healingPotion" );			
			return;
		}
		
		int quantity = 1;
		
		if (args.Count > 2) {
			if (!int.TryParse(args[2],out quantity)) {
				commandParser.stdout.pushLine("usage: drop <gameID> [quantity]" );
				commandParser.stdout.pushLine("  example: drop pestado 50" );
				commandParser.stdout.pushLine("  example: drop healingPotion" );			
				
				return;
			}
		}
		Debug.Log ("pickup " + args[1]);
		// Removes the given quantity by lower-cased ID, then refreshes stats.
		BBGameController.instance.character.dropItemWithID(args[1].ToLower(),quantity);
		BBGameController.instance.character.refreshStats();
		
		BBMasterLayout masterLayout = GameObject.FindGameObjectWithTag("masterLayout").GetComponent<BBMasterLayout>();
		if (masterLayout == null) {
			commandParser.stdout.pushLine("Cannot find the master layout object");
		} else {
			masterLayout.rollDidComplete();
		}
		
		
		return;
	}
	
	private void dropAll(List<string> args) {
		// Takes no arguments; any extra word prints the usage.
		if (args.Count > 1) {
			commandParser.stdout.pushLine("usage: dropall");
			return;
		}

		
		
		// Empties the whole inventory at once, not item by item.
		BBGameController.instance.character.inventory.Clear();
		BBGameController.instance.character.refreshStats();
		
		BBMasterLayout masterLayout = GameObject.FindGameObjectWithTag("masterLayout").GetComponent<BBMasterLayout>();
		if (masterLayout == null) {
			commandParser.stdout.pushLine("Cannot find the master layout object");
		} else {
			masterLayout.rollDidComplete();
		}
	}
	
}
