/*
 * Fills the inventory panel's stats, info and item groups from the book's Stats config, refreshes
 * them on demand, and then resets the draggable panel's portrait limit from its height.
 */
using UnityEngine;
using Tin;
using UnityEngine.UI;

public class Inventory : MonoBehaviour {

	public static Inventory activeInstance;
	
	public InventoryElement defaultPrefab;

	public InventoryStat PriorityStat;
	public InventoryStatsGroup statsGroup;

	public InventoryInfoGroup infoGroup;
	public InventoryInfoGroup itemGroup;

	public Draggable InvPanel;
	
	public InventoryElement Name;

	void Setup()
	{
		// Without Stats nothing is set up, including the name element.
		if (BBGameController.instance.book.bookData.Stats == null)
		{
			return;
		}

		statsGroup.Setup(BBGameController.instance.book.bookData.Stats.inventoryStats);

		infoGroup.Setup(BBGameController.instance.book.bookData.Stats.inventoryLeftItems);
		itemGroup.Setup(BBGameController.instance.book.bookData.Stats.inventoryRightItems);
		if (PriorityStat)
		{
			PriorityStat.Setup(BBGameController.instance.book.bookData.Stats.priorityStat);
		}
		// The height is read after a Time.deltaTime delay, once the groups are rebuilt; a
		// 1600-unit panel gives portraitMaxY 1050.
		this.DoAfterSeconds(Time.deltaTime, () =>
		{
			InvPanel.portraitMaxY = InvPanel.GetComponent<RectTransform>().rect.height-550;
		});
		
		if (Name)
		{
			Name.Setup(BBGameController.instance.character.name(), Color.white);
		}
	}
	
	public void UpdateDisplay() {
		statsGroup.UpdateDisplay();
		
		infoGroup.UpdateDisplay();
		itemGroup.UpdateDisplay();
		if (PriorityStat)
		{
			PriorityStat.UpdateDisplay();
		}
		
		this.DoAfterSeconds(Time.deltaTime, () =>
		{
			InvPanel.portraitMaxY = InvPanel.GetComponent<RectTransform>().rect.height-550;
		});
	}
}
