/*
 * Represents one gamebook: it loads the book's JSON content, indexes its meta items by gameID,
 * builds and caches sections on demand, and tracks the asset bundles that hold its data and
 * images. The name-only and raw-content constructors parse at once. The cloud-data constructor and
 * DownloadRoutine run GetData as a coroutine on the game controller. GetData sets versions and
 * manifests, starts streaming missing image bundles, picks a default image bundle and sets the
 * market status. ParseMeta must run before UpdateConfig, GameObjectsOfType or any section lookup,
 * since those read masterTable, sectionMap and itemHash, which ParseMeta fills.
 */
using UnityEngine;
using System.Collections;
using Tin;

[System.Serializable]
public class Book {
	public string ID;
	public string saveID;
	public string bookName;
	public string bookVersion;
	public string dataVersion;
	public Hashtable sectionMap;
	public Hashtable imageMeta;
	public Hashtable masterTable;
	public ArrayList allItems = new ArrayList();
	private Hashtable sectionCache = new Hashtable();
	private Hashtable itemHash = new Hashtable();
	private Hashtable engineConfigTable;
	private Hashtable editorMetaTable;
	private AssetBundleInfo ImageBundle;
	public AssetBundleInfo BookBundle;
	private bool config_downloaded;
	private string rawContentOverride;
	private int ImageBundle_number;
	public BookMarketStatus MarketStatus = BookMarketStatus.NONE;
	public MercuryCloudBook bookData;
	private PageTurner turner;

	/// <summary>
	/// With parse false, UpdateConfig still runs; on a fresh object engineConfigTable is null and
	/// itemHash is empty, so the call only resets the book config.
	/// </summary>
	public Book(string theBookName, bool parse = false) {
		bookName = theBookName;
		ID = theBookName;
		if (parse) ParseMeta();
		UpdateConfig();
	}

	/// <summary>
	/// ID is not set here; GetData copies it from the data. The constructor returns before GetData
	/// finishes, and DownloadingConfig reports true until then.
	/// </summary>
	public Book(string name, MercuryCloudBook data) {
		config_downloaded = false;
		bookName = name;
		BBGameController.instance.StartCoroutine(GetData(data));
	}

	/// <summary>
	/// Setting rawContentOverride makes ParseMeta use this string instead of searching for a book
	/// file.
	/// </summary>
	public Book(string name, string raw) {
		bookName = name;
		ID = name;
		rawContentOverride = raw;
		ParseMeta();
		UpdateConfig();
	}

	public string DataVersion { get { return dataVersion; } }
	
	public void SetDataVersion(string version) {
		dataVersion = version;
	}
		
	public int SectionCount {
		get { return sectionMap.Count; }
	}
	
	/// <summary>
	/// Reads bookData._InventoryLayout, which GetData fills from the controller's layout when the
	/// data has none.
	/// </summary>
	public System.Collections.Generic.List<string> StatNames {
		get {
			System.Collections.Generic.List<string> statnames = new System.Collections.Generic.List<string>();
			for (int i = 0; i < bookData._InventoryLayout.Stats.Length; i++) {
				statnames.Add(bookData._InventoryLayout.Stats[i].inventoryKey);
			}
			return statnames;
		}
	}

	public bool DownloadingConfig() {
		return (!config_downloaded);
	}

	public bool BookIsLoaded() { return (BookBundle != null); }

	/// <summary>
	/// A downloading or checking bundle counts as loaded. The result is false only when a bundle is
	/// needed and none is chosen, or the chosen one has no asset and another status, such as
	/// MISSING.
	/// </summary>
	public bool ImagesLoaded() {
		if (GetBundleChoices().Length == 0) return true;
		if (BBGameController.instance.Player.GetImageBundle(ID) == "ignore") return true;
		if (ImageBundle == null) return false;
		if (ImageBundle.asset != null) return true;
		return (ImageBundle.status == AssetStatus.READY || ImageBundle.status == AssetStatus.CHECKING ||ImageBundle.status == AssetStatus.DOWNLOADING);
	}

	public bool ImagesDownloading() {
		if (ImageBundle == null) return false;
		return ImageBundle.status == AssetStatus.DOWNLOADING;
	}

	/// <summary>
	/// A book counts as purchased if the player record has it or its data is flagged as free.
	/// </summary>
	public bool IsPurchased() {
		return (BBGameController.instance.Player.HasPurchase(ID) || ((bookData != null) && bookData.Flags == BookFlags.FreeBook));
	}
	
