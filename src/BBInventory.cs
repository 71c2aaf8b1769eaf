/*
 * Models an inventory item that is built from a saved or book hash, refreshed from the book,
 * written back to a hash and turned into display text. It also provides helpers that list a
 * character's items in pickup order. The archive constructor and archiveRepresentation share keys,
 * so an item can be saved and rebuilt. ParseWithHash instead merges only the keys present, which
 * is how updateWithBook refreshes an existing item. Quantity is split across quantity,
 * bonusQuantity and preBonusQuantity, and listings are sorted by pickupOrder through
 * InventoryItemComparer.
 */
using System;
using System.Collections;
using UnityEngine;
using Mercury;

public class BBInventoryItem {

    /// <summary>
    /// Overwrites only the fields whose key is present and leaves the rest as they were, so book
    /// data can be layered over a saved item.
    /// </summary>
    private void ParseWithHash(Hashtable hash, bool force = false)
    {
        if (hash["gameID"] != null) gameID = hash["gameID"] as string;
        if (hash["type"] != null) type = hash["type"] as string;
        if (hash["name"] != null) name = hash["name"] as string;
        if (hash["icon"] != null) icon = hash["icon"] as string;
        if (hash["quantity"] != null) quantity = MercuryFilter.IntFromWorldValue(hash["quantity"]);
        if (hash["slots"] != null) slots = MercuryFilter.IntFromWorldValue(hash["slots"]);
        // The long key wins over the short one. Example: a hash with only "dice" = 2 sets
        // diceValue to 2, and a hash with neither key keeps the current value.
        if (hash["diceValue"] != null || hash["dice"] != null) diceValue = (hash["diceValue"] != null) ? MercuryFilter.IntFromWorldValue(hash["diceValue"]) : (hash["dice"] != null) ? MercuryFilter.IntFromWorldValue(hash["dice"]) : diceValue;
        if (hash["baseValue"] != null || hash["base"] != null) baseValue = (hash["baseValue"] != null) ? MercuryFilter.IntFromWorldValue(hash["baseValue"]) : (hash["base"] != null) ? MercuryFilter.IntFromWorldValue(hash["base"]) : baseValue;
        if (hash["pickupOrder"] != null) pickupOrder = MercuryFilter.IntFromWorldValue(hash["pickupOrder"]);
        if (hash["preBonusQuantity"] != null) preBonusQuantity = MercuryFilter.IntFromWorldValue(hash["preBonusQuantity"]);
        // A single action hash is wrapped in a one-element list and an ArrayList replaces the
        // field as is. Any other type leaves an empty list.
        if (hash["action"] != null)
        {
            action = new ArrayList();
            if (hash["action"] is Hashtable)
            {
                action.Add(hash["action"]);
            }
            else if (hash["action"] is ArrayList)
            {
                action = hash["action"] as ArrayList;
            }
        }
		if (hash ["scenarios"] != null) {
			usable_scenarios = hash ["scenarios"] as ArrayList;
		}

        if (hash["statID"] != null) statID = hash["statID"] as string;
        if (hash["bonusID"] != null) bonusID = MercuryFilter.ParseArray(hash["bonusID"]);
        if (hash["statID"] != null) statValue = MercuryFilter.IntFromWorldValue(hash["statValue"]);
        if (hash["bonusValue"] != null) bonusValue = MercuryFilter.ParseArray(hash["bonusValue"]);
        if (hash["tags"] != null) tags = MercuryFilter.ParseArray(hash["tags"]);
        if (hash["stats"] != null) stats = MercuryFilter.ParseHash(hash["stats"]);
        
    }

