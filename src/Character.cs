/*
 * Holds one player's game state and turns the meta entries of story sections into changes to that
 * state. The state is an inventory of BBInventoryItem objects keyed by game ID, two stash tables,
 * visited-section records and a map route. Entering a section goes through modifyWithSection: it
 * purges temporary items, applies the section's pickup, drop, stash and other meta actions, and
 * records the visit. refreshStats then rebuilds typeMap, effectMap and bonusItems and recomputes
 * stats and bonuses from the best items of each equip type. clearSection runs the same actions
 * inverted. State round-trips through archiveRepresentation and the Hashtable constructor, and a
 * book must be assigned before section changes use the book's item data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tin;
using UnityEngine;

public class Character
{
    /// <summary>
    /// ID of the section the character is in; recentlyVisitedSection compares against it, and
    /// removeSection sets it to -100.
    /// </summary>
    public int currentSectionID;
    /// <summary>
    /// Display number of the current section, copied from BBSection.displayID when a section is
    /// applied and saved alongside currentSectionID.
    /// </summary>
    public int displayID;

    /// <summary>
    /// Next pickup order to hand out. pickupItem stamps it on each new inventory entry and then
    /// increments it, so mostRecentItemOfType can sort by it. It is archived so the order survives
    /// a reload.
    /// </summary>
    public int pickupIndex = 0;

    /// <summary>
    /// Builds a fresh character with the type lists loaded from config.
    /// </summary>
    public Character() : this(true) { }

    /// <summary>
    /// Starts at section 1 and takes the player's name as a characterName item. Passing false skips
    /// loadTypeArrays so deepCopy can copy the lists instead. book is still null here, so
    /// loadPersistentItems can only add ad-hoc "hidden" items through pickupItemWithID.
    /// </summary>
    public Character(bool loadArrays)
    {
        currentSectionID = 1; // reset to the beginning of the game

        setName(BBGameController.instance.Player.PlayerName);
        if (loadArrays)
        {
            loadTypeArrays();
        }
        loadPersistentItems();
    }
    /// <summary>
    /// Rebuilds a character from a Hashtable made by archiveRepresentation. The "inventory" and
    /// "stashedInventory" entries must be present, while the other entries are optional. The
    /// archived "name" entry is not read; the name comes back with the characterName item inside
    /// inventory.
    /// </summary>
    public Character(Hashtable archive)
    {
        // Each archived value is a per-item Hashtable, turned back into an item by the
        // BBInventoryItem(Hashtable) constructor.
        Hashtable inventoryHash = (archive[ "inventory" ] as Hashtable);
        foreach (string key in inventoryHash.Keys) // convert to BBInventoryItems
            inventory[ key ] = new BBInventoryItem(inventoryHash[ key ] as Hashtable);

        Hashtable stashedInventoryHash = (archive[ "stashedInventory" ] as Hashtable);
        foreach (string key in stashedInventoryHash.Keys) // convert to BBInventoryItems
            stashedInventory[ key ] = new BBInventoryItem(stashedInventoryHash[ key ] as Hashtable);

        // Archives can lack this key, so a null table is allowed here, unlike the two tables
        // above.
        Hashtable superStashedInventoryHash = (archive [ "superStashedInventory" ] as Hashtable);
        if (superStashedInventoryHash != null)
        {
            foreach (string key in superStashedInventoryHash.Keys) // convert to BBInventoryItems
                superStashedInventory[key] = new BBInventoryItem(superStashedInventoryHash[key] as Hashtable);
        }

        // sections keeps the archived Hashtable itself, holding "_sv<id>" keys mapped to visit
        // flags.
        sections = (archive[ "sections" ] as Hashtable);
        if (archive.ContainsKey("sections_ordered"))
        {
            // Saved as an ArrayList of boxed values; each is converted back to int with ParseInt.
            object[] sec_order = (archive[ "sections_ordered" ] as ArrayList).ToArray();
            sections_ordered = new List<int>();
            foreach (object num in sec_order)
            {
                sections_ordered.Add (num.ParseInt());
            }
        }
        if (archive.ContainsKey("mapList"))
        {
            // Each entry is read as a string and turned back into a route step by IntPair.Parse,
            // matching pair.Hash() in archiveRepresentation.
            var map_archive = archive["mapList"] as ArrayList;
            if (map_archive != null)
            {
                mapList = new List<Tin.IntPair>();
                foreach (object leg in map_archive)
                {
                    mapList.Add(Tin.IntPair.Parse(leg as string));
                }
                if (mapList.Count > 0)
                {
                    // Restores lastMapID as the destination of the last step, so the next
                    // VisitMapPosition links on from where the player left the map. For example,
                    // steps (1,5),(5,9) give lastMapID 9.
                    lastMapID = mapList[mapList.Count-1].B;
                    // Turns the map UI flag on only when the current book defines a map.
                    Tin.Data.Set("enable_map", BBGameController.instance.book.bookData.Map != null);
                }
            }
        }

        mapPosition = archive[ "mapPosition" ] as string;

        currentSectionID = BBSystemHelper.intFromHashObject(archive[ "sectionID" ]);
        displayID = BBSystemHelper.intFromHashObject(archive[ "displayID" ]);


        pickupIndex = BBSystemHelper.intFromHashObject(archive[ "pickupIndex" ]);

        // Type lists are not archived, so they are always reloaded from config and the inventory
        // layout.
        loadTypeArrays();
        loadPersistentItems();
    }

    /// <summary>
    /// Copies the inventory into a typed dictionary. Enumerating a Hashtable yields DictionaryEntry
    /// values, and each key and value is cast, so K and V must match the stored string keys and
    /// BBInventoryItem values or the cast throws.
    /// </summary>
    public Dictionary<K, V> InvToDictionary<K, V>() =>
        inventory.Cast<DictionaryEntry>().ToDictionary(kvp => (K)kvp.Key, kvp => (V)kvp.Value);

    #region hash serialization for current bookmarks

    /// <summary>
    /// Builds a copy whose inventory and stash items are deep-copied through
    /// BBInventoryItem.deepCopy. The constructor's own characterName and persistent items stay in
    /// the clone unless a copied item has the same key. sections, sections_ordered and mapList are
    /// shared by reference, so a visit recorded on one object shows on the other. mapPosition and
    /// lastMapID keep the clone's defaults.
    /// </summary>
    public Character deepCopy()
    {
        // false avoids loading type arrays that AddRange below would then duplicate.
        Character clone = new Character(false);

        clone.book = this.book;

        clone.equipTypes.AddRange(this.equipTypes);
        clone.stashTypes.AddRange(this.stashTypes);
        clone.superStashTypes.AddRange(this.superStashTypes);
        clone.tempTypes.AddRange(this.tempTypes);

        clone.currentSectionID = this.currentSectionID;
        clone.displayID = this.displayID;
        clone.pickupIndex = this.pickupIndex;

        foreach (string key in inventory.Keys)
        {
            clone.inventory[ key ] = (inventory[ key ] as BBInventoryItem).deepCopy();
        }
        foreach (string key in stashedInventory.Keys)
        {
            clone.stashedInventory[ key ] = (stashedInventory[ key ] as BBInventoryItem).deepCopy();
        }
        foreach (string key in superStashedInventory.Keys)
        {
            clone.superStashedInventory[ key ] = (superStashedInventory[ key ] as BBInventoryItem).deepCopy();
        }
        clone.sections = sections;
        clone.sections_ordered = sections_ordered;
        clone.mapList = mapList;
        return clone;
    }

    /// <summary>
    /// Produces the Hashtable form that the Hashtable constructor reads back. Inventory tables are
    /// converted item by item, and the sections Hashtable is stored as is.
    /// </summary>
    public Hashtable archiveRepresentation()
    {
        Hashtable raw = new Hashtable();

        // Written for readers of the archive; the Hashtable constructor restores the name from the
        // inventory instead.
        raw[ "name" ] = name();

        raw[ "sectionID" ] = currentSectionID;
        raw[ "displayID" ] = displayID;

        raw[ "inventory" ] = archiveFromInventoryHash(inventory);
        raw[ "stashedInventory" ] = archiveFromInventoryHash(stashedInventory);
        raw[ "superStashedInventory" ] = archiveFromInventoryHash(superStashedInventory);

        raw[ "sections" ] = sections;

        // Copied into an ArrayList because the loader casts "sections_ordered" to ArrayList.
        ArrayList section_order = new ArrayList();
        section_order.AddRange(sections_ordered);
        raw [ "sections_ordered" ] = section_order;

        raw[ "mapPosition" ] = mapPosition;

        ArrayList map = new ArrayList();
        // Stores each route step through IntPair.Hash so IntPair.Parse can restore it.
        foreach (var pair in mapList)
        {
            map.Add(pair.Hash());
        }
        raw [ "mapList" ] = map;

        raw[ "pickupIndex" ] = pickupIndex;

        return raw;
    }

    /// <summary>
    /// Maps every key of an inventory-style table to that item's archiveRepresentation. The values
    /// must be BBInventoryItem objects, as the loop calls a method on each one.
    /// </summary>
    public Hashtable archiveFromInventoryHash(Hashtable hash)
    {
        Hashtable archive = new Hashtable();

        foreach (string key in hash.Keys)
        {
            BBInventoryItem item = (hash[ key ] as BBInventoryItem);

            archive[ key ] = item.archiveRepresentation();
        }

        return archive;
    }
    #endregion

    /// <summary>
    /// Fills the four type lists that decide which item types can be equipped, stashed,
    /// super-stashed or purged as temporary. The lists only grow, so calling this twice duplicates
    /// config entries, which is why deepCopy builds its clone with false.
    /// </summary>
    public void loadTypeArrays()
    {
        string eq_types = ConfigManager.instance.stringForKey("equipment_Reading");
        // The config value is split on commas and added as is, so this list can hold duplicates,
        // unlike the layout categories added below.
        equipTypes.AddRange(eq_types.Split(','));

        var layout = BBGameController.instance.book.bookData._InventoryLayout;
        // Falls back to the controller's layout when the current book data has none.
        if (layout == null) layout = BBGameController.instance.InvLayout;
        foreach (var group in layout.InventoryGroups)
        {
            // Only groups flagged Equippable contribute their categories, and each category is
            // added once.
            if (!group.Equippable) continue;
            foreach (string item in group.categories)
            {
                if (!equipTypes.Contains(item))
                {
                    equipTypes.Add(item);
                }
            }
        }

        string stash_types = ConfigManager.instance.stringForKey("stashTypes");
        stashTypes.AddRange(stash_types.Split(','));
        string superstash_types = ConfigManager.instance.stringForKey("superStashTypes");
        superStashTypes.AddRange(superstash_types.Split(','));
        string temp_types = ConfigManager.instance.stringForKey("tempTypes");
        tempTypes.AddRange(temp_types.Split(','));
    }

    /// <summary>
    /// Converts a save from the older engine format. Inventory entries become items, with some
    /// special IDs mapped onto the current names. Stashed entries are also picked up straight into
    /// inventory, and four access flags are granted at the end.
    /// </summary>
    public void loadFromOldEngineFile(Hashtable oldHash)
    {
        ArrayList inventory_array = (oldHash[ "inventory" ] as ArrayList);
        ArrayList stashed_array = (oldHash[ "stashed" ] as ArrayList);
        foreach (Hashtable raw_entry in inventory_array)
        {
            string itemID = raw_entry[ "gameID" ] as string;

            // This old entry holds the section position, not an item.
            if (itemID == "currentSectionID")
            {
                currentSectionID = BBSystemHelper.intFromHashObject(raw_entry[ "value" ]);
            }
            else
                if (itemID == "playerName")
                {
                    BBInventoryItem item = new BBInventoryItem (itemID, "characterName", raw_entry[ "value" ] as string, 1, 0);
                    pickupItem(item);
                }
                else
                    if (itemID == "DifficultyLevelNovice")
                    {
                        pickupItemWithID("DifficultyLevelCasual", 1, 0);
                    }
                    else
                        if (itemID == "DifficultyLevelBookworm")
                        {
                            pickupItemWithID("DifficultyLevelAdventurer", 1, 0);
                        }
                        else
                            if (itemID == "DifficultyLevelClassic")
                            {
                                pickupItemWithID("DifficultyLevelClassic", 1, 0);
                            }
                            else
                            {
                                int qty = BBSystemHelper.intFromHashObject(raw_entry[ "qty" ]);
                                int slots = BBSystemHelper.intFromHashObject(raw_entry[ "slots" ]);


                                // Roll entries are built directly with type "roll" and the ID as
                                // the name, bypassing the book lookup done by pickupItemWithID.
                                if (raw_entry[ "type" ] as string == "roll")
                                {
                                    BBInventoryItem item = new BBInventoryItem (itemID, "roll", itemID, qty, 0);
                                    pickupItem(item);
                                }
                                else
                                {
                                    pickupItemWithID(itemID, qty, slots);
                                }
                            }
        }

        // Stashed entries go through pickupItemWithID, so they land in inventory, not in
        // stashedInventory.
        foreach (Hashtable raw_entry in stashed_array)
        {
            string itemID = raw_entry[ "gameID" ] as string;
            int qty = BBSystemHelper.intFromHashObject(raw_entry[ "qty" ]);
            int slots = BBSystemHelper.intFromHashObject(raw_entry[ "slots" ]);

            pickupItemWithID(itemID, qty, slots);
        }

        // Every converted save gets these four items with quantity 1.
        pickupItemWithID("canUseBackButton", 1, 0);
        pickupItemWithID("canUseFreeChoiceButton", 1, 0);
        pickupItemWithID("canUseHealButton", 1, 0);
        pickupItemWithID("UnlimitedBookmarks", 1, 0);
    }

    /// <summary>
    /// Records a difficulty as an inventory flag item with quantity 1; setBookworm and setClassic
    /// below do the same with their own IDs.
    /// </summary>
    public void setNovice()
    {
        pickupItemWithID("DifficultyLevelNovice", 1);
    }

    public void setBookworm()
    {
        pickupItemWithID("DifficultyLevelBookworm", 1);
    }

    public void setClassic()
    {
        pickupItemWithID("DifficultyLevelClassic", 1);
    }

    /// <summary>
    /// A character counts as new until it carries the CharacterFullyCreated item with a positive
    /// quantity.
    /// </summary>
    public bool isNewPlayer()
    {
        return !carryingItem("CharacterFullyCreated");
    }

    /// <summary>
    /// Death is kept as an inventory flag, so it is saved, copied and cleared like any other item.
    /// </summary>
    public void die()
    {
        pickupItemWithID("BBCharacterIsDead", 1);
    }

    public bool isDead()
    {
        return carryingItem("BBCharacterIsDead");
    }

    /// <summary>
    /// Moves the character into a section. The order matters: applySection checks
    /// recentlyVisitedSection against the old currentSectionID. If currentSectionID were set first,
    /// every section would look recent and its meta actions would be skipped. Stats are rebuilt
    /// after all changes, then listeners get BBCharacterDidUpdate.
    /// </summary>
    public void modifyWithSection(BBSection section)
    {
        if (book == null)
        {
            Debug.Log("BOOK IS NULL IN MODIFY SECTION! please set the book to something thanks!");
            return;
        }

        // Temporary items are dropped only when entering a section that is not the recent one, so
        // reloading a section keeps them.
        purgeTemporaryItems(section.sectionID);
        // Item metadata is refreshed from the book once per Character object, on the first section
        // change.
        if (! didUpdateItems)
        {
            updateItems();
        }

        applySection(section);
        visitSection(section.sectionID);

        currentSectionID = section.sectionID;
        displayID = section.displayID;
        refreshStats();

        BBNotificationServer.instance.postNotification("BBCharacterDidUpdate");
    }

    /// <summary>
    /// Reverses the character's step into a section. Temporary items are purged even for the
    /// current section, the section's meta actions are run inverted, and the visit record is
    /// removed. sections_ordered.Remove takes out the first matching entry.
    /// </summary>
    public void clearSection(BBSection section)
    {
        if (book == null)
        {
            Debug.Log("BOOK IS NULL IN MODIFY SECTION! please set the book to something thanks!");
            return;
        }

        purgeTemporaryItems(section.sectionID, true);
        if (! didUpdateItems)
        {
            updateItems();
        }

        removeSection(section);

        if (sections == null)
        {
            sections = new Hashtable();
            sections_ordered = new List<int>();
        }

        string section_key = visitedSectionKey(section.sectionID);
        // The key is kept with false, so visitedSection reports it unvisited rather than falling
        // back to an inventory item.
        sections[ section_key ] = false;
        sections_ordered.Remove(section.sectionID);

        refreshStats();

        BBNotificationServer.instance.postNotification("BBCharacterDidUpdate");
    }

    /// <summary>
    /// Set by updateItems so that book metadata is copied into items once for this object, not on
    /// every section change.
    /// </summary>
    private bool didUpdateItems = false;

    /// <summary>
    /// Refreshes every inventory item with the assigned book's data. Items picked up later are not
    /// revisited, because the flag stays set.
    /// </summary>
    private void updateItems()
    {
        if (didUpdateItems)
        {
            return;
        }
        didUpdateItems = true;

        TIN.Bug("character", "UPDATING ITEMS FROM META");
        foreach (string key in inventory.Keys)
        {
            BBInventoryItem item = (inventory[ key ] as BBInventoryItem);
            item.updateWithBook(book);
        }
    }

    /// <summary>
    /// Runs the section's meta entries in list order. A "filter" entry sets filterFailed from
    /// MercuryFilter.checkFilter, and while it is true the following entries are skipped until the
    /// next filter entry resets it. Re-entering the recent section only marks it visited, so its
    /// pickups and drops are not applied twice.
    /// </summary>
    private void applySection(BBSection theSection)
    {
        bool filterFailed = false;
        if(recentlyVisitedSection(theSection.sectionID))
        {
            visitSection(theSection.sectionID);
            return;
        }

        foreach (Hashtable metaInfo in theSection.metaList)
        {
            string action = metaInfo[ "type" ] as string;

            if (action == "filter")
            {
                // A true result here means the entries after this filter are skipped.
                filterFailed = Mercury.MercuryFilter.checkFilter(metaInfo);
                continue;
            }

            if (filterFailed)
            {
                continue;
            }

            if (action == "mapPosition")
            {
                // The route step is recorded before mapPosition takes the entry's value.
                VisitMapPosition(theSection.sectionID);
                mapPosition = metaInfo[ "value" ] as string;
                continue;
            }
            if (action == "pickup")
            {
                // The same raw entry format serves pickup and drop; the flag chooses the
                // direction.
                handleRaw(metaInfo[ "value" ] as Hashtable, true);
                continue;
            }
            if (action == "drop")
            {
                handleRaw(metaInfo[ "value" ] as Hashtable, false);
                continue;
            }
            if (action == "plus")
            {
                // plus and minus move the target item by the quantity of the entry's modifier
                // item; see modItem.
                modItem(metaInfo[ "value" ] as Hashtable, 1);
                continue;
            }
            if (action == "minus")
            {
                modItem(metaInfo[ "value" ] as Hashtable, -1);
                continue;
            }
            if (action == "gameEngineCommand")
            {
                handleCommand(metaInfo[ "value" ] as string);
                continue;
            }

            if (action == "stash")
            {
                stash();
                continue;
            }

            if (action == "unstash")
            {
                unstash();
                continue;
            }
            if (action == "clamp")
            {
                // Clamps an existing item's quantity into [min, max], both resolved through
                // IntFromWorldValue. For example, min 0 and max 12 turn 15 into 12 and leave 7 as
                // is. Items that are not in inventory are left alone.
                var rawNumbers = metaInfo["value"] as Hashtable;
                 var targetItem = InventoryItem(rawNumbers["gameID"] as string);
                if (targetItem != null)
                {
                    int min = Mercury.MercuryFilter.IntFromWorldValue(rawNumbers["min"]);
                    int max = Mercury.MercuryFilter.IntFromWorldValue(rawNumbers["max"]);
                    targetItem.resetQuantity(Mathf.Clamp(targetItem.quantity, min,max));
                }
            }
            if (action == "setvalue")
            {
                // Sets an existing item to the resolved qty value, whatever it was before.
                var rawNumbers = metaInfo["value"] as Hashtable;
                var targetItem = InventoryItem(rawNumbers["gameID"] as string);
                if (targetItem != null)
                {                    
                    Debug.Log(Mercury.MercuryFilter.IntFromWorldValue(rawNumbers["qty"]));
                    targetItem.resetQuantity(Mercury.MercuryFilter.IntFromWorldValue(rawNumbers["qty"]));
                }
            }
            if (action == "superStash")
            {
                superStash();
                continue;
            }

            if (action == "superUnstash")
            {
                superUnstash();
                continue;
            }

            // Any other entry type is handed to MercuryMouseActions.doChunk, and a true result is
            // logged.
            if (MercuryMouseActions.doChunk(metaInfo))
            {
                Debug.Log ("MM Action " + action);
            }
        }
    }

    /// <summary>
    /// Undoes a section's meta entries: pickup and drop swap, plus and minus swap, and each stash
    /// action runs its opposite. Filters are checked exactly as in applySection. Entries for
    /// mapPosition, clamp, setvalue and doChunk types have no inverse here and are ignored.
    /// </summary>
    private void removeSection(BBSection theSection)
    {
        // -100 puts the character outside every section, so recentlyVisitedSection no longer
        // matches the cleared section.
        currentSectionID = -100;
        displayID = -100;
        bool filterFailed = false;
        foreach (Hashtable metaInfo in theSection.metaList)
        {
            string action = metaInfo[ "type" ] as string;
            if (action == "filter")
            {
                filterFailed = Mercury.MercuryFilter.checkFilter(metaInfo);
                continue;
            }

            if (filterFailed)
            {
                continue;
            }

            if (action == "pickup")
            {
                handleRaw(metaInfo[ "value" ] as Hashtable, false);
                continue;
            }
            if (action == "drop")
            {
                handleRaw(metaInfo[ "value" ] as Hashtable, true);
                continue;
            }
            if (action == "plus")
            {
                modItem(metaInfo[ "value" ] as Hashtable, -1);
                continue;
            }
            if (action == "minus")
            {
                modItem(metaInfo[ "value" ] as Hashtable, 1);
                continue;
            }
            if (action == "gameEngineCommand")
            {
                // Engine commands are run again as is, since a raw command string has no inverse.
                handleCommand(metaInfo[ "value" ] as string);
                continue;
            }
            if (action == "stash")
            {
                unstash();
                continue;
            }

            if (action == "unstash")
            {
                stash();
                continue;
            }

            if (action == "superStash")
            {
                superUnstash();
                continue;
            }

            if (action == "superUnstash")
            {
                superStash();
                continue;
            }
        }
        // Roll back Debug Menu
        inventory.Remove("statRollObject");
        // Removes these debug roll items outright whatever the section contained, by removing
        // their keys from inventory.
        inventory.Remove("modRollObject");
        inventory.Remove("skillRollObject");
    }

    /// <summary>
    /// Changes gameID by the current quantity of another item named in modifierID. For example, if
    /// the modifier item has quantity 3, modifier 1 picks up 3 of gameID and -1 drops 3. Only the
    /// sign of modifier is used. Nothing happens when the modifier item is missing.
    /// </summary>
    public void modItem(Hashtable raw, int modifier)
    {
        string gameID = raw[ "gameID" ] as string;
        string modifierID = raw[ "modifierID" ] as string;
        BBInventoryItem modifierItem = this.InventoryItem(modifierID);

        if (modifierItem == null)
        {
            return;
        }

        if (modifier < 0)
        {
            dropItemWithID(gameID, modifierItem.quantity);
        }
        else
        {
            pickupItemWithID(gameID, modifierItem.quantity);
        }
    }

    /// <summary>
    /// Reads one pickup or drop entry: gameID, a qty value resolved through IntFromWorldValue, and
    /// optional slots. A missing or empty slots entry gives 0.
    /// </summary>
    public void handleRaw(Hashtable raw, bool pickup)
    {
        string gameID = raw[ "gameID" ] as string;
        int quantity = Mercury.MercuryFilter.IntFromWorldValue(raw["qty"]);
        int slots = (raw[ "slots" ] as string).IsNullOrEmpty() ? 0 : BBSystemHelper.intFromHashObject(raw[ "slots" ]);

        if (pickup)
        {
            pickupItemWithID(gameID, quantity, slots);
        }
        else
        {
            dropItemWithID(gameID, quantity, slots);
        }
    }

    /// <summary>
    /// The live inventory: game ID keys mapped to BBInventoryItem values. Most queries here read
    /// it, and refreshStats recomputes stats from it.
    /// </summary>
    public Hashtable inventory = new Hashtable();
    /// <summary>
    /// Visit flags under "_sv&lt;id&gt;" keys, as true or false. PickupSection also stores items
    /// here under their gameID.
    /// </summary>
    public Hashtable sections = new Hashtable();
    /// <summary>
    /// Section IDs in first-visit order; visitSection adds each ID once, clearSection removes it,
    /// and stepNumber counts it.
    /// </summary>
    public List<int> sections_ordered = new List<int>();
    /// <summary>
    /// Route steps as (from, to) section pairs, appended by VisitMapPosition and searched by
    /// HasVisitedMapPosition.
    /// </summary>
    public List<Tin.IntPair> mapList = new List<Tin.IntPair>();
    /// <summary>
    /// Items moved out by stash, held until unstash copies them back.
    /// </summary>
    public Hashtable stashedInventory = new Hashtable();
    public Hashtable superStashedInventory = new Hashtable();

    /// <summary>
    /// Cache from item type to the items of that type with nonzero quantity, rebuilt by
    /// buildTypeMap during refreshStats. The type queries use it whenever it is non-empty and scan
    /// inventory otherwise.
    /// </summary>
    private Hashtable typeMap = new Hashtable();

    /// <summary>
    /// Cache from an action's "cause" string to the items carrying an action with that cause; read
    /// by GetItemsWithEffect.
    /// </summary>
    private Hashtable effectMap = new Hashtable();

    /// <summary>
    /// Items with bonusValue that are not of an equip, healing or buff type; equippedItems adds
    /// them to every equipped set.
    /// </summary>
    private ArrayList bonusItems = new ArrayList();
    /// <summary>
    /// Last map position string set by a mapPosition meta entry.
    /// </summary>
    public string mapPosition = string.Empty;

    /// <summary>
    /// Game data used for item lookups. While it is null, modifyWithSection and clearSection return
    /// early and pickups fall back to ad-hoc items.
    /// </summary>
    public Book book;
    public ArrayList equipTypes = new ArrayList ();
    public ArrayList stashTypes = new ArrayList();
    public ArrayList superStashTypes = new ArrayList();
    public ArrayList tempTypes = new ArrayList();

    /// <summary>
    /// Gives this character each item listed in the shared comma-separated PlayerPrefs key that it
    /// does not already hold, with quantity 1. The list lives outside any save, so such items
    /// follow the player into every character.
    /// </summary>
    private void loadPersistentItems()
    {
        string persistent_list = PlayerPrefs.GetString("BBPERSISTENT_DEFAULT_KEY", string.Empty);

        if (persistent_list == null || persistent_list.Length < 1)
        {
            return;
        }
        string[] persistent_ids = persistent_list.Split(',');
        foreach (string persistent_id in persistent_ids)
        {
            BBInventoryItem inventory_item = InventoryItem(persistent_id);
            if (inventory_item != null)
            {
                continue;
            }
            pickupItemWithID(persistent_id, 1);
        }
    }

    /// <summary>
    /// Adds an item, or merges it into an existing entry with the same gameID through
    /// incrementItem. Achievement notification and the persistent list update happen in both cases.
    /// Only a new entry gets a fresh pickupOrder, so a merged item keeps its first pickup order.
    /// </summary>
    public void pickupItem(BBInventoryItem item)
    {
        if (AchievementController.instance)
        {
            AchievementController.instance.DidPickup(item);
        }

        // Persistent items are added to the PlayerPrefs list, with a Hashtable used as a set so
        // each ID is stored once. The rebuilt list follows the Hashtable's own enumeration order.
        if (item.type == "persistent")
        {
            string persistent_list = PlayerPrefs.GetString("BBPERSISTENT_DEFAULT_KEY", string.Empty);
            string[] persistent_ids = persistent_list.Split(',');
            Hashtable persistent_id_set = new Hashtable();
            foreach (string persistent_id in persistent_ids)
            {
                persistent_id_set[ persistent_id ] = persistent_id;
            }
            persistent_id_set[ item.gameID ] = item.gameID;
            string updated_list = string.Empty;
            foreach (string persistent_id in persistent_id_set.Values)
            {
                if (updated_list.Length > 0)
                {
                    updated_list = updated_list + "," + persistent_id;
                }
                else
                {
                    updated_list = persistent_id;
                }
            }
            PlayerPrefs.SetString("BBPERSISTENT_DEFAULT_KEY", updated_list);
        }

        TIN.Bug("character", "Picking up " + item.quantity + " of " + item.name + "/" + item.gameID + "/" + item.type);

        BBInventoryItem existingItem = InventoryItem(item.gameID);
        if (existingItem != null)
        {
            incrementItem(item);
            return;
        }
        item.pickupOrder = pickupIndex++;
        inventory[ item.gameID ] = item;
    }

    /// <summary>
    /// Drops only from an item the character is carrying (see carryingItem), so a missing or empty
    /// item is not pushed below zero.
    /// </summary>
    public void dropItem(BBInventoryItem item)
    {
        if (!carryingItem(item.gameID))
        {
            return;
        }

        decrementItem(item);
    }

    /// <summary>
    /// Debug console command; the optional second argument is the quantity and defaults to 1.
    /// </summary>
    [Tin.ConsoleCommand("pickup", "Picks up item {0}, amount of {1}", "debug")]
    public static void pickupFromConsole(params string[] args)
    {
        int qty = (args.Length > 1)? ConfigManager.parseInt(args [ 1 ]) : 1;

        BBGameController.instance.character.pickupItemWithID (args[ 0 ], qty);
    }
    public void pickupItemWithID(string itemID, int quantity)
    {
        pickupItemWithID(itemID, quantity, 0);
    }

    /// <summary>
    /// Creates an item without book data, with type "hidden" and the ID used as its name.
    /// </summary>
    public void pickupAdHocItemWithID(string gameID, int quantity, int slots)
    {
        BBInventoryItem item = new BBInventoryItem(gameID, "hidden", gameID, quantity, slots);
        pickupItem(item);
    }

    /// <summary>
    /// Builds a full item from the book's definition of gameID, with the given quantity and slots
    /// written into that definition, then picks it up. Without a book or a definition, an ad-hoc
    /// hidden item is used instead.
    /// </summary>
    public void pickupItemWithID(string gameID, int quantity, int slots)
    {
        if (book == null)
        {
            TIN.Bug("character", "NO BOOK ASSIGNED TO CHARACTER");
            pickupAdHocItemWithID(gameID, quantity, slots);
            return;
        }
        if (gameID == null)
        {
            TIN.Bug("character", "NO GAMEID TO PICKUP");
            return;
        }
        Hashtable itemHash = book.gameObjectWithID(gameID);
        if (itemHash == null)
        {


            TIN.Bug("character", "CANNOT FIND GAME ID: " + gameID + ", creating AdHoc Item");
            pickupAdHocItemWithID(gameID, quantity, slots);
            return;
        }

        itemHash[ "quantity" ] = quantity;
        itemHash[ "slots" ] = slots;
        BBInventoryItem item = new BBInventoryItem (itemHash);
        TIN.Bug("character", "picking up item " + item.name + ", qty " + item.quantity + ", type " + item.type);
        pickupItem(item);
    }

    public void dropItemWithID(string itemID, int quantity)
    {
        dropItemWithID(itemID, quantity, 0);
    }

    /// <summary>
    /// Builds a lookup item carrying the quantity and slots to remove, with type and name taken
    /// from the book when it knows the ID. dropItem then decrements the held entry with the same
    /// key.
    /// </summary>
    public void dropItemWithID(string gameID, int quantity, int slots)
    {
        BBInventoryItem item = new BBInventoryItem (gameID, string.Empty, string.Empty, quantity, slots);
        Hashtable itemHash = book.gameObjectWithID(gameID);
        if (itemHash != null)
        {
            item.type = itemHash[ "type" ] as string;
            item.name = itemHash[ "name" ] as string;
        }
        dropItem(item);
    }

    /// <summary>
    /// Consumes one use of an item. An "&lt;id&gt;_used" marker is picked up first, even when the
    /// item is not carried. A carried item then either picks up each bonus entry, or runs its
    /// onUseItem actions, or simply loses one from its quantity. Stats are refreshed at the end.
    /// </summary>
    public void useItem(BBInventoryItem item)
    {
        Debug.Log("use item " + item.gameID);
        useItemSpecialCases(item);

        pickupItemWithID(item.gameID + "_used", 1);

        if (!carryingItem(item.gameID))
        {
            // cannot use something that you do not carry
            // cannot go into negatives
            // complete amount
            return;
        }

        if (item.bonusID != null)
        {
            // One unit is used per bonus entry. For example, a potion with quantity 2 and bonuses
            // stamina 4 and luck 1 adds 4 stamina and 1 luck and ends at quantity 0.
            for (int i = 0; i < item.bonusID.Count; ++i)
            {
                Debug.Log("use item " + item.name + " for " + item.bonusID[ i ] + ":" + item.bonusValue[ i ]);

                pickupItemWithID(item.bonusID[ i ] as string, Mercury.MercuryFilter.IntFromWorldValue(item.bonusValue[ i ]));
                item.resetQuantity(item.quantity - 1);
            }
        }
        else if (item.action != null)
        {
            for (int i = 0; i < item.action.Count; ++i)
            {
                // call raw
                Hashtable actionEntry = item.action[ i ] as Hashtable;
                if (actionEntry.ContainsKey("cause") && string.Equals(
                        actionEntry["cause"] as string, "onUseItem"))
                {
                    Hashtable effect = actionEntry[ "effect" ] as Hashtable;
                    // Quantity falls only when doChunk reports the effect as done.
                    if (MercuryMouseActions.doChunk(effect))
                    {
                        item.resetQuantity(item.quantity - 1);
                    }
                }
            }
        }
        else
        {
            item.resetQuantity(item.quantity - 1);
        }
        // updates combat stats
        refreshStats();
    }

    /// <summary>
    /// Using the item whose ID matches the config's potion of fortune ID also picks up the config's
    /// max luck item.
    /// </summary>
    public void useItemSpecialCases(BBInventoryItem item)
    {
      string fortunePotionID = ConfigManager.instance.stringForKey("ff potion of fortune gameID");
      if(fortunePotionID!= null && fortunePotionID == item.gameID) {
          string maxLuckItemID = ConfigManager.instance.stringForKey("ff potion of fortune max luck gameID");
          pickupItemWithID(maxLuckItemID, 1);
      }
    }

    /// <summary>
    /// Removes every inventory item whose type is in tempTypes. A recently visited section keeps
    /// them unless force is set. Keys are collected first because removing from a Hashtable while
    /// enumerating it throws InvalidOperationException.
    /// </summary>
    public void purgeTemporaryItems(int sectionID, bool force = false)
    {
        if(recentlyVisitedSection(sectionID) && !force)
        {
            return;
        }
        ArrayList doomedItems = new ArrayList();
        foreach (string key in inventory.Keys)
        {
            BBInventoryItem item = inventory[ key ] as BBInventoryItem;

            if (tempTypes.Contains(item.type))
            {
                doomedItems.Add(key);
            }
        }

        foreach (string doomed in doomedItems)
        {
            inventory.Remove(doomed);
        }
    }

    /// <summary>
    /// Moves all items whose type is in superStashTypes into superStashedInventory, collecting keys
    /// first for the same enumeration reason as purgeTemporaryItems.
    /// </summary>
    public void superStash()
    {
        // Remove all stashable items
        ArrayList candidates = new ArrayList();
        foreach (string key in inventory.Keys)
        {
            BBInventoryItem item = inventory[ key ] as BBInventoryItem;

            if (superStashTypes.Contains(item.type))
            {
                candidates.Add(key);
            }
        }

        foreach (string key in candidates)
        {
            BBInventoryItem item = inventory[ key ] as BBInventoryItem;

            superStashedInventory[ key ] = item;
            inventory.Remove(key);
        }
    }

    /// <summary>
    /// Copies every super-stashed item back into inventory, replacing any inventory entry with the
    /// same key, then empties the stash.
    /// </summary>
    public void superUnstash()
    {
        // Remove all stashed items
        foreach (string key in superStashedInventory.Keys)
        {
            inventory[ key ] = superStashedInventory[ key ];
        }
        superStashedInventory.Clear();
    }

    /// <summary>
    /// Same move as superStash, but for stashTypes into stashedInventory.
    /// </summary>
    public void stash()
    {
        // Remove all stashable items
        ArrayList candidates = new ArrayList();
        foreach (string key in inventory.Keys)
        {
            BBInventoryItem item = inventory[ key ] as BBInventoryItem;

            if (stashTypes.Contains(item.type))
            {
                candidates.Add(key);
            }
        }

        foreach (string key in candidates)
        {
            BBInventoryItem item = inventory[ key ] as BBInventoryItem;

            stashedInventory[ key ] = item;
            inventory.Remove(key);
        }
    }

    /// <summary>
    /// Copies stashed items back into inventory under their keys, replacing same-key entries picked
    /// up in the meantime, then clears the stash.
    /// </summary>
    public void unstash()
    {
        // Remove all stashed items
        foreach (string key in stashedInventory.Keys)
        {
            inventory[ key ] = stashedInventory[ key ];
        }
        stashedInventory.Clear();
    }

    /// <summary>
    /// Collects the items whose type is "bookmark", in Hashtable enumeration order.
    /// </summary>
    public ArrayList bookmarks()
    {
        ArrayList result = new ArrayList();
        foreach (BBInventoryItem item in inventory.Values)
        {
            if (item.type == "bookmark")
            {
                result.Add(item);
            }
        }
        return result;
    }

    /// <summary>
    /// The bookmark list is built first, so removing its items from inventory does not disturb an
    /// ongoing enumeration.
    /// </summary>
    public void clearBookmarks()
    {
        ArrayList marks = bookmarks();
        foreach (BBInventoryItem item in marks)
        {
            inventory.Remove(item.gameID);
        }
    }

    /// <summary>
    /// Works out the equipped set. All equipped flags are cleared, the best item of each equip type
    /// is added (see bestStatOfType), and then bonusItems from the last buildTypeMap are added.
    /// Every collected item is flagged equipped except ailment, perk and healing types, which are
    /// still returned.
    /// </summary>
    public ArrayList equippedItems()
    {
        foreach (BBInventoryItem item in inventory.Values)
        {
            item.equipped = false;
        }

        BBMutableSet result = new BBMutableSet();

        foreach (string type in equipTypes)
        {
            BBInventoryItem item = bestStatOfType(type);
            if (item != null)
            {
                TIN.Bug("character", "Equipping " + item.name + " as type " + type);
                result.Add(item);
            }
        }

        result.AddItemsFromArrayList(bonusItems);

        foreach(var item in result.AllItems())
        {
            if (item.type == "ailment") continue;
            if (item.type == "perk") continue;
            if (item.type == "healing") continue;
            item.equipped = true;
        }


        return result.AllItems();
    }

    public ArrayList __bonusItems()
    {
        return bonusItems;
    } // COUPLING - GameController

    /// <summary>
    /// Sets the named stat item's quantity to this item's statValue, raising anything at or below
    /// zero to 1. It overwrites the value rather than adding to it, so with several items the last
    /// one processed wins.
    /// </summary>
    public void applyStatForItem(BBInventoryItem item)
    {
        if (item.statID != null && item.quantity > 0)
        {
            BBInventoryItem original = InventoryItem(item.statID);
            if (original == null)
            {
                Debug.Log("CANNOT FIND STAT: " + item.statID);
                return;
            }
            Debug.Log(item.name + ":" + item.statValue + ":" + item.statID);
            original.quantity = item.statValue;
            if (original.quantity <= 0) original.quantity = 1;
        }
    }

    /// <summary>
    /// Adds an item's bonuses to the bonusQuantity of the named stat items, scaled by the item's
    /// quantity. A stats table takes precedence over the bonusID list. For example, a quantity-2
    /// item with stats {skill: 3} adds 6 to skill. A null stats value adds a flat 1, not scaled.
    /// Results below zero are raised to 0.
    /// </summary>
    public void applyBonusForItem(BBInventoryItem item)
    {
        if (item.quantity == 0)
        {
            return; // no effect
        }

        if (item.stats != null)
        {
            foreach (string bonusID in item.stats.Keys)
            {
                if(bonusID.IsNullOrEmpty()) continue;
                BBInventoryItem original = InventoryItem(bonusID);
                if (original == null)
                {
                    continue;
                }

                int value = (item.stats[ bonusID ] != null) ? (Mercury.MercuryFilter.IntFromWorldValue(item.stats[ bonusID ]) * item.quantity) : 1;
                original.bonusQuantity += value;
                if (original.bonusQuantity <= 0) original.bonusQuantity = 0;
            }
        }
        else if (item.bonusID != null)
        {
            for (int i = 0; i < item.bonusID.Count; ++i)
            {
                if (item.bonusID[ i ] == null)
                {
                    continue;
                }

                BBInventoryItem original = InventoryItem(item.bonusID[ i ] as string);
                if (original == null)
                {
                    continue;
                }

                // A bonusID without a matching bonusValue counts as 1.
                object value = item.bonusValue.Count > i ? item.bonusValue[ i ] : 1;

                original.bonusQuantity += Mercury.MercuryFilter.IntFromWorldValue(value) * item.quantity;

                // In GA-style inventories, a zero total from an attack, ranged or defend item is
                // raised to 1.
                if (ConfigManager.instance.boolForKey("GAStyleInventory"))
                {
                    if (original.bonusQuantity == 0 && item.type == "attackStat")
                    {
                        original.bonusQuantity = 1; // if a ranged weapon is picked up then it set the bonus to 0 from the melee weapon
                    }
                    if (original.bonusQuantity == 0 && item.type == "rangedAttackStat")
                    {
                        original.bonusQuantity = 1; // if a melee weapon is picked up then it set the bonus to 0 from the ranged weapon
                    }
                    if (original.bonusQuantity == 0 && item.type == "defendStat")
                    {
                        original.bonusQuantity = 1; // if a armor is picked up then it set the bonus to 0 from the melee weapon
                    }
                }
                if (original.bonusQuantity <= 0) original.bonusQuantity = 0;
            }
        }
    }

    /// <summary>
    /// Recomputes all stats from scratch. Bonuses are cleared, typeMap and the other caches are
    /// rebuilt, and in GA-style inventories the best attack, defend and ranged items are set to
    /// quantity 1. Core stats from equipped items are applied first, bonuses second, and finally
    /// the attack and defend items are capped at their slots.
    /// </summary>
    public void refreshStats()
    {
        foreach (BBInventoryItem item in inventory.Values)
        {
            item.setNoBonus();
        }

        buildTypeMap();

        BBInventoryItem attack_stat = null, defend_stat = null, rattack_stat = null;
        if (ConfigManager.instance.boolForKey("GAStyleInventory"))
        {
            attack_stat = bestStatOfType("attackStat");
            if (attack_stat != null) attack_stat.quantity = 1;
            defend_stat = bestStatOfType("defendStat");
            if (defend_stat != null) defend_stat.quantity = 1;
            rattack_stat = bestStatOfType("rangedAttackStat");
            if (rattack_stat != null) rattack_stat.quantity = 1;
        }

        // equippedItems relies on the typeMap and bonusItems just rebuilt, so buildTypeMap must
        // come first.
        ArrayList items = equippedItems();

        // first check for core stats - they are immutable except by override
        foreach (BBInventoryItem item in items)
        {
            if (item.statValue != 0)
            {
                applyStatForItem(item);
            }
        }

        foreach (BBInventoryItem item in items)
        {
            if (item.bonusValue != null || item.stats != null)
            {
                applyBonusForItem(item);
            }
        }

        if (attack_stat != null && attack_stat.quantity > attack_stat.slots)
        {
            attack_stat.quantity = attack_stat.slots;
        }
        if (defend_stat != null && defend_stat.quantity > defend_stat.slots)
        {
            defend_stat.quantity = defend_stat.slots;
        }
    }

    /// <summary>
    /// Returns the first equipped item of a type. For melee, armour and rangedAttackStat, a new
    /// item is built each call from the config's default name when none is equipped; that item is
    /// not added to inventory.
    /// </summary>
    public BBInventoryItem equippedItemOfType(string itemType)
    {
        ArrayList items = equippedItems();

        foreach (BBInventoryItem item in items)
        {
            if (item.type == itemType)
            {
                return item;
            }
        }

        if (itemType == "melee")
        {
            // we need to have a default "unarmed" weapon item
            // players can have different fighting statistics...
            // but equipping nothing doesn't lead us to anything like that...

            string default_weapon = ConfigManager.instance.stringForKey("default no weapon");
            return new BBInventoryItem(default_weapon, "melee", default_weapon, 1, 0);
        }
        // we do the same for armour
        // (make use of "NOTHING" object, not data-object...)
        if (itemType == "armour")
        {
            string default_armour = ConfigManager.instance.stringForKey("default no armour");
            return new BBInventoryItem (default_armour, "melee", default_armour, 1, 0);
        }
        if (itemType == "rangedAttackStat")
        {
            string default_ranged = ConfigManager.instance.stringForKey("default no ranged");
            return new BBInventoryItem (default_ranged, "rangedAttackStat", default_ranged, 1, 0);
        }

        return null;
    }


    /// <summary>
    /// Concatenates allItemsOfType for each type in order; an item is listed once per matching
    /// type.
    /// </summary>
    public List<BBInventoryItem> allItemsWithTypes(List<string> types)
    {
        List<BBInventoryItem> result = new List<BBInventoryItem>();
        foreach (string type in types)
        {
            List<BBInventoryItem> items = allItemsOfType(type);
            if (items != null && items.Count > 0)
                result.AddRange(items);
        }
        return result;
    }

    /// <summary>
    /// Lists items of one type. With a built typeMap, zero-quantity items are skipped and an
    /// unknown type gives an empty list. The fallback scan of inventory does not check quantity.
    /// </summary>
    public List<BBInventoryItem> allItemsOfType(string itemType)
    {
        List<BBInventoryItem> result = new List<BBInventoryItem>();

        if (typeMap.Count > 0)
        {
            ArrayList items = typeMap[ itemType ] as ArrayList;

            if (items == null)
            {
                return result;
            }

            foreach (BBInventoryItem item in items)
            {
                if (item == null)
                {
                    continue;
                }

                if (item.quantity == 0)
                {
                    continue;
                }
                result.Add(item);
            }
            return result;
        }

        foreach (string key in inventory.Keys)
        {
            BBInventoryItem item = inventory[ key ] as BBInventoryItem;
            if (item == null)
            {
                continue;
            }
            if (item.type == itemType)
            {
                result.Add(item);
            }
        }

        return result;
    }

    /// <summary>
    /// Multi-type form of allItemsOfType with the same typeMap rule. In the fallback scan, results
    /// follow inventory order rather than the order of itemTypes.
    /// </summary>
    public List<BBInventoryItem> allItemsOfTypes(params string[] itemTypes)
    {
        List<BBInventoryItem> result = new List<BBInventoryItem>();

        if (typeMap.Count > 0)
        {
            foreach (string itemType in itemTypes)
            {
                ArrayList items = typeMap[ itemType ] as ArrayList;

                if (items == null)
                {
                    continue;
                }

                foreach (BBInventoryItem item in items)
                {
                    if (item == null)
                    {
                        continue;
                    }

                    if (item.quantity == 0)
                    {
                        continue;
                    }
                    result.Add(item);
                }
            }
            return result;
        }

        foreach (string key in inventory.Keys)
        {
            foreach (string type in itemTypes)
            {
                BBInventoryItem item = inventory[ key ] as BBInventoryItem;
                if (item == null)
                {
                    continue;
                }
                if (item.type == type)
                {
                    Debug.Log(item + ":" + item.quantity);
                    result.Add(item);
                }
            }
        }

        return result;
    }


    /// <summary>
    /// Picks the item of a type with the highest pickupOrder; sorting ascending puts it last.
    /// </summary>
    public BBInventoryItem mostRecentItemOfType(string itemType)
    {
        List<BBInventoryItem> items = allItemsOfType(itemType);
        if (items.Count == 0)
        {
            return null;
        }

        items.Sort(compareItemsByPickupOrder);
        return items[ items.Count - 1 ];
    }

    /// <summary>
    /// Orders by pickupOrder ascending, with nulls first.
    /// </summary>
    static int compareItemsByPickupOrder(BBInventoryItem a, BBInventoryItem b)
    {
        if (a == null)
        {
            if (b == null)
            {
                return 0;
            }
            return -1;
        }
        if (b == null)
        {
            return 1;
        }

        if (a.pickupOrder > b.pickupOrder)
        {
            return 1;
        }
        if (a.pickupOrder == b.pickupOrder)
        {
            return 0;
        }
        return -1;
    }

    /// <summary>
    /// Returns one item of a type. Items from typeMap may have dropped to zero since it was built;
    /// those are skipped except lifeStat items. If typeMap gives nothing, the inventory scan
    /// returns the first item of the type without checking quantity. "First" follows Hashtable
    /// order.
    /// </summary>
    public BBInventoryItem firstItemOfType(string itemType)
    {
        if (typeMap.Count > 0 && typeMap[ itemType ] != null)
        {
            foreach (BBInventoryItem item in (typeMap[ itemType ] as ArrayList))
            {
                if (item == null)
                {
                    continue;
                }

                // A lifeStat item is returned even at zero quantity.
                if (item.type == "lifeStat")
                {
                    return item;
                }
                if (item.quantity == 0)
                {
                    continue;
                }
                return item;
            }
        }

        foreach (string key in inventory.Keys)
        {
            BBInventoryItem item = inventory[ key ] as BBInventoryItem;
            if (item == null)
            {
                continue;
            }
            if (item.type == "lifeStat" && itemType == "lifeStat")
            {
                return item;
            }
            if (item.type == itemType)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Rebuilds the three caches from the current inventory, skipping zero-quantity items. typeMap
    /// groups items by type. bonusItems takes items with bonusValue unless their type is
    /// equippable, healing or buff. effectMap lists, under each action's cause, every item carrying
    /// it, once per cause.
    /// </summary>
    private void buildTypeMap()
    {
        TIN.Bug("character", "Building Type map");

        typeMap.Clear();
        if (effectMap == null)
            effectMap = new Hashtable();
        effectMap.Clear();
        bonusItems.Clear();

        foreach (string key in inventory.Keys)
        {
            BBInventoryItem item = inventory[ key ] as BBInventoryItem;
            if (item == null)
            {
                continue; // how can this happen?
            }

            if (item.quantity == 0)
            {
                continue; // nothing to see here
            }

            // record by old systems
            if (!typeMap.ContainsKey(item.type))
            {
                typeMap[ item.type ] = new ArrayList();
            }

            (typeMap[ item.type ] as ArrayList).Add(item);

            if (item.bonusValue == null)
            {
                continue; // no point - it doesn't do anything
            }

            if (equipTypes.Contains(item.type))
            { // by default we will consider any implicit modifiers naughty
                continue;
            }

            if (item.type == "healing" || item.type == "buff")
            {
                continue;
            }

            if (item.bonusValue != null)
            {
                bonusItems.Add(item);
            }
        }

        foreach (string key in inventory.Keys)
        {
            BBInventoryItem item = inventory[ key ] as BBInventoryItem;
            if (item == null)
            {
                continue;
            }
            if (item.quantity == 0)
            {
                continue;
            }

            if (item.action == null || item.action.Count == 0)
            {
                continue;
            }

            foreach (Hashtable bundle in item.action)
            {
                if (bundle == null)
                {
                    continue;
                }

                string cause = bundle[ "cause" ] as string;
                if (cause.IsNullOrEmpty())
                {
                    continue;
                }

                if (!effectMap.ContainsKey(cause))
                {
                    effectMap[ cause ] = new ArrayList();
                }
                if ((effectMap[ cause ] as ArrayList).Contains(item))
                {
                    continue;
                }
                (effectMap[ cause ] as ArrayList).Add(item);
            }
        }
    }

    /// <summary>
    /// Returns the items with an action of this cause as of the last buildTypeMap, or null when
    /// there are none.
    /// </summary>
    public ArrayList GetItemsWithEffect(string message)
    {
        if (effectMap.ContainsKey(message))
        {
            return effectMap[ message ] as ArrayList;
        }
        return null;
    }


    /// <summary>
    /// Finds, for each name in the book's StatNames, the item of itemType with the highest value
    /// for that stat, taking both statID/statValue and the stats table into account. It then
    /// returns the best item for targetstat if one exists, otherwise the best item for the earliest
    /// stat in StatNames order. For example, with StatNames [skill, stamina], A (stamina 3) and B
    /// (skill 2), no target gives B and target "stamina" gives A.
    /// </summary>
    public BBInventoryItem bestStatOfType(string itemType, string targetstat = "")
    {
        List<string> statNames = BBGameController.instance.book.StatNames;
        int[] bestValue = new int[ statNames.Count ];
        for (int i = 0; i < bestValue.Length; ++i)
        {
            // Starting at -1 lets items with value 0 win a stat, while -1 or lower never does.
            bestValue[ i ] = -1;
        }
        BBInventoryItem[] bestItem = new BBInventoryItem[ statNames.Count ];

        if (typeMap.Count > 0)
        {
            // With a built map only items of the requested type are examined, so no type check is
            // needed in this loop.
            ArrayList items = (ArrayList)typeMap[ itemType ];
            if (items == null)
            {
                return null;
            }

            foreach (BBInventoryItem item in items)
            {
                if (item == null)
                {
                    continue;
                }

                if (item.quantity == 0)
                {
                    continue;
                }
                if (!item.statID.IsNullOrEmpty() && statNames.Contains(item.statID))
                {
                    int nameIndex = statNames.IndexOf(item.statID);

                    if (bestValue[ nameIndex ] < item.statValue)
                    {
                        bestValue[ nameIndex ] = item.statValue;
                        bestItem[ nameIndex ] = item;
                    }
                }
                if (item.stats != null)
                {
                    foreach (string statid in item.stats.Keys)
                    {
                        if (!statNames.Contains(statid))
                        {
                            continue;
                        }
                        int nameIndex = statNames.IndexOf(statid);
                        int value = Mercury.MercuryFilter.IntFromWorldValue(item.stats[ statid ]);
                        if (bestValue[ nameIndex ] < value)
                        {
                            bestValue[ nameIndex ] = value;
                            bestItem[ nameIndex ] = item;
                        }
                    }
                }
            }
            if (!targetstat.IsNullOrEmpty() && statNames.Contains(targetstat))
            {
                var idx = statNames.IndexOf(targetstat);
                if (bestItem[ idx ] != null)
                    return bestItem[ idx ];
            }
            for (int i = 0; i < statNames.Count; i++)

            {
                if (bestItem[ i ] != null)
                {
                    return bestItem[ i ];
                }
            }
            return null;
        }

        // Same selection as above without the cache, filtering inventory by type and skipping zero
        // quantities.
        foreach (string key in inventory.Keys)
        {
            BBInventoryItem item = inventory[ key ] as BBInventoryItem;
            if (item == null)
            {
                continue;
            }
            if (item.quantity == 0)
            {
                continue;
            }
            if (item.type == itemType)
            {
                // core stats
                if (!item.statID.IsNullOrEmpty() && statNames.Contains(item.statID))
                {
                    int nameIndex = statNames.IndexOf(item.statID);

                    if (bestValue[ nameIndex ] < item.statValue)
                    {
                        bestValue[ nameIndex ] = item.statValue;
                        bestItem[ nameIndex ] = item;
                    }
                }
                if (item.stats != null)
                {
                    foreach (string statid in item.stats.Keys)
                    {
                        if (!statNames.Contains(statid))
                        {
                            continue;
                        }
                        int nameIndex = statNames.IndexOf(statid);
                        int value = Mercury.MercuryFilter.IntFromWorldValue(item.stats[statid]);
                        if (bestValue[ nameIndex ] < value)
                        {
                            bestValue[ nameIndex ] = value;
                            bestItem[ nameIndex ] = item;
                        }
                    }
                }
            }
        }
        if (!targetstat.IsNullOrEmpty() && statNames.Contains(targetstat))
        {
            var idx = statNames.IndexOf(targetstat);
            if (bestItem[ idx ] != null)
                return bestItem[ idx ];
        }
        for (int i = 0; i < statNames.Count; i++)
        {
            if (bestItem[ i ] != null)
            {
                return bestItem[ i ];
            }
        }
        return null;
    }


    /// <summary>
    /// Returns null while no book is assigned.
    /// </summary>
    public Hashtable sectionWithID(int sectionID)
    {
        if (book == null)
        {
            return null;
        }
        return book.sectionWithID(sectionID);
    }

#region section knowledge
    /// <summary>
    /// Stores a section item under its gameID and appends its parsed numeric ID to the visit order
    /// without the duplicate check used by visitSection.
    /// </summary>
    public void PickupSection(BBInventoryItem item)
    {
        sections[ item.gameID ] = item;
        sections_ordered.Add(item.gameID.ParseInt());
    }


    /// <summary>
    /// Appends the route step from lastMapID to secID. The loop over earlier steps only logs a
    /// repeat, and the step is added either way. For example, lastMapID 12 and secID 40 add
    /// (12,40), report 12 to 40 to the player's map record and move lastMapID to 40; the same ID
    /// twice adds (40,40) and reports nothing.
    /// </summary>
    public void VisitMapPosition(int secID)
    {
        if (mapList == null)
        {
            mapList = new List<Tin.IntPair>();
        }

        var not_visited = true;
        if (mapList.Count > 0)
        {
            foreach (Tin.IntPair x in mapList)
            {
                if (x.Equals(lastMapID, secID))
                {
                    not_visited = false;
                    Debug.Log("already visited section " + secID + " via " + lastMapID);
                    break;
                }
            }
        }
        // set enable if we have actual map ....
        Tin.Data.Set("enable_map", BBGameController.instance.book.bookData.Map != null);
        mapList.Add(new Tin.IntPair(lastMapID, secID));
        if (lastMapID != secID) {
            BBGameController.instance.Player.AddMapLocation(BBGameController.instance.book.ID, lastMapID, secID);
            lastMapID = secID;
        }
    }

    /// <summary>
    /// Looks up a section in the route. exit gets the destination of the first step leaving it and
    /// entry gets the origin of the first step reaching it, and 0 means none found. For
    /// [(1,5),(5,9)] and section 5, entry is 1, exit is 9 and the result is true. A step from a
    /// section to itself only sets exit.
    /// </summary>
    public bool HasVisitedMapPosition(int sectionID, out int entry, out int exit)
    {
        entry = 0;
        exit = 0;

        bool visited = false;
        if (mapList == null)
        {
            return false; // unvisited
        }
        foreach ( Tin.IntPair pair in mapList)
        {
            if (pair.A == sectionID)
            {
                if (exit == 0)
                {
                    exit = pair.B;
                }
                visited = true;
            }
            else if (pair.B == sectionID)
            {
                if (entry == 0)
                {
                    entry = pair.A;
                }
                visited = true;
            }
        }
        return visited;
    }

    /// <summary>
    /// Marks a section visited and adds it to the visit order once, so sections_ordered keeps
    /// first-visit order.
    /// </summary>
    public void visitSection(int sectionID)
    {
        if (sections == null)
        {
            sections = new Hashtable();
        }

        if (sections_ordered == null)
        {
            sections_ordered = new List<int>();
        }
        string section_key = visitedSectionKey(sectionID);
        sections[ section_key ] = true;

        if(!sections_ordered.Contains(sectionID))
            sections_ordered.Add(sectionID);

        if (mapList.Count > 0)
        {
            Tin.Data.Set("enable_map", BBGameController.instance.book.bookData.Map != null);
        }
    }

    public string visitedSectionKey(int sectionID)
    {
        return "_sv" + sectionID;
    }

    /// <summary>
    /// An entry in sections wins, including false from clearSection; without one, a carried
    /// "_sv&lt;id&gt;" inventory item counts as a visit.
    /// </summary>
    public bool visitedSection(int sectionID)
    {
        if (sections == null)
        {
            return false;
        }
        if(sections.ContainsKey(visitedSectionKey(sectionID)))
            return (bool)sections[visitedSectionKey(sectionID)];
        return carryingItem(visitedSectionKey(sectionID));
    }

    /// <summary>
    /// String form of visitedSection; unlike the int form it does not guard against a null sections
    /// table.
    /// </summary>
    public bool visitedSection(string sectionID)
    {
        if(sections.ContainsKey("_sv" + sectionID))
            return (bool)sections[ "_sv" + sectionID ];
        return carryingItem("_sv" + sectionID);
    }

    /// <summary>
    /// Decides whether a section counts as the one just visited. Section 1 is special once two or
    /// more sections are recorded: it counts only when it is the last entry of sections_ordered.
    /// Otherwise the check is currentSectionID. A fresh character has currentSectionID 1, so a
    /// first entry into section 1 counts as recent.
    /// </summary>
    public bool recentlyVisitedSection(int sectionID)
    {
        if (sectionID == 1 && sections_ordered != null && sections_ordered.Count >1)
        {
            if (sections_ordered[ sections_ordered.Count - 1 ] == sectionID)
            {
                return true;
            }
            return false;
        }

        if(currentSectionID == sectionID)
            return true;

        return false;
    }


    /// <summary>
    /// Renames the most recent characterName item, or picks up a new one with that name.
    /// </summary>
    public void setName(string newName)
    {
        BBInventoryItem item = mostRecentItemOfType("characterName");
        if (item != null)
        {
            item.name = newName;
            return;
        }

        BBInventoryItem newItem = new BBInventoryItem("characterName", "characterName", newName, 1, 0);
        pickupItem(newItem);
    }

    /// <summary>
    /// The fallbacks below call setName, but item is not fetched again, so this call still returns
    /// the literal; later calls find the new item.
    /// </summary>
    public string name()
    {
        BBInventoryItem item = mostRecentItemOfType("characterName");
        if (item == null)
        {
            if (!BBGameController.instance.Player.PlayerName.IsNullOrEmpty())
                setName(BBGameController.instance.Player.PlayerName);
            else if (ConfigManager.instance.stringForKey("default name") != null)
                setName(ConfigManager.instance.stringForKey("default name"));
        }
        if (item == null)
        {
            return "Tin Man";
        }
        return item.name;
    }

    /// <summary>
    /// Uses the most recent characterSprite item's name as a portrait name, otherwise the player's
    /// sprite number.
    /// </summary>
    public Sprite sprite()
    {
        BBInventoryItem item = mostRecentItemOfType("characterSprite");
        if (item == null)
        {
            return ResourceMaster.GetPortrait(ref BBGameController.instance.Player.SpriteNumber);
        }

        return ResourceMaster.GetPortraitByName(item.name);
    }

    /// <summary>
    /// Looks up an item by exact key first and retries in lower case when that key is absent. A
    /// missing key gives null.
    /// </summary>
    public BBInventoryItem InventoryItem(string gameID)
    {
        if (gameID == null)
        {
            return null;
        }

        if (!inventory.ContainsKey(gameID))
        {
            gameID = gameID.ToLower();
        }
        return inventory[ gameID ] as BBInventoryItem;
    }

    /// <summary>
    /// True only when the item exists with a positive quantity, or with any quantity if it has the
    /// canbenegative tag. HasItem below only checks existence.
    /// </summary>
    public bool carryingItem(string gameID)
    {
        BBInventoryItem item = InventoryItem(gameID);

        if (item == null)
        {
            // no item present
            return false;
        }
        if (item.quantity <= 0 && !item.HasTag("canbenegative"))
        {
            // the item may be present, but has been de-quantitized
            return false;
        }
        return true;
    }

    public bool HasItem(string gameID)
    {
        BBInventoryItem item = InventoryItem(gameID);
        if (item == null)
            return false;
        return true;
    }

    /// <summary>
    /// Returns quantity, not preBonusQuantity, and 0 for a missing item.
    /// </summary>
    public int InventoryItemQuantity(string gameID)
    {
        BBInventoryItem item = InventoryItem(gameID);
        if (item == null)
        {
            return 0;
        }
        return item.quantity;
    }

    /// <summary>
    /// Adds newItem's quantity and slots to the held entry. The result is capped by the updated
    /// slots when slots is positive, then by the quantity of a "max_&lt;id&gt;" item when that is
    /// positive. For example, preBonus 3 plus 4 with slots 5 gives 5, and max_&lt;id&gt; at 4
    /// lowers it to 4.
    /// </summary>
    public void incrementItem(BBInventoryItem newItem)
    {
        BBInventoryItem oldItem = inventory[ newItem.gameID ] as BBInventoryItem;

        int new_quantity = oldItem.preBonusQuantity + newItem.quantity;
        oldItem.slots += newItem.slots;

        if (oldItem.slots > 0 && new_quantity > oldItem.slots)
        {
            new_quantity = oldItem.slots;
        }

        string max_gameID = maxItemGameIDforGameID(newItem.gameID);
        int max_item_qty = InventoryItemQuantity(max_gameID);
        if (max_item_qty > 0 && new_quantity > max_item_qty)
        {
            new_quantity = max_item_qty;
        }

        oldItem.resetQuantity(new_quantity);
    }

    public string maxItemGameIDforGameID(string gameID)
    {
        return "max_" + gameID;
    }

    /// <summary>
    /// Subtracts quantity and slots from the held entry. The result is capped by positive slots,
    /// floored at 0 unless the item is tagged canbenegative, then raised to the quantity of a
    /// "min_&lt;id&gt;" item when that is positive. For example, preBonus 5 minus 7 gives -2, then
    /// 0, then 1 if min_&lt;id&gt; holds 1.
    /// </summary>
    public void decrementItem(BBInventoryItem newItem)
    {
        BBInventoryItem oldItem = inventory[ newItem.gameID ] as BBInventoryItem;

        int new_quantity = oldItem.preBonusQuantity - newItem.quantity;
        oldItem.slots -= newItem.slots;

        if (oldItem.slots > 0 && new_quantity > oldItem.slots)
        {
            new_quantity = oldItem.slots;
        }

        if (new_quantity < 0 && !oldItem.HasTag("canbenegative"))
        {
            new_quantity = 0;
        }

        string min_gameID = minItemGameIDforGameID(newItem.gameID);
        int min_item_qty = InventoryItemQuantity(min_gameID);

        if (min_item_qty > 0 && new_quantity < min_item_qty)
        {
            new_quantity = min_item_qty;
        }
        oldItem.resetQuantity(new_quantity);
    }

    public string minItemGameIDforGameID(string gameID)
    {
        return "min_" + gameID;
    }

    /// <summary>
    /// Logs every item's inventory description with an equipped marker and its pickup order.
    /// </summary>
    public void dumpInventory()
    {
        string equipped = string.Empty;
        foreach (string key in inventory.Keys)
        {
            BBInventoryItem item = inventory[ key ] as BBInventoryItem;
            if (item == null)
            {
                continue;
            }

            if (item.equipped)
            {
                equipped = "(EQUIPPED)";
            }
            else
            {
                equipped = string.Empty;
            }

            Debug.Log("-->" + item.inventoryDescription() + equipped + " (" + item.pickupOrder + ")");
        }
    }

    /// <summary>
    /// Linear search giving the position of item in itemList, or -1 when absent or when the list is
    /// null.
    /// </summary>
    public int indexOfItem(string item, string[] itemList)
    {
        int i = 0;
        if (itemList == null)
        {
            return -1;
        }
        foreach (string anitem in itemList)
        {
            if (anitem == item)
            {
                return i;
            }
            ++i;
        }
        return -1;
    }

    public BBInventoryItem bestDamage()
    {
        return bestStatOfType("damage");
    }

    public void handleCommand(string raw)
    {
        BBGameEngineCommand.handleCommand(raw);
    }

    /// <summary>
    /// Bookmarks are available with the UnlimitedBookmarks item, the allowUnlimitedBookmarks config
    /// flag or the debug permission. Otherwise it takes a positive unused count stored in
    /// PlayerPrefs.
    /// </summary>
    public bool hasBookmarks()
    {
        if (InventoryItemQuantity("UnlimitedBookmarks") > 0 ||
            ConfigManager.Get<bool>("allowUnlimitedBookmarks") ||
            BBGameController.instance.Player.Permissions.Contains("debug"))
            return true;
        if (PlayerPrefs.GetInt("BBUnusedBookmarkCount", 0) > 0)
            return true;
        return false;
    }

    /// <summary>
    /// Section the map route was last at. VisitMapPosition starts each new step from it, and the
    /// Hashtable constructor restores it from the last saved step; a new character starts at 0.
    /// </summary>
    private int lastMapID;

    /// <summary>
    /// Counts the entries in sections_ordered, which visitSection adds once per distinct section.
    /// </summary>
    public int stepNumber() {
        return sections_ordered.Count;
    }
#endregion section knowledge
}