	public void StartBookDownload(AssetBundleInfo b, bool reloaded = false) {
		BBGameController.instance.StartCoroutine(DownloadRoutine(b, reloaded));
	}

	/// <summary>
	/// Waits twice on the bundle's downloader coroutine, with a frame yield after each, then polls
	/// while the status is DOWNLOADING. If an asset is loaded, it loads "&lt;ID&gt;_config" as the
	/// book data and runs GetData, storing that coroutine in Downloader so other code can wait on
	/// it.
	/// </summary>
	public IEnumerator DownloadRoutine(AssetBundleInfo b, bool reloaded = false) {

		config_downloaded = false;

		TIN.Bug(ID, "Starting book download " + ID);
		BookBundle = b;

		if(BookBundle!=null || BookBundle.Downloader!=null) yield return BookBundle.Downloader;

		yield return null;

		if(BookBundle!=null || BookBundle.Downloader!=null) yield return BookBundle.Downloader;

		yield return null;


		while(BookBundle != null && BookBundle.status == AssetStatus.DOWNLOADING) {
			yield return null;
		}

		BookBundle.Downloader = null;

		TIN.Bug(ID, "Finished book download, parsing ");
		
		if(BookBundle != null && BookBundle.asset != null) {
			TIN.Bug(ID, BookBundle.asset + ":" + BookBundle.asset.LoadAsset(ID+"_config"));
			BookBundle.Downloader = BBGameController.instance.StartCoroutine(GetData(BookBundle.asset.LoadAsset(ID+"_config") as MercuryCloudBook, reloaded));
			yield return BookBundle.Downloader;
		}
		
		BookBundle.Downloader = null;

		// GetData assigns bookData on its first steps, so null here means the config asset was
		// never processed.
		if(bookData == null) {
			Debug.LogError("Could not create bookData for " + ID);
			yield break;
		}

		TIN.Bug(ID, "Finished generating book: " + bookData);

		yield return null;
	}
	
	public IEnumerator GetData(MercuryCloudBook data, bool reloaded = false) {

		ID = data.ID;
		saveID = data.saveID;
			
		bookData = data;
				
		TIN.Bug(ID, "Got data version " + this.dataVersion);

		// A reload takes the S3 manifest entry. Otherwise the local manifest entry is used, or "0"
		// when there is none. The value is written back so a later non-reload start reads the same
		// version.
		dataVersion = (reloaded) ? AssetBundleMain.S3Manifests[ID].ToString() : (AssetBundleMain.LocalManifests.ContainsKey(ID) ? AssetBundleMain.LocalManifests[ID].ToString() : "0");
		TIN.Bug(ID, "Setting data version to " + this.dataVersion);
		
		AssetBundleMain.WriteLocalManifest(ID, dataVersion);


		if(BBGameController.instance) {
			
			BBGameController.instance.Player.SetupBookmarkData(ID, saveID);

			BBGameController.instance.CheckLocalImages(this);
		}
				

		bookVersion = Mercury.MercuryCloud.CheckForLocalManifest(ID, data.Manifest);

		
		// getting book image group to download
		if(AssetBundleMain.NetStatus) {

			yield return null;
		
			// The first delegate returns the result of comparing the fetched manifest with
			// bookVersion. The second ignores empty results; otherwise it adopts the new manifest
			// and writes it to its file.
			Mercury.MercuryCloud.DownloadBook(ID, (c) => {
				if(Mercury.MercuryCloud.CompareManifest(c.manifest, bookVersion)) {
					return true;
				} else return false;
			}, (o) => {
				if(o == null || o.NoData()) return;
				bookVersion = o.manifest;
				Tin.Data.WriteStringToFile(o.manifest, o.manifest_path, true);
			});

			yield return null;
		}

		if (GetBundleChoices().Length > 0) {

			// Each MISSING choice starts streaming from "<data dir of
			// ID><BundleID><generic_suffix>". The coroutine handle is kept in Downloader.
			for(int i=0 ; i < GetBundleChoices().Length ; i++) {
				AssetBundleInfo bundleinfo = GetBundleChoices()[i];
				
				if(bundleinfo.status == AssetStatus.MISSING) {

					bundleinfo.Downloader = BBGameController.instance.StartCoroutine(Tin.Data.StreamingAssetBundle(bundleinfo, Tin.Data.DataDirectory(ID)+bundleinfo.BundleID+AssetBundleMain.generic_suffix));
				}
			}
			
			
			// With no image bundle chosen yet, the first choice becomes the default, but only if
			// it is not MISSING.
			if(GetImageBundle() == null) {
				AssetBundleInfo firstChoice = GetBundleChoices()[0];
				if(firstChoice.status != AssetStatus.MISSING) {

					BBGameController.instance.SetImages(this, firstChoice, update_cloud: false);
				}
			}
			// if the books image bundle is missing, request it

			else if(GetImageBundle().status == AssetStatus.MISSING && ID == "ffhub.citadelofchaos") {
				// Only one hard-coded book ID gets this request; the other books with a missing
				// image bundle get none here.
				BBGameController.instance.StartCoroutine(AssetBundleMain.RequestBundle(GetImageBundle(), this.ID));
			}
		}

		// Runs after an image bundle may have been chosen, because NEEDS_INSTALL depends on
		// GetImageBundle.
		CheckMarketStatus();

		TIN.Bug(ID, "[Book] parsing meta for " + ID);

		if(bookData._InventoryLayout == null) {
			bookData._InventoryLayout = BBGameController.instance.InvLayout;
		}

		yield return null;
		
		// Set last so that DownloadingConfig stays true for the whole routine, including the frame
		// yields.
		config_downloaded = true;
	}

	
	public void Open() {
		ParseMeta();
		UpdateConfig();
	}
	
