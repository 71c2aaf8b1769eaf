using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Inventory items without repeats, kept in the order they were first added.
/// </summary>
public class BBMutableSet {

	ItemList items = new ItemList();

	public void Add(BBInventoryItem item) {
		if (item != null && !items.Contains(item)) {
			items.Add(item);
		}
	}

	public void AddItemsFromArrayList(ArrayList list) {
		if (list == null) return;
		foreach (BBInventoryItem item in list) {
			Add(item);
		}
	}

	public ItemList AllItems() {
		ItemList copy = new ItemList();
		copy.AddRange(items);
		return copy;
	}

	/// <summary>
	/// An ArrayList whose foreach hands out BBInventoryItems directly.
	/// </summary>
	public class ItemList : ArrayList {
		public new IEnumerator<BBInventoryItem> GetEnumerator() {
			for (int i = 0; i < Count; i++) {
				yield return this[i] as BBInventoryItem;
			}
		}
	}
}
