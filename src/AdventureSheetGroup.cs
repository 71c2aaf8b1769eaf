/*
 * Shows one inventory group: a localised title and one object for each item whose type is in the
 * group's categories. Setup takes the config and builds the objects. SetCategories releases them
 * all and rebuilds for a new category list. UpdateDisplay reconciles the shown objects with the
 * character's current inventory and hides the group when its config says to. Item objects are
 * spawned through ObjectMaster and released with PoolDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Tin;

public class AdventureSheetGroup : MonoBehaviour
{
    public LocalisedTMP Title;
        
    /// <summary>
    /// Item objects keyed by item gameID; the dictionary is created in Setup, so SetCategories and
    /// UpdateDisplay need Setup to have run first.
    /// </summary>
    public Dictionary<string, AdventureSheetInventoryObject> Objects;

    private Mercury.Book.InventoryLayout.InventoryConfig _config;
    private string[] categories;

    [SerializeField]
    private Transform object_parent;
    
    public bool setup = false;

    // Use this for initialization
    void Start()
    {
        if(object_parent == null) {
            // With no serialized parent, items are placed directly under the group.
            object_parent = transform;
        }
    }

    public void Setup(Mercury.Book.InventoryLayout.InventoryConfig config, Character c) {

        _config = config;

        if(config.configTitle != null) {
            Title.SetLabelContentKey(config.configTitle);
        }

        Objects = new Dictionary<string, AdventureSheetInventoryObject>();
        // Categories come from the config here, but SetCategories can later replace them, as
        // AdventureSheet does for its leftover group.
        this.categories = config.categories;

        UpdateDisplay();

        setup = true;
    }

    public void SetCategories(string[] s) {
        // Keys are copied first because removing from a Dictionary while enumerating it throws.
        List<string> keys = new List<string>(Objects.Keys);
        foreach(var key in keys) {
            Objects[key].gameObject.PoolDestroy();
            Objects.Remove(key);
        }

        categories = s;
        UpdateDisplay();
    }

    public void UpdateDisplay() {
        
        // update existing ones 
        List<string> keys = new List<string>(Objects.Keys);
        List<string> updated = new List<string>();
        foreach(var key in keys) {
            var item_qty = BBGameController.instance.character.InventoryItemQuantity(key);
            // Objects whose item quantity is now zero are released; the rest are refreshed with
            // the current item, and activatable ones are moved to sibling index 1.
            if (item_qty == 0 && Objects[key] != null) {
                Objects[key].gameObject.PoolDestroy();
                Objects.Remove(key);
            } 
            else if(updated.Contains(key)) {
                Objects[key].gameObject.PoolDestroy();
                Objects.Remove(key);

            }
            else {
                Objects[key].UpdateDisplay(BBGameController.instance.character.InventoryItem(key));
                if (Objects[key].can_activate)
                {
                    Objects[key].transform.SetSiblingIndex(1);
                }
                updated.Add(key);
            }
        }
        // Adds objects for items not shown yet, skipping zero quantities and skipping the "hidden"
        // category unless the config shows hidden items.
        foreach (var category in categories) {
            if(category == "hidden" && !_config.ShowHiddenItems) {
                continue;
            }
            var items = BBGameController.instance.character.allItemsOfType(category);
            foreach (var item in items) {
                if (item.quantity == 0) {
                    continue;
                }
                if (Objects.ContainsKey(item.gameID)) {
                    continue;
                }
                AddItem(item);
            }
        }


        // hide self if nothing in group and alwaysshow is false
        var allitems = BBGameController.instance.character.allItemsOfTypes(categories);
        // The group hides itself when its categories hold no items and ShowWhenEmpty is off, or
        // when every item is hidden-typed or has zero quantity and neither ShowHiddenItems nor
        // ShowWhenEmpty is set; it never reactivates itself here.
        if(allitems.Count == 0 && !_config.ShowWhenEmpty) {
            Debug.Log("hiding " + _config.configTitle);
            gameObject.SetActive(false);
        } else {
            bool onlyHiddenOrEmpty = true;
            foreach (var item in allitems) {
                if (item.type != "hidden" && item.quantity > 0) {
                    onlyHiddenOrEmpty = false;
                }

            }

            if (onlyHiddenOrEmpty && !_config.ShowHiddenItems && !_config.ShowWhenEmpty) {
                gameObject.SetActive(false);
            }
        }
    }

    public void AddItem(BBInventoryItem item) {
        AdventureSheetInventoryObject o = ObjectMaster.Spawn("inventorygroupobject", null).GetComponent<AdventureSheetInventoryObject>();
        o.Setup(item, _config.ShowIcons, _config.ActivatableItems);
        o.transform.SetParent(object_parent, true);
        o.transform.localRotation = Quaternion.identity;
        o.transform.localScale = Vector3.one;
        o.transform.localPosition = Vector3.zero;
        
        // Keyed by gameID, the key UpdateDisplay uses to fetch the item's current quantity and
        // data.
        Objects[item.gameID] = o;
    }

}