	/// <summary>
	/// NEW is never overwritten. Otherwise, in order: no image bundle while choices exist gives
	/// NEEDS_INSTALL. When online and bundle checks are on, a differing S3 version gives
	/// NEEDS_UPDATE; a matching one resets to NONE unless the status is SALE. Otherwise update
	/// forces NEEDS_UPDATE, and anything else gives NONE. For example, offline with update false
	/// turns SALE into NONE.
	/// </summary>
	public void CheckMarketStatus(bool update = false) {
		
		if(MarketStatus == BookMarketStatus.NEW) return; //protect "new" status

		if (GetImageBundle() == null && GetBundleChoices().Length > 0) {
			
			MarketStatus = BookMarketStatus.NEEDS_INSTALL;
		
		} else if (AssetBundleMain.NetStatus && BBGameController.instance.CheckForBookBundles) {
			
			TIN.Bug(ID, " checking bundle version for " + ID + ": " + this.DataVersion);
			object s3bookversion = AssetBundleMain.S3Manifests[ID];
			 
			if (!Mercury.MercuryCloud.CompareManifest(s3bookversion.ToString(), this.DataVersion)) {

				TIN.Bug(ID, " Bundle is out of date (" + this.DataVersion + "), needs new version from S3 (" + s3bookversion.ToString() + ")");
				MarketStatus = BookMarketStatus.NEEDS_UPDATE;
			
			} else if (MarketStatus != BookMarketStatus.NEW && MarketStatus != BookMarketStatus.SALE) {
				MarketStatus = BookMarketStatus.NONE;
			}
		} else if (update) {

			MarketStatus = BookMarketStatus.NEEDS_UPDATE;

		} else {
			MarketStatus = BookMarketStatus.NONE;
		}
	}
	
	public void UpdateBookBundle() {
		
		AssetBundleMain.instance.ReloadBook(this);
	}
	
	/// <summary>
	/// Clears the book config, then adds engine entries, then each gameLevelConfig item's "value"
	/// table, then each bookLevelConfig one, in that order.
	/// </summary>
	public void UpdateConfig() {
		
		ConfigManager.instance.resetBookConfig();
		
		if (engineConfigTable != null) {
			ConfigManager.instance.addGameConfigEntries(engineConfigTable);
		}
		
		foreach (Hashtable table in GameObjectsOfType("gameLevelConfig")) {
			Hashtable configTable = table["value"] as Hashtable;
			ConfigManager.instance.addBookConfigEntries(configTable);
		}
		foreach (Hashtable table in GameObjectsOfType("bookLevelConfig")) {
			Hashtable configTable = table["value"] as Hashtable;
			ConfigManager.instance.addBookConfigEntries(configTable);
		}
	}
	

	/// <summary>
	/// itemHash stores a mixed-case item under both its own and its lowercase gameID, so Values
	/// yields it twice. Keying by lowercase collapses these. For example, "Gold" under "Gold" and
	/// "gold" both land in dict["gold"]. Result order follows the Hashtable and is unspecified.
	/// </summary>
	public ArrayList GameObjectsOfType(string type) {
		ArrayList retList = new ArrayList();

		Hashtable dict = new Hashtable();
		foreach (Hashtable hash in itemHash.Values) {
			if ((hash["type"] as string) == type) {
				string gameID = hash["gameID"] as string;
				dict[gameID.ToLower()] = hash;
			}
		}
		
		retList.AddRange(dict.Values);
		
		return retList;
	}
	
