/*
 * Lists character inventory items as instantiated elements, either all special items or those
 * filtered by the given categories. Setup stores the filter and label, then calls UpdateDisplay,
 * which destroys the old elements and builds new ones. When nothing is shown, HandleEmpty either
 * displays a localized "none" message or hides the whole object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NotificationCenter = Tin.NotificationCenter;
using UnityEngine.UI;

public class InventoryInfo : MonoBehaviour {

    public List<InventoryElement> elements; //this is in case we want to nuke the whole list

    public InventoryElement prefab;

    public Text info;

    public LocalisedText localisedText;

    protected string[] categories;
    protected bool showHiddenItems;
    protected bool showsWhenEmpty;

	public void Setup(string[] categories, string labelKey, bool showHiddenItems, bool showsWhenEmpty)
	{
		this.showHiddenItems = showHiddenItems;
		this.categories = categories;
		this.showsWhenEmpty = showsWhenEmpty;
        elements = new List<InventoryElement>();

		if (localisedText)
		{
			// An empty or null key hides the label object rather than showing a blank label.
			if (labelKey != null && labelKey != string.Empty) //if there's no label, just hide it for now
			{
				localisedText.SetLabelContentKey(labelKey);
			}
			else
			{
				localisedText.gameObject.SetActive(false);
			}
		}
		
		UpdateDisplay();
	}

	public virtual void UpdateDisplay()
	{
		ArrayList theList;

		// With showHiddenItems set, the categories filter is not used.
		if (showHiddenItems == true) {
			theList = BBInventorySorter.specialItems(BBGameController.instance.character);
		}
		else {
			theList = BBInventorySorter.filteredList(BBGameController.instance.character,categories);
		}

        if (elements != null && elements.Count > 0)
        {
            foreach (var e in elements)
            {
                Destroy(e.gameObject);
            }
            elements.Clear();
        }

        if (theList.Count == 0) {
            HandleEmpty();
            return;
        }

        // Reactivation is needed because an earlier HandleEmpty may have hidden this object.
        gameObject.SetActive(true);

		foreach (BBInventoryItem item in theList) {

			// Items with zero quantity and zero slots are skipped, so a non-empty list can still
			// end with no elements.
			if (item.quantity == 0 && item.slots == 0)
				continue;

			// Without a local prefab, Inventory.activeInstance must be set to supply the default.
			var itemPrefab = (prefab != null) ? prefab : Inventory.activeInstance.defaultPrefab;

			InventoryElement holder = Instantiate(itemPrefab, transform);

			holder.Setup(item);

            elements.Add(holder);
		}

        //if we have no elements that were shown, call the empty function
        if (elements.Count == 0) {
            HandleEmpty();
        }
        else
        {
            info.gameObject.SetActive(false);
        }
	}
	
	public void HandleEmpty() {
		if (showsWhenEmpty) {
			// Only the first category forms the key; categories {"weapon"} looks up "inventory no
			// weapon".
			var infotext = "inventory no " + categories[0];
			info.text = ConfigManager.instance.stringForKey(infotext);
			info.gameObject.SetActive(true);
		}
		else {
			gameObject.SetActive(false); //we just get rid of it
		}
	}
}
