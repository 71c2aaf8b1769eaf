/*
 * Builds one InventoryInfo for each configured item group under this transform and refreshes them
 * together. Setup destroys the previous lists first, so calling it again replaces them rather than
 * adding more. Null items leave the column empty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A column of inventory lists, one per configured item group.
/// </summary>
public class InventoryInfoGroup : MonoBehaviour
{
    List<InventoryInfo> infos = new List<InventoryInfo>();

    public void Setup(InventoryItem[] items) {
        foreach (var info in infos) {
            Destroy(info.gameObject);
        }
        infos.Clear();

        if (items == null) return;
        foreach (var item in items) {
            // Each item's prefab must carry an InventoryInfo component.
            var info = Instantiate(item.prefab, transform).GetComponent<InventoryInfo>();
            info.Setup(item.categories, item.labelKey, item.showHiddenItems, item.showsWhenEmpty);
            infos.Add(info);
        }
    }

    public void UpdateDisplay() {
        foreach (var info in infos) {
            info.UpdateDisplay();
        }
    }
}