	/// <summary>
	/// No deduplication is done: a mixed-case gameID such as "Gold" appears twice, as "Gold" and
	/// "gold", while an all-lowercase one appears once.
	/// </summary>
	public ArrayList AllGameIDs() {
		ArrayList retArray = new ArrayList();
		foreach (Hashtable hash in itemHash.Values) {
			retArray.Add(hash["gameID"]);
		}
		retArray.Sort();
		return retArray;
	}
	
	/// <summary>
	/// sectionMap keys must be numeric strings, or int.Parse throws. Each section is rebuilt with
	/// parse on and filters off, replacing any cached copy.
	/// </summary>
	public void PreloadAllSections() {
		foreach (string key in sectionMap.Keys) {
			CacheSectionWithID(int.Parse(key), true);
		}
	}
	
	/// <summary>
	/// Writes the parsed masterTable back out as JSON to
	/// "&lt;documents&gt;/&lt;bookName&gt;&lt;externalFileCode&gt;_external.txt".
	/// </summary>
	public void SaveBookToPersistentStorage() {
		string dirpath = BBSystemHelper.documentsDirectory();
		string path = dirpath + "/" + bookName + ConfigManager.instance.externalFileCode + "_external.txt";
		Debug.Log("[Book" + bookName + "] saving book to persistent storage: " + path);
		BBSystemHelper.saveStringToFile(BBJSONParser.JsonEncode(masterTable), path);
	}
	
	/// <summary>
	/// Search order: "&lt;data dir&gt;/&lt;ID&gt;_book", then the BookFile text asset in bookData,
	/// then the external file, then "&lt;data dir&gt;/_book", then the Resources asset
	/// "GAML/&lt;bookName&gt;". The first hit is returned, and null if none exists.
	/// </summary>
	public string BookFileRawContents() {
		
		string datap = Tin.Data.DataDirectory(this.ID);
		
		string path = datap + "/" + this.ID+"_book";
		
		if(System.IO.File.Exists(path)) {
			
			if (TinDebug.Debug("Book"))	Debug.Log(this.ID + " loading book from: " + path);
			
			return BBSystemHelper.stringWithContentsOfFile(path);
		}
		
		
		if (bookData != null) {
			var bookFile = bookData.BookFile as TextAsset;
			if (bookFile != null) {
				if (TinDebug.Debug("Book"))	Debug.Log("[Book" + bookName + "]  backup: loading book from asset bundle");
				return (bookFile.text);
			}
		}
		
		path = datap + bookName + ConfigManager.instance.externalFileCode + "_external.txt";
		if (System.IO.File.Exists(path)) {
			if (TinDebug.Debug("Book"))	Debug.Log("[Book" + bookName + "] loading book from: " + path);
			return BBSystemHelper.stringWithContentsOfFile(path);
		}

		path = datap + "/_book";
		
		if(System.IO.File.Exists(path)) {

			if (TinDebug.Debug("Book")) Debug.Log("[Book" + bookName  + "] loading book from: " + path);
			return BBSystemHelper.stringWithContentsOfFile(path);

		}

		else {

			if (TinDebug.Debug("Book"))	Debug.Log("[Book" + bookName  + "]  backup: loading book from GAML/"+bookName);
			
			var resourceBook = Resources.Load("GAML/" + bookName) as TextAsset;
			
			if (resourceBook == null) {
				return null;
			}
			
			return (resourceBook.text);
		}


	}
	