	/// <summary>
	/// Builds an item from a saved hash. A missing type becomes "hidden", a missing name falls back
	/// to gameID, and missing dice, base, pickupOrder and statValue become 0. A missing
	/// preBonusQuantity copies quantity, so the item starts with no bonus. bonusQuantity and
	/// equipped are not read and keep 0 and false.
	/// </summary>
	public BBInventoryItem (Hashtable archive) {
		gameID = archive ["gameID"] as string;
		type = (archive ["type"] != null) ? (archive ["type"] as string) : "hidden";
		name = (archive ["name"] != null) ? (archive ["name"] as string) : gameID;
		if (archive ["icon"] != null) {
			icon = archive ["icon"] as string;
		}
		quantity = MercuryFilter.IntFromWorldValue(archive ["quantity"]);
		slots = MercuryFilter.IntFromWorldValue(archive ["slots"]);
        diceValue = (archive["diceValue"] != null) ? MercuryFilter.IntFromWorldValue(archive["diceValue"]) : (archive["dice"] != null) ? MercuryFilter.IntFromWorldValue(archive["dice"]) : 0;
        baseValue = (archive["baseValue"] != null) ? MercuryFilter.IntFromWorldValue(archive["baseValue"]) : (archive["base"] != null) ? MercuryFilter.IntFromWorldValue(archive["base"]) : 0;
        pickupOrder = (archive["pickupOrder"] != null) ? MercuryFilter.IntFromWorldValue(archive["pickupOrder"]) : 0;
		preBonusQuantity = (archive ["preBonusQuantity"] != null) ? MercuryFilter.IntFromWorldValue(archive ["preBonusQuantity"]) : quantity;

		if (archive ["action"] != null) {

			action = new ArrayList ();
			if (archive ["action"] is Hashtable) {
				action.Add (archive ["action"]);
			} else if (archive ["action"] is ArrayList) {
				action = archive ["action"] as ArrayList;
			}
		}

        if (archive["stats"] != null) stats = MercuryFilter.ParseHash(archive["stats"]);
        usable_scenarios = (archive ["scenarios"] != null) ? (archive ["scenarios"] as ArrayList) : new ArrayList{"reading"};
        statID = (archive["statID"] != null) ? archive["statID"] as string : null;
        bonusID = (archive["bonusID"] != null) ? MercuryFilter.ParseArray(archive["bonusID"]) : null;
        statValue = (archive["statValue"] != null) ? MercuryFilter.IntFromWorldValue(archive["statValue"]) : 0;
        bonusValue = (archive["bonusValue"] != null) ? MercuryFilter.ParseArray(archive["bonusValue"]) : null;
        tags = (archive["tags"] != null) ? MercuryFilter.ParseArray(archive["tags"]) : null;
    }

    public BBInventoryItem(string anID, string aType, string aName)
		: this( anID, aType, aName, 1, 0 )
	{
	}
    public BBInventoryItem(string anID, string aType, string aName, int qty)
		: this( anID, aType, aName, qty, 0 )
	{
	}
    public BBInventoryItem(string anID, string aType, string aName, int qty, int newSlots)
	{
		gameID = anID;

		type = aType;
		if (type == null) {
			type = "hidden";
		}

		name = aName;
		if (name == null) {
			name = gameID;
		}

		quantity = preBonusQuantity = qty;
		bonusQuantity = 0;

		slots = newSlots;

		statID = null;
		statValue = 0;

		bonusID = null;
		bonusValue = null;
		equipped = false;
		baseValue = 0;
		diceValue = 0;
		pickupOrder = 0;

		action = null;
		usable_scenarios = new ArrayList{"reading"};
		icon = string.Empty;
		tags = null;
		stats = null;
	}

	public int totalQuantity
	{
		get { return quantity + bonusQuantity; }
	}

