/*
 * Describes one link in a story section and decides whether a character may follow it. ParseRecord
 * turns the record into a target section, pickup items and amounts, display words, condition
 * groups and an icon-based link type. IsActiveFor tests an expression first, otherwise the
 * condition groups, and free-read mode from saved data or config turns any failure into a pass.
 * UpdateStateForCharacter stores that answer in type and active, and IsBlock gives the blocked
 * view. Subclasses such as RollLink override the default type, the activity test and Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mercury;
using Tin;

public class StoryLink
{
    public string type_override = string.Empty;
    public Hashtable record;
    public LinkType type;
    public int? sectionID;
    public string[] pickupGameID = new string[0];
    public bool active;
    public int[] pickupQty = new int[0];
    /// <summary>
    /// Set only from the record's icon; when null, ActiveLinkType falls back to the class default.
    /// </summary>
    public LinkType? linktype = null;
    public BBSection section;
    public ArrayList linkWords = new ArrayList();
    public ArrayList extraIDs = new ArrayList();
    public string conjureGameID;
    ArrayList conditions = new ArrayList();
    public GameObject delegateTarget = null;
    public string delegateAction = string.Empty;

    public StoryLink(Hashtable aRecord, string _type)
    {
        this.type_override = _type;
        this.ParseRecord(aRecord);
    }

    public StoryLink(Hashtable aRecord)
    {
        this.ParseRecord(aRecord);
    }

    public virtual LinkType ActiveLinkType()
    {
        return this.linktype ?? LinkType.ARROW;
    }

    public bool IsBlock()
    {
        // With an expression the link is blocked when it does not evaluate to 1, unless free-read
        // is on; without one an explicit BLOCK type or a failed activity test blocks it.
        if (this.record["expression"] != null && this.record["expression"] as string != string.Empty)
        {
            int num = (this.record["expression"] as string).evaluateString(null);
            return num != 1 && !this.IsFreeRead();
        }
        if (this.type == LinkType.BLOCK)
        {
            return true;
        }
        return !this.IsActiveFor(BBGameController.instance.character);
    }

    void ParseRecord(Hashtable aRecord)
    {
        this.record = aRecord;
        // Computed before the icon is read, so type holds the class default here;
        // UpdateStateForCharacter recomputes it once linktype is known.
        this.type = this.ActiveLinkType();
        
        if (this.record["link"] != null) {
            string linkText = record["link"] as string;
            // TrimEnd with no characters removes trailing white space before the text is split
            // into words on single spaces.
            linkText = linkText.TrimEnd(new char[0]);
            string[] components = linkText.Split(new char[]{' '});
            linkWords.AddRange(components);
        }
        
        if (this.record["conditions"] != null) {
            conditions.AddRange(record["conditions"] as ArrayList);
        }
        
        if ( this.record["sectionID"] != null ) {
            if (this.record["sectionID"].GetType() == typeof(double)) {
                this.sectionID = (int)(double)this.record["sectionID"];
            } else {
				sectionID = (MercuryFilter.IntFromWorldValue(this.record["sectionID"] as string));
            }
        } else {
            this.sectionID = null;
        }
        
        if (this.record["gameID"] != null) {
            string gameIDText = this.record["gameID"].ToString();
            // "a,b" gives two pickup IDs; spaces around the commas are kept as part of the IDs.
            string[] list = gameIDText.Contains(",") ? gameIDText.Split(new char[]{','}) : new string[]{gameIDText};
            pickupGameID = new string[list.Length];
            for (int i = 0; i < pickupGameID.Length; i++) {
                pickupGameID[i] = list[i];
            }
        }
        
        // An explicit conjureID wins, then the first pickup ID, else the empty string.
        this.conjureGameID = record["conjureID"] != null ? record["conjureID"] as string : pickupGameID.Length > 0 ? pickupGameID[0] : string.Empty;
        
        if (record["qty"] != null) {
            string qtyText = record["qty"].ToString();
            // Quantities are parsed in the same comma order, so pickupQty[i] pairs with
            // pickupGameID[i].
            string[] list = qtyText.Contains(",") ? qtyText.Split(new char[]{','}) : new string[]{qtyText};
            pickupQty = new int[list.Length];
            for (int i = 0; i < pickupQty.Length; i++) {
                pickupQty[i] = MercuryFilter.IntFromWorldValue(list[i]);
            }
        }
        
        if (record["extraIDs"] != null) {
			string extraRecordIDs = record["extraIDs"] as string;
			string[] splitExtraIDs = extraRecordIDs.Split (new char[] { ',' });
			extraIDs.AddRange(splitExtraIDs); 
		}
        // An unknown icon leaves linktype null.
        if (record["icon"] != null) {
            switch ((record["icon"] as string)) {
                case "arrow":
                case "forward":
                    this.linktype = LinkType.ARROW;
                    break;
                case "combat":
                    this.linktype = LinkType.COMBAT;
                    break;
                case "item":
                    this.linktype = LinkType.ITEM;
                    break;
                case "key":
                    this.linktype = LinkType.KEY;
                    break;
                case "roll":
                    this.linktype = LinkType.ROLL;
                    break;
                case "skill":
                    this.linktype = LinkType.SKILL;
                    break;
                case "trade":
                    this.linktype = LinkType.TRADE;
                    break;
                case "stat":
                    this.linktype = LinkType.STAT;
                    break;
                case "block":
                    this.linktype = LinkType.BLOCK;
                    break;
                case "riddle":
                    this.linktype = LinkType.RIDDLE;
                    break;
            }
        }
        
    }

	public void PickupExtraIDs ()
	{
		// Each extra ID is given to the character once.
		foreach(string extraID in extraIDs){
			BBGameController.instance.character.pickupItemWithID(extraID, 1);
		}
	}

    /// <summary>
    /// Free-read, from either the stored setting or the config, shows every link as active with its
    /// normal type.
    /// </summary>
    public void UpdateStateForCharacter(Character character)
    {
        // Either the saved flag or the config setting is enough to turn free-read on.
        bool freeReadActive = false;
        if (Data.Get<int>("BBFreeReadActive", 0) == 1) {
            freeReadActive = true;
        }
        if (ConfigManager.instance.boolForKey("freeReadModeActive")){
            freeReadActive = true;
        }
        if (this.IsActiveFor(character) || freeReadActive) {
            this.type = this.ActiveLinkType();
            this.active = true;
        } else {
            this.type = LinkType.BLOCK;
            this.active = false;
        }
    }
    
    public bool IsFreeRead()
    {
        bool freeReadActive = false;
        if (Data.Get<int>("BBFreeReadActive", 0) == 1) {
            freeReadActive = true;
        }
        if (ConfigManager.instance.boolForKey("freeReadModeActive")){
            freeReadActive = true;
        }
        return freeReadActive;
    }
    
    /// <summary>
    /// A null character is never active; an expression overrides the condition list, and every
    /// failing check returns the free-read state instead of false.
    /// </summary>
    public virtual bool IsActiveFor(Character character)
    {
        if (character == null) {
            return false;
        }
        if (this.record["expression"] != null && this.record["expression"] as string != string.Empty) {
            int num = (this.record["expression"] as string).evaluateString(null);
            return (num == 1 || this.IsFreeRead());
        }
        if (this.conditions.Count == 0) {
            return true;
        } else {
            LinkType? linkType = this.linktype;
            // The null check stops a missing linktype from being read as the enum's default value.
            if (linkType.GetValueOrDefault() == LinkType.BLOCK && linkType != null) {
                return this.IsFreeRead();
            }
            ArrayList prohibitedResults = new ArrayList();

            bool result;
            foreach (Hashtable condition in this.conditions) {
                // Each condition is judged by the first of range, required or prohibited that it
                // has; range and required groups must all pass.
                if (condition["range"] != null) {
                    result = this.CheckRange(condition["range"] as ArrayList, character);
                    if (!result) {
                        return this.IsFreeRead();
                    }
                } else if (condition["required"] != null) {
                    result = this.CheckRequired(condition["required"] as ArrayList, character);
                    if (!result) {
                        return this.IsFreeRead();
                    }
                } else {
                    if (condition["prohibited"] != null) {
                        result = this.CheckProhibited(condition["prohibited"] as ArrayList, character);
                        prohibitedResults.Add(result);
                    }
                }
            }
            // Prohibited groups are lenient: one passing group is enough, so with two groups where
            // only one is violated the link stays active.
            if (prohibitedResults.Count > 0) {
                bool noGroupPasses = true;
                foreach (bool groupPasses in prohibitedResults) {
                    if (groupPasses) {
                        noGroupPasses = false;
                    }
                }
                if (noGroupPasses) {
                    return this.IsFreeRead();
                }
            }
        }
        return true;
    }

    
    public bool CheckRange(ArrayList items, Character character)
    {
        // Passes on the first entry that matches: a carried item, or a quantity in an inclusive
        // "min..max" span such as "2..5"; "3" alone means exactly 3.
        foreach (var i in items) {
            if (i.GetType() == typeof(string)) {
                if (character.carryingItem(i as string)) {
                    return true;
                }
            } else if (i.GetType() == typeof(Hashtable)) {
                Hashtable rangeConditionItem = i as Hashtable;
                string gameID = rangeConditionItem["gameID"] as string;
                string range = rangeConditionItem["qtyRange"] as string;
                string[] rangeParts = range.Split(new string[]{".."}, System.StringSplitOptions.None);
                int min = int.Parse(rangeParts[0]);
                int max = rangeParts.Length > 1 ? int.Parse(rangeParts[1]) : min;
                if (character.InventoryItemQuantity(gameID) >= min && character.InventoryItemQuantity(gameID) <= max) {
                    return true;
                }
            }
        }
        return false;
    }
    
    public bool CheckRequired(ArrayList items, Character character)
    {
        foreach (object entry in items) {
            if (entry.GetType() == typeof(string)) {
                if (character.carryingItem(entry as string)) {
                    return true;
                }
            } else if (entry.GetType() == typeof(Hashtable)) {
                Hashtable requirement = entry as Hashtable;
                string gameID = requirement["gameID"] as string;
                string qty = requirement["qty"] as string;
                // A qty of three or more characters starting with <, > or = compares this item's
                // count against another item's count; anything else is a minimum amount.
                if (qty != null && qty.Length > 2) {
                    string comparator = qty.Substring(0, 1);
                    if (comparator == "<" || comparator == ">" || comparator == "=") {
                        if (this.CheckComparison(gameID, comparator, qty.Substring(1), character)) {
                            return true;
                        }
                        continue;
                    }
                }
                int quantityNeeded = BBSystemHelper.intFromHashObject(requirement["qty"]);
                if (character.InventoryItemQuantity(gameID) >= quantityNeeded) {
                    return true;
                }
            }
        }
        return false;
    }

    
    public bool CheckComparison(string gameID, string comparator, string comparisonID, Character character)
    {
        // Both sides are counts held by the character, so "=gold" means as many of this item as of
        // gold.
        int quantity = character.InventoryItemQuantity(gameID);
        int comparisonTarget = character.InventoryItemQuantity(comparisonID);
        if (comparator == "=" && quantity == comparisonTarget) {
            return true;
        }
        if (comparator == "<" && quantity < comparisonTarget) {
            return true;
        }
        if (comparator == ">" && quantity > comparisonTarget) {
            return true;
        }
        return false;
    }
    
    public bool CheckProhibited(ArrayList items, Character character)
    {
        // A group fails as soon as one listed item is carried or reaches its quantity; an empty
        // group passes.
        foreach (var i in items) {
            if (i.GetType() == typeof(string)) {
                if (character.carryingItem(i as string)) {
                    return false;
                }
            } else if (i.GetType() == typeof(Hashtable)) {
                Hashtable hashtable = i as Hashtable;
                string gameID = hashtable["gameID"] as string;
                int prohibitedQty = int.Parse(string.Empty + hashtable["qty"]);
                if (character.InventoryItemQuantity(gameID) >= prohibitedQty) {
                    return false;
                }
            }
        }
        return true;
    }
    
    public void SetDisplaySectionWithMap(Hashtable sectionMap)
    {
        // Link words holding the section number, such as "12", get that text replaced by the
        // mapped text; with no mapping they stay unchanged.
        string key = string.Empty + this.sectionID;
        string text = sectionMap[key] as string;
        if (text == null) {
            return;
        }
        for (int i = 0; i < this.linkWords.Count; i++) {
            this.linkWords[i] = (this.linkWords[i] as string).Replace(key, text);
        }
    }

	/// <summary>
	/// Does nothing in the base class; subclasses override it for effects when the player continues
	/// from the link.
	/// </summary>
	public virtual void Finish ()
	{
		
	}

    
}
