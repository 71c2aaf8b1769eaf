/*
 * Defines an editor-created asset that describes one book: its identity, manifests and source
 * files, display content, asset bundles and store product IDs. It also defines a serializable
 * record per bundle that tracks download state. The book's ID is appended to the base paths from
 * MercuryCloud to form its cloud URLs, and its Version field also serves as the bundle manifest
 * string. Each AssetBundleInfo moves between MISSING, DOWNLOADED and READY through StartDownload,
 * SetDownloadedPath, Reset and Unload, and a download in progress blocks Unload.
 */
using System.Collections.Generic;
using UnityEngine;
using Tin.Dictionaries;
using Tin.Editor;
using Mercury;

[CreateAssetMenu]
public class MercuryCloudBook : ScriptableObject
{
    /// <summary>
    /// Key is the asset's own name plus this suffix, so two assets with the same name share a key.
    /// </summary>
    private const string KEY        = "_key";
    private const string PURCHASED  = "_purchased";

    [Header("Mercury Mouse Info")]
    public string Title;
    [Tooltip("ID used to reference the game throughout the Hub App. MUST be the same as the MM book name")]
    public string ID;
    [Tooltip("Filename used for save games")]
    public string saveID;
    public int FFClassicsNumber = 0;
    public int ReleaseYear      = 0;

    public string Manifest;
    public string RulesManifest;
    public Object BookFile;
    public Object RulesFile;

    public BookFlags Flags;
    public bool IgnoreBookMenu;
    public bool AlwaysRestart;

    /// <summary>
    /// Shown read-only in the inspector; UpdateBundle is the only code here that changes it, and
    /// both BundleVersion and GetBundleManifest read it.
    /// </summary>
    [Tin.ReadOnly]
    [SerializeField]
    private int Version       = 1;
    public int StartingSection = 1;

    [Header("Book Info")]
    public CloudBookStats               Stats;
    public Mercury.Book.InventoryLayout _InventoryLayout;

    [TextArea(5, 8)]
    public string Blurb;

    [Space]
    public StringSet Credits;

    public AchievementController.Achievement[] Achievements;
    public GameObject Map;

    [Header("Assets")]
    public ImagesToBundle[] ImageGroups;
    public List<AssetBundleInfo> Bundles;
    [Tooltip("These are the smaller images that appear at the bottom of sections")]
    public Sprite[] Spacers;
    public Color SpacerTint;

    [Tooltip("The main logo of the book")]
    public Sprite Logo;
    [Tooltip("The cover artwork of the book")]
    public Texture2D Cover;
    public UnityObjectSet OtherAssets;

    [Header("IAP Info")]


    [Tooltip("The Google ID for purchasing the game. You can find this on Google Play, or ask Alex.")]
    public string GooglePlayProductID;
    [Tooltip("The Apple ID for purchasing the game. You can find this on iTunes Connect, or ask Alex.")]
    public string AppleProductID;
    [Tooltip("App ID for the Steam DLC package. You can find this on Google Play, or ask Alex.")]
    public uint SteamAppID;

    [HideInInspector] [EnumFlag] public Tin.Editor.PlatformMask BuildPlatforms = 0;
    [HideInInspector] public bool                               UpdateToDebug;
    [HideInInspector] public bool                               UpdateToPublic;

    [HideInInspector]
    public List<Tin.Editor.ToggleData>                          ToggleData;

    public string Key { get { return this.name + KEY; } }
    /// <summary>
    /// The ID is appended with no separator, so these URLs rely on the base path ending in a slash,
    /// as the default books/ and bundles/ values do.
    /// </summary>
    public string BookURL { get { return MercuryCloud.BookURL + ID; } }
    public string BundleURL { get { return MercuryCloud.BundleURL + ID; } }
    public int BundleVersion { get { return this.Version; } }
    public string GetBundleManifest() { return this.Version.ToString(); }
    public void UpdateBundle(int num) { Debug.Log("Set bundle " + ID + " as version " + num); this.Version = num; }

    /// <summary>
    /// Linear search over Bundles. A null id or no match gives null, and with duplicate ids the
    /// first entry wins.
    /// </summary>
    public AssetBundleInfo GetBundleByID(string id)
    {
        if (id == null)
            return null;
        for (int i = 0; i < this.Bundles.Count; ++i)
            if (this.Bundles[i].BundleID == id)
                return this.Bundles[i];
        return null;
    }

    /// <summary>
    /// A missing id gives null. The direct cast means an entry stored under id with a type other
    /// than T throws instead of returning null.
    /// </summary>
    public T GetAsset<T>(string id) where T : Object
    {
        if (this.OtherAssets.ContainsKey(id))
            return (T)this.OtherAssets[id];
        else
            return null;
    }
    public string GetPurchaseID()
    {
        return GooglePlayProductID;
    }

    /// <summary>
    /// Counts as owned when the player's purchase record holds this ID, or when Flags is exactly
    /// FreeBook.
    /// </summary>
    public bool IsPurchased()
    {
        return BBGameController.instance.Player.HasPurchase(this.ID)
         || Flags == BookFlags.FreeBook;
    }
}

[System.Serializable]
public class ImagesToBundle
{
    public string BundleID;
    public string Title;
    [DropFolder]public string Directory;
    public int Resolution;
    public int CompressionQuality;
    public string AssetBundleFile;
    public Color Tint;
}

/// <summary>
/// Holds the runtime state of one bundle. The asset, Downloader, progress and status fields are
/// filled in at run time rather than authored.
/// </summary>
[System.Serializable]
public class AssetBundleInfo
{
    public AssetBundleInfo(string id)
    {
        this.BundleID = id;
    }
    public string BundleID;
    public string ManifestID;
    public string Title;
    public string path;
    public AssetBundle asset;
    public float progress = 0.0f;
    public AssetStatus status;
    public int filesize = 0;
    public int ManifestVersion = 0;
    public Coroutine Downloader = null;
    /// <summary>
    /// Resets progress for a fresh download and stores the coroutine. While it is stored, Unload
    /// does nothing, until Reset clears it.
    /// </summary>
    public void StartDownload(Coroutine c)
    {
        progress = 0.0f;
        Downloader = c;
    }
    public void SetDownloadedPath(string p)
    {
        path = p;
        status = AssetStatus.DOWNLOADED;
    }
    /// <summary>
    /// Derives status from whether a bundle is loaded: a loaded asset gives READY with progress 1,
    /// and otherwise MISSING with progress 0. In both cases the coroutine reference is dropped.
    /// </summary>
    public void Reset()
    {
        if (asset != null)
        {
            progress = 1;
            status = AssetStatus.READY;
        }
        else
        {
            progress = 0;
            status = AssetStatus.MISSING;
        }
        Downloader = null;
    }

    /// <summary>
    /// Does nothing while a download is tracked. Otherwise it unloads the loaded bundle along with
    /// the objects loaded from it. Status then becomes DOWNLOADED when a local path is recorded, or
    /// MISSING when none is.
    /// </summary>
    public void Unload()
    {
        if (Downloader != null)
        {
            return;
        }

        if (asset != null)
        {
            asset.Unload(true);
        }

        if (!string.IsNullOrEmpty(path))
        {
            status = AssetStatus.DOWNLOADED;
        }
        else
            status = AssetStatus.MISSING;
    }
}