	/// <summary>
	/// Writes the fields the archive constructor reads, under the same keys. statID and bonusID are
	/// omitted when null, and the constructor reads them back as null. bonusQuantity and equipped
	/// are not written.
	/// </summary>
	public Hashtable archiveRepresentation()
	{
		Hashtable archive = new Hashtable ();


		archive ["quantity"] = quantity;
		archive ["statValue"] = statValue;
		archive ["bonusValue"] = bonusValue;
		archive ["slots"] = slots;
		archive ["diceValue"] = diceValue;
		archive ["baseValue"] = baseValue;
		archive ["pickupOrder"] = pickupOrder;
		archive ["preBonusQuantity"] = preBonusQuantity;

		archive ["gameID"] = gameID;
		archive ["type"] = type;
		archive ["name"] = name;
		archive ["action"] = action;
		archive ["scenarios"] = usable_scenarios;
		archive ["icon"] = icon;
		archive ["stats"] = stats;

		if (statID != null) {
			archive ["statID"] = statID;
		}

		if (bonusID != null) {
			archive ["bonusID"] = bonusID;
		}
		archive ["tags"] = tags;
		return archive;
	}

	/// <summary>
	/// The value fields are copied, but the action, tags, stats, bonus and scenario collections are
	/// assigned by reference, so the copy and the original share them. bonusQuantity and equipped
	/// come from the constructor as 0 and false.
	/// </summary>
	public BBInventoryItem deepCopy()
	{
		return new BBInventoryItem(gameID, type, name, quantity, slots) {
			statValue = statValue, bonusValue = bonusValue, diceValue = diceValue, baseValue = baseValue, pickupOrder = pickupOrder, preBonusQuantity = preBonusQuantity, statID = statID, bonusID = bonusID, action = action, usable_scenarios = usable_scenarios, icon = icon, tags = tags, stats = stats
		};
	}

	/// <summary>
	/// Drops any bonus. Example: preBonusQuantity 3, quantity 5 and bonusQuantity 2 become quantity
	/// 3 and bonusQuantity 0.
	/// </summary>
	public void setNoBonus()
	{
		quantity = preBonusQuantity;
		bonusQuantity = 0;
	}

	/// <summary>
	/// Moves all three counters together, so a later setNoBonus returns to aQuantity.
	/// </summary>
	public void resetQuantity(int aQuantity)
	{
		quantity = aQuantity;
		preBonusQuantity = aQuantity;
		bonusQuantity = 0;
	}

	/// <summary>
	/// Shows statValue as a count of six-sided dice. Example: name "Axe" with statValue 2 gives
	/// "Axe 2d6", and statValue 0 falls back to inventoryDescription.
	/// </summary>
	public string damageDescription()
	{
		if (statValue == 0) {
			return inventoryDescription();
		}
		string desc = name + " " + statValue + "d6";
		return desc;
	}

	/// <summary>
	/// &lt;quantity&gt; and &lt;dice&gt; are filled only when their values are above 0, and
	/// otherwise stay literal. &lt;base&gt; is always replaced with a signed number, so haselement
	/// always ends true. Example: "&lt;quantity&gt; arrows &lt;dice&gt;&lt;base&gt;" with quantity
	/// 4, diceValue 1 and baseValue 0 gives "4 arrows 1D6+0".
	/// </summary>
	public string fillDescriptionTemplate(string template, out bool haselement)
	{
		haselement = false;
		string desc = template;
		if(quantity > 0)
		{
			string quantityString = string.Empty + quantity;
			desc = desc.Replace ("<quantity>", quantityString);
		}

		if(diceValue > 0)
		{
			haselement = true;
			string diceString = string.Empty + diceValue + "D6";
			desc = desc.Replace ("<dice>", diceString);
		}

		if(baseValue > 0)
		{
			haselement = true;
			string baseString = "+" + baseValue;
			desc = desc.Replace ("<base>", baseString);
		}
		if(baseValue < 0)
		{
			haselement = true;
			string baseString = string.Empty + baseValue;
			desc = desc.Replace ("<base>", baseString);
		}
		if(baseValue == 0)
		{
			haselement = true;
			desc = desc.Replace ("<base>", "+0");
		}

		return desc;
	}

