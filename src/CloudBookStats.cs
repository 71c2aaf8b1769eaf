using UnityEngine;

/// <summary>
/// The stat and inventory panels a book shows: which stats appear in combat and on the sheet, the
/// one shown first, and the item groups down each side.
/// </summary>
[CreateAssetMenu]
public class CloudBookStats : ScriptableObject {
	public StatConfig[] combatStats;
	public StatConfig[] inventoryStats;
	public StatConfig priorityStat;
	public InventoryItem[] inventoryLeftItems;
	public InventoryItem[] inventoryRightItems;
}