	/// <summary>
	/// A missing file or bad JSON logs an error and returns, leaving the earlier tables as they
	/// were. Items are only added to itemHash, never cleared, so a reparse overwrites entries by
	/// key.
	/// </summary>
	public void ParseMeta() {
		
		TIN.Bug(ID, "Parsing meta for " + ID);
		
		string rawContents = rawContentOverride ?? BookFileRawContents();
		
		if (rawContents == null) {
			Debug.LogError("[Book " + bookName + "]  CANNOT FIND BOOK FILE, (I have looked everywhere for it!)");
			return;
		}
		
		bool success = false;
		masterTable = BBJSONParser.JsonDecode(rawContents, ref success) as Hashtable;
		
		if (!success) {
			Debug.LogError("[Book " + bookName + "] Error parsing raw contents! ");
			return;
		}
				
		// "map" is optional; without it sectionMap keeps its earlier value, and SectionCount,
		// MaxSectionID and PreloadAllSections need it.
		if (masterTable.ContainsKey("map"))
			sectionMap = (masterTable["map"] as Hashtable);
		
		ArrayList meta = masterTable["meta"] as ArrayList;
		foreach (Hashtable item in meta) {
			if (item["gameID"] != null) {
				string gid = item["gameID"] as string;
				// Both keys let a lookup match the exact or the all-lowercase form. For example,
				// "Gold" is found by "Gold" or "gold" but not by "GOLD".
				itemHash[gid] = item;
				itemHash[gid.ToLower()] = item;
			}
		}
		
		engineConfigTable = masterTable["engineConfig"] as Hashtable ;
		editorMetaTable = masterTable["editor"] as Hashtable ;
		
	}
	
	// for sizing image placeholders
	public Vector2 ImageSizeForKey (string key) {
		
		// imageMeta values are size strings parsed by vector2FromString. If imageMeta is null or
		// lacks the key, the configured native size is returned.
		if (imageMeta != null && imageMeta.Contains(key)) {
			
			string metaSize = imageMeta[key] as string;
			
			return ConfigManager.vector2FromString(metaSize);		
		}
		
		// return default size
		return ConfigManager.instance.inlineImageNativeSize;
	}
	
	
	public string ImagesDirectory() {
		return ("GAML/" + bookName + "_Images/");
	}
	
	public AssetBundleInfo[] GetBundleChoices() {
		
		return (bookData.Bundles.ToArray());
	}
	
	/// <summary>
	/// Out-of-range values do not wrap by modulo: going past the end resets to 0, and going below 0
	/// jumps to the last bundle. With 3 bundles, index 0 plus 5 gives 0, not 2. The player record
	/// is updated only when the selected bundle changes.
	/// </summary>
	public void CycleImageBundles(int i) {
		
		if (bookData.Bundles.Count == 0) return;
		
		ImageBundle_number+=i;
		if (ImageBundle_number >= bookData.Bundles.Count) {
			ImageBundle_number = 0;
		} else if (ImageBundle_number < 0) {
			ImageBundle_number = bookData.Bundles.Count-1;
		}
		
		if(ImageBundle == bookData.Bundles[ImageBundle_number]) return;
		
		ImageBundle = bookData.Bundles[ImageBundle_number];
		
		BBGameController.instance.Player.SetImageBundle(this.ID, this.ImageBundle.BundleID);
	}
	
	/// <summary>
	/// The index is found by reference or by a matching Title. If neither matches, it stays 0.
	/// Unlike CycleImageBundles, this does not update the player record.
	/// </summary>
	public void SetImageBundle(AssetBundleInfo b) {
				
		ImageBundle = b;
		ImageBundle_number = 0;
		
		for(int a=0; a<this.bookData.Bundles.Count; a++) {
			
			if(b == this.bookData.Bundles[a] || b.Title == bookData.Bundles[a].Title) {
				
				ImageBundle_number = a;

				break;
			}
		}
	}
	
	public AssetBundleInfo GetImageBundle() {
		return ImageBundle;
	}

	/// <summary>
	/// Returns the group whose BundleID matches the current image bundle, else the first group,
	/// else null.
	/// </summary>
	public ImagesToBundle GetImageGroup() {

		foreach(ImagesToBundle group in this.bookData.ImageGroups) {
			if(group.BundleID == ImageBundle.BundleID) {
				return group;
			}
		}

		if(bookData.ImageGroups != null && bookData.ImageGroups.Length>0) return bookData.ImageGroups[0];
		
		return null;
	}
		
	public void DownloadAssets(AssetBundleInfo b = null) {
		
		// With no argument, the current image bundle is used; the two empty strings are passed as
		// they are.
		if(b == null) {
			
			AssetBundleMain.DownloadBundle(this.ImageBundle, string.Empty, string.Empty);

			return;
		}
		
		AssetBundleMain.DownloadBundle(b, string.Empty, string.Empty);

	}
	
	public void UnloadAssets(AssetBundleInfo b = null, bool delete = false) {
		
		// The unload is keyed by the book data's ID, and delete is passed through.
		if(b == null) {
			AssetBundleMain.UnloadAssetBundle(this.ImageBundle, this.bookData.ID, delete);
			return;
		}
		
		AssetBundleMain.UnloadAssetBundle(b, this.bookData.ID, delete);

	}
	
