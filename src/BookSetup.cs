/*
 * Asset of per-book configuration: stats, inventory items, images, achievements, bundles and
 * blurb. GetBundleByID looks up a bundle entry by ID.
 */
using UnityEngine;
using Tin;

[CreateAssetMenu()]
public class BookSetup : ScriptableObject {
    public StatConfig priorityStat;

    public StatConfig[] inventoryStats;
    public InventoryItem[] inventoryLeftItems;
    public InventoryItem[] inventoryRightItems;
    public StatConfig[] combatStats;

    public string imagesPath;
    public string rulesPath;
    
    /// <summary>
    /// Another setup asset whose rules this one can refer to.
    /// </summary>
    public BookSetup rulesSetup;
    
    public string[] bookImages;
    public Sprite[] spacerImages;
    public Sprite backgroundImage;
    public Sprite titleImage;
    public Sprite buttonTitleImage;
    public Sprite bookPageHeader;

    public GameObject gameMap;

    public AchievementController.Achievement[] achievements;

    public AssetBundleInfo[] Bundles;
    /// <summary>
    /// Index into Bundles for the default bundle.
    /// </summary>
    public int DefaultBundle;

    public float book_progress;

    [TextArea(5,8)]
    public string blurb;

    public AssetBundleInfo GetBundleByID(string id) {
        // Linear scan with case-sensitive ordinal string equality; returns the first match, or
        // null when no bundle has that ID.
        for (int i = 0 ; i < Bundles.Length ; i++) {
            if (Bundles[i].BundleID==id) {
                return Bundles[i];
            }
        }
        return null;
    }
}