	/// <summary>
	/// A config template keyed "inventoryDisplay_" plus gameID takes precedence over every type
	/// rule below. Without one, a plain item with quantity 3 shows as "name x3".
	/// </summary>
	public string inventoryDescription()
	{
		bool hasElement;
		var descTemplate = ConfigManager.instance.stringForKey("inventoryDisplay_"+gameID);
		if(descTemplate != null)
		{
			return fillDescriptionTemplate(descTemplate, out hasElement);
		}

		if (type == "name") {
			return "Name:" + name;
		} else if (type == "proxy") {
			string desc = name + " VIT:" + quantity;
			return desc;
		}

		if (quantity > 1) {
			return name + " x" + quantity;
		}
		return name;
	}

	/// <summary>
	/// Section and roll items are skipped, as is any item the book has no object for. Other items
	/// merge the book's hash over their current fields.
	/// </summary>
	public void updateWithBook( Book theBook)
	{

		if (type == "section") {
			return;
		} else if (type == "roll") {
			return;
		}
			
		Hashtable hash = theBook.gameObjectWithID(gameID);
		if (hash == null) {
			return;
		}
		ParseWithHash(hash);
	}

    /// <summary>
    /// Matches either an entry in tags or the item's type, so a "weapon" item passes
    /// HasTag("weapon") even without a tag list.
    /// </summary>
    public bool HasTag(string s) {
        if (tags != null && tags.Contains(s)) return true;
        if (s == type) return true;
        return false;
    }

	public string gameID;
	public int quantity;
	public int bonusQuantity;
	public string type;
	public string name;
	public string icon;
	public int slots;
	public int pickupOrder;

	public string statID;
	public int statValue;

	public bool equipped;

	//may have multiple bonuses
	public ArrayList bonusID;
	public ArrayList bonusValue;

	public int preBonusQuantity;
	public ArrayList tags;
	public int diceValue;
	public int baseValue;
	public Hashtable stats;
	public ArrayList action;
	public ArrayList usable_scenarios;


}

public class BBInventorySorter {

	Hashtable sortedItems = new Hashtable();

	public BBInventorySorter ()
	{
	}

	protected InventoryItemComparer itemComparer = new InventoryItemComparer();

	/// <summary>
	/// Keeps items whose type equals one of categoryTypes, except hidden and roll items, then sorts
	/// them by pickupOrder. A type listed twice in categoryTypes adds each matching item twice.
	/// </summary>
	public static ArrayList filteredList(Character character, string[] categoryTypes) {
		ArrayList itemList = new ArrayList ();

		itemList.AddRange (character.inventory.Values);

		ArrayList filteredItems = new ArrayList ();
		foreach (BBInventoryItem i in itemList) {
			foreach (string catType in categoryTypes) {
				if (i.type == "hidden" || i.type == "roll") {
					continue;
				}
				if (i.type == catType) {
					filteredItems.Add (i);
				}
			}
		}

		InventoryItemComparer comparer = new InventoryItemComparer();

		filteredItems.Sort (comparer);
		return filteredItems;
	}

	/// <summary>
	/// Unlike filteredList, this keeps every item, hidden and roll ones included, and only sorts
	/// them.
	/// </summary>
	public static ArrayList specialItems(Character character) {
		ArrayList itemList = new ArrayList ();

		itemList.AddRange (character.inventory.Values);

		InventoryItemComparer comparer = new InventoryItemComparer();
		itemList.Sort (comparer);
		
		return itemList;
	}

	public ArrayList itemsInCategory(string category) {
		return sortedItems [category] as ArrayList;
	}
}

public class InventoryItemComparer : IComparer
{
	static BBInventoryItem i1;
	static BBInventoryItem i2;

	/// <summary>
	/// Orders items by ascending pickupOrder. ArrayList.Sort is not stable, so items with equal
	/// order may come back in any relative order.
	/// </summary>
	int IComparer.Compare(object a, object b) {

		i1 = (BBInventoryItem)a;
		i2 = (BBInventoryItem)b;

		if (i1.pickupOrder > i2.pickupOrder) {
			return 1;
		}

		if (i1.pickupOrder < i2.pickupOrder) {
			return -1;
		}
		return 0;
	}
}
