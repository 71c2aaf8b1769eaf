/*
 * Represents a combat link read from a story record, holding an optional zombie count, round
 * count, enemy IDs and proxies. It reports itself as combat rather than a simple roll, and
 * PickupLinkItem records the fight's result as roll items.
 */
using System.Collections;
using UnityEngine;

public class CombatLink : RollLink {

	public int zombieCount;
	public int roundCount;
	
	public ArrayList enemies = new ArrayList();
	public ArrayList proxies = new ArrayList();
	
	public CombatLink(Hashtable aRecord)	: base(aRecord) {
		
		if (aRecord ["zombieCount"] != null) {
			zombieCount = BBSystemHelper.intFromHashObject(aRecord ["zombieCount"]);
		}
		if (aRecord ["enemyID"] != null) {
			enemies.AddRange( aRecord ["enemyID"] as ArrayList );
		}
		if (aRecord ["proxies"] != null) {
			proxies.AddRange( aRecord ["proxies"] as ArrayList );
		}
		if (aRecord ["rounds"] != null) {
			roundCount = BBSystemHelper.intFromHashObject(aRecord["rounds"]);
		}
		
	}
	
	
	public override bool IsSimpleRoll ()
	{
		return false;
	}
	
	public override LinkType ActiveLinkType ()
	{
		return LinkType.COMBAT;
	}

	public void PickupLinkItem (bool didWin) {
		if (didWin) {
			PickupLinkItem("WIN");
		} else {
			PickupLinkItem("LOSE");

		}
	}

	/// <summary>
	/// Adds the link's roll item plus an outcome item named gameID plus suffix. Example: with
	/// gameID "fight3", a win adds "fight3" and "fight3WIN".
	/// </summary>
	public void PickupLinkItem (string suffix) {
		BBInventoryItem linkItem = new BBInventoryItem(gameID, "roll", gameID, 1, 0);
		BBGameController.instance.character.pickupItem(linkItem);

		string name = gameID + suffix;
		BBInventoryItem outcomeItem = new BBInventoryItem(name, "roll", name, 1, 0);
		BBGameController.instance.character.pickupItem(outcomeItem);
	}

}
