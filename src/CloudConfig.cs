/*
 * Asset describing one downloadable book or resource: its IDs, manifest and file names, store
 * product IDs and a free flag. Key adds a fixed suffix to the asset name for configuration
 * lookups, and IsPurchased treats free books as owned before it checks the player's purchases.
 */
using UnityEngine;

[CreateAssetMenu]
public class CloudConfig : ScriptableObject
{
    private const string KEY = "_key";
    private const string PURCHASED = "_purchased";

    public string id;
    public string saveID;
    public int baseVersion;
    public string manifest;
    public string manifestFilename;
    public string filename;
    public CloudConfig[] additionalResources;

    public BookSetup bookSetup;
    public bool encrypt;

    public string googlePlayProductID;
    public string appleProductID;

    public bool freeBook;

    public string Key
    {
        get { return this.name + KEY; }
    }

    public bool IsPurchased()
    {
        if (this.freeBook)
            return true;

        return BBGameController.instance.Player.HasPurchase(this.id);
    }

    public string GetPurchaseID()
    {
        // Returns the Google Play product ID, whatever the platform.
        return this.googlePlayProductID;
    }
}