	public Texture2D GetImage(string name) {
	
		return GetBundleAsset<Texture2D>(name);
	}

	/// <summary>
	/// Looks in the loaded image bundle first, then in the OtherAssets dictionary. The cast with as
	/// gives null rather than throwing when the asset is not a T.
	/// </summary>
	public T GetBundleAsset<T>(string assetname) where T : UnityEngine.Object {
		
		UnityEngine.Object imgOBJ = null;
		
		if (ImageBundle != null && ImageBundle.asset != null) {
			imgOBJ = ImageBundle.asset.LoadAsset(assetname);
		}
		
		if (imgOBJ == null && bookData.OtherAssets.ContainsKey(assetname)) {
			imgOBJ = bookData.OtherAssets[assetname];
		}
		
		return (imgOBJ as T);
	}
	
	/// <summary>
	/// Matches only exact keys, so it relies on the two keys ParseMeta stores for each item.
	/// </summary>
	public Hashtable gameObjectWithID(string theID) {
		
		if (theID == null) return null; //hackey workaround
		
		if (itemHash == null) itemHash = new Hashtable();

		if (!itemHash.ContainsKey(theID)) {
			return null;
		}
		
		return (itemHash[theID] as Hashtable);
	}
	
	// use section cache to return a section if one was cached with the id.
	public BBSection sectionWithID(int sectionID, bool parse = true, bool filters = true) {
		
		if (sectionCache == null) {
			sectionCache = new Hashtable();
		}
		
		// The cache key is "section" plus the id, for example "section12". A cached section is
		// returned whatever parse and filters are asked for now.
		BBSection sec = (sectionCache["section" + sectionID] as BBSection);
		
		if (sec != null) return sec;
		
		return CacheSectionWithID(sectionID, parse, filters);
	}

	/// <summary>
	/// Always rebuilds and replaces the cache entry, even when one exists.
	/// </summary>
	public BBSection CacheSectionWithID(int sectionID, bool parse = true, bool filters = false) {
		
		BBSection sec = LoadSectionFromDiskWithID(sectionID, parse, filters);
		sectionCache["section" + sectionID] = sec;

		return (sectionCache["section" + sectionID] as BBSection);
	}

	public BBSection LoadSectionFromDiskWithID(int sectionID, bool parse = true, bool filters = false) {
		
		// Reads the in-memory masterTable under "section_" plus the id, for example "section_12".
		// A missing key gives null tokens, which are still passed to BBSection.
		string desiredKey = "section_" + sectionID;
		
		System.Collections.ArrayList sectionTokens = masterTable[desiredKey] as System.Collections.ArrayList;
		
		BBSection sec = new BBSection(sectionID, sectionTokens, sectionMap, parse, filters);

		sec.book = this;

		return sec;
	}
		
	/// <summary>
	/// Same key scheme as LoadSectionFromDiskWithID; returns null when the section is absent.
	/// </summary>
	public System.Collections.ArrayList SectionTokensWithID(int sectionID) {
		
		string desiredKey = "section_" + sectionID;
		System.Collections.ArrayList sectionTokens = masterTable[desiredKey] as System.Collections.ArrayList;
		return sectionTokens;
	}
	
	/// <summary>
	/// Returns the largest numeric key, or 0 for an empty map. For example, keys "1", "40" and "7"
	/// give 40.
	/// </summary>
	public int MaxSectionID() {
		
		int maxSectionID = 0;
		
		foreach (string key in sectionMap.Keys) {
			int IDint = int.Parse(key);
			
			if (IDint > maxSectionID) maxSectionID = IDint;
		}
		
		return (maxSectionID);
	}

	public static string GetStatusString(AssetStatus s) {

		// MISSING and unlisted statuses both give an empty string, so the UI shows no label.
		switch(s) {

		case AssetStatus.MISSING:
			return string.Empty;
		case AssetStatus.DOWNLOADING:
			return "Downloading";
		case AssetStatus.CHECKING:
			return "Checking";
		case AssetStatus.READY:
			return "Ready";
		default:
				return string.Empty;
		}
	}
	
	public void SetPageTurner(PageTurner p) {
		turner = p;
	}
	
	public PageTurner GetPageTurner() {
		// A turner set for this book wins; otherwise the section controller's current one is used.
		return turner ?? SectionController.instance.currentPageTurner;

	}
}
