using UnityEngine;
using Tin.Editor.Tick;

[System.Serializable]
public class StatConfig //this is the config version that exists on the bookstats file
{
    public string inventoryKey;
	public string maxKey;
	public string labelKey;
	public GameObject prefab;
	public StatType statType;
	public Colour statColor;
}

[System.Serializable]
public class InventoryItem
{
	public string labelKey;
	public string[] categories;
	public GameObject prefab;
	public bool showHiddenItems;
	public bool showsWhenEmpty;
}
