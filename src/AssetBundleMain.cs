/*
 * Decides which books a device may use, then finds, loads, downloads and unloads their Unity asset
 * bundles. Initialize checks the network, fetches a permission list of book ids into S3Manifests
 * or falls back to a saved manifest.json or a fixed offline list, then generates books from
 * bundles in the data folder, in streaming assets and online. Books and per-section bundles share
 * AssetBundleInfo objects whose status, progress, asset and Downloader fields are read and written
 * by the cache, download and unload methods here. Every coroutine is started on the static
 * instance, so Awake must have run before any static method is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Tin;
using Mercury;
using UnityEngine.Networking;

/// <summary>
/// Static state shared by every caller: the network flag, the two manifest tables and the bundle
/// cache all live on the type, and only one live component is tracked through instance.
/// </summary>
public class AssetBundleMain : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake; the static download and load helpers start their coroutines on it, so
	/// they fail if no component has woken yet.
	/// </summary>
	public static AssetBundleMain instance;

	/// <summary>
	/// Every manifest and bundle URL is built by appending a book folder, a bundle id and a suffix
	/// to this base.
	/// </summary>
	public const string bundleURL = "https://bookstore.example/bundles/";

	/// <summary>
	/// Non-null only while a connectivity check is in flight, which lets UpdateNetStatus queue
	/// callers instead of starting a second check.
	/// </summary>
	private static Coroutine NetStatus_routine;

	/// <summary>
	/// Three states: null means the check has not finished, true or false is its last result.
	/// </summary>
	private static bool?
		netstatus = null;
	public static bool NetStatus {
		get {
			// Reports false while the check is still pending, so callers that need to tell
			// "offline" from "not yet known" must wait on netstatus itself, as Initialize does.
			return netstatus != null ? netstatus.Value : false;
		}
	}

	/// <summary>
	/// Callbacks gathered from every UpdateNetStatus call made while a check is running; all of
	/// them run once with the same result, then the list is emptied.
	/// </summary>
	private static List<Action<bool>> status_actions = new List<Action<bool>>();
	/// <summary>
	/// A null callback is still queued but skipped when results are delivered, so passing nothing
	/// just triggers or joins a check.
	/// </summary>
	public static void UpdateNetStatus( Action<bool> netstatusfound = null ) {
		status_actions.Add(netstatusfound);
		if( NetStatus_routine == null ) {
			netstatus = null;
			// The result lambda stores the status first, so any callback reading NetStatus already
			// sees the new value, then clears the queue and the routine handle so the next call
			// starts a fresh check.
			NetStatus_routine = MercuryCloud.CheckInternet( instance , (status) => {
				netstatus = status;
				foreach( var action in status_actions )
					if( action != null )
						action(status);
				status_actions.Clear();
				NetStatus_routine = null;
			});
			// If CheckInternet ran the callback before returning, the lambda has already cleared
			// the handle and this assignment would have stored a stale coroutine; resetting it
			// keeps later calls able to start a new check.
			if( netstatus != null )
				NetStatus_routine = null;
		}
	}


	/// <summary>
	/// Remote paths of the permission lists; CheckBooklist adds a suffix before downloading, and
	/// the debug list is chosen for debug-permission players or listed devices.
	/// </summary>
	public const string booklist_public = "manifests/public";
	public const string booklist_debug = "manifests/debug";


	/// <summary>
	/// Book ids granted when the device has never saved a manifest and cannot reach the network.
	/// </summary>
	public static List<string> offline_permissions = new List<string>() {
		"ffhub.bloodbones", "ffhub.history", "ffhub.rulebook"
	};

	/// <summary>
	/// Filled only by a successful DownloadBundle whose response yields an asset bundle, keyed by
	/// BundleID.
	/// </summary>
	public static Dictionary<string,AssetBundle> LoadedBundles = new Dictionary<string,AssetBundle>();

	// this feels dirty, but there's no nicer way to do it
	public static string bundle_suffix {
		get {
			if( TinConfigs.GetPlatform() != Tin.Platform.Android )
				return "_bundle" + AssetBundleMain.GetPlatformSuffix(TinConfigs.GetPlatform());
			return "_bundle_android";
		}
	}
	/// <summary>
	/// Same as bundle_suffix with "manifest" appended, e.g. "_bundle_iosmanifest", naming the
	/// version file stored beside each bundle.
	/// </summary>
	public static string bundlemanifest_suffix {
		get {
			if( TinConfigs.GetPlatform() != Tin.Platform.Android )
				return "_bundle" + AssetBundleMain.GetPlatformSuffix(TinConfigs.GetPlatform()) + "manifest";
			return "_bundle_androidmanifest";
		}
	}
	/// <summary>
	/// Platform part alone, e.g. "_ios", appended to per-section bundle ids in the cache, download
	/// and delete paths.
	/// </summary>
	public static string generic_suffix {
		get {
			if( TinConfigs.GetPlatform() != Tin.Platform.Android )
				return AssetBundleMain.GetPlatformSuffix(TinConfigs.GetPlatform());
			return "_android";
		}
	}
	public static string GetPlatformSuffix( Tin.Platform platform ) {
		switch( platform ) {
			case Platform.Mac:
				return "_standaloneosx";
			case Platform.iOS:
				return "_ios";
			case Platform.Android:
				return "_android";
			case Platform.PC:
				return "_standalonewindows";
			case Platform.Linux:
				return "_standalonelinux";
		}
		// Any platform not matched above gets no suffix, so file names then carry no platform tag.
		return string.Empty;
	}

	/// <summary>
	/// Ids known to this device from the previous run's manifest.json, plus ids added through
	/// WriteLocalManifest; a book missing here is marked NEW when generated.
	/// </summary>
	public static Hashtable LocalManifests;
	/// <summary>
	/// Ids the player may use in this run, taken from the downloaded permission list, the saved
	/// manifest.json or the offline list, in that order of preference.
	/// </summary>
	public static Hashtable S3Manifests;

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// Must run to the end before books are used: it fills both manifest tables, generates books
	/// and finally writes S3Manifests to manifest.json, which becomes LocalManifests on the next
	/// launch.
	/// </summary>
	public IEnumerator Initialize() {

		// A captured local, so the choice made inside the network callback is visible after the
		// wait loop below.
		string booklist_target = booklist_public;

		// always called into cloud to update our list
		Action<bool> 
		chooseBooklist = delegate( bool success ) {
			if( success ) {
				// Debug mode comes from the player's permissions; otherwise the device id is
				// checked against a remote comma-separated list.
				bool debug_mode = BBGameController.instance.Player.Permissions.Contains("debug");
				TIN.Log("SYS ID: " + SystemInfo.deviceUniqueIdentifier + ", DEBUG MODE: " + debug_mode );
				if( debug_mode ) {
					booklist_target = booklist_debug;
				}
				else{
					//check device private list
					var cloud_contents = MercuryCloud.ReadS3File("/bundles/devices_debug.json", string.Empty).raw ?? string.Empty;
					//we have to parse these guys manually
					var ids = cloud_contents.Split(',');
					foreach( var d in ids ) {
						// Entries are split on commas and stripped of newlines, so "id1,\nid2"
						// yields "id1" and "id2" for an exact match against
						// deviceUniqueIdentifier.
						string device_id = d.Replace("\n",string.Empty);
						if( string.Equals(UnityEngine.SystemInfo.deviceUniqueIdentifier,device_id) ) {
							booklist_target = booklist_debug;
							break;
						}
					}
				}
			}
			else{
				TIN.LogError( 0, "NOT CONNECTED TO INTERNET" );
			}
		};

		// Both tables are recreated, so a second Initialize discards everything from the first.
		S3Manifests = new Hashtable();
		LocalManifests = new Hashtable();

		// The callback chooses the list and the loop below waits for the result, so CheckBooklist
		// only runs once booklist_target is final.
		UpdateNetStatus( chooseBooklist );

		while( netstatus == null )
			yield return null;

		if( NetStatus ) {
			// grab permission set
			yield return StartCoroutine( CheckBooklist(booklist_target) );
		}
		// offline check, or the permission list did not download
		if( S3Manifests.Count == 0 && System.IO.File.Exists( Tin.Data.DataDirectory() + "manifest.json" ) ) {

			// The saved file is passed through CryptBitwise before JSON decoding; this branch only
			// runs when the online list gave no entries.
			string target_manifest = Tin.Data.CryptBitwise( Tin.Data.ReadFile(Data.DataDirectory() + "manifest.json") , 129 );
			Hashtable copy = BBJSONParser.JsonDecode(target_manifest) as Hashtable;

			foreach (string key in copy.Keys) {
				S3Manifests[key] = copy[key];
			}
		}
		// user has not run app yet, and they are not connecting.
		else if( S3Manifests.Count == 0 ) {
			// fill in offline permissions
			foreach( var l in offline_permissions )
				S3Manifests[l] = 1;
		}

		// Loaded after S3Manifests is settled but before the file is overwritten at the end, so
		// LocalManifests holds the previous run's ids and new permissions show as NEW.
		if( System.IO.File.Exists( Tin.Data.DataDirectory() + "manifest.json" ) ) {
			string target_manifest = Tin.Data.CryptBitwise( Tin.Data.ReadFile(Data.DataDirectory() + "manifest.json") , 129 );
			Hashtable copy = BBJSONParser.JsonDecode(target_manifest) as Hashtable;
			
			foreach (string key in copy.Keys) {
				LocalManifests[key] = copy[key];
			}
		}

		// Order matters: bundles already in the data folder are generated first, then streaming
		// copies are added or refreshed, and only books still missing are fetched online.
		if( BBGameController.instance.CheckForBookBundles ) {

			// copy all streaming bundles into local cache
			yield return StartCoroutine( instance.CheckForLocalBooks() );
			// Clears Unity's bundle cache and may replace bundles of books already generated above
			// when their streaming manifest differs.
			yield return StartCoroutine( instance.CheckForStreamingAssetBooks() );

			// cache any online bundles we do not have
			if( NetStatus )
				yield return StartCoroutine( instance.CheckForOnlineBooks() );
		}

		// Persists the permission set so the next offline launch can fall back to it.
		Tin.Data.WriteStringToFile( BBJSONParser.JsonEncode(S3Manifests,false) , Tin.Data.DataDirectory() + "manifest.json" , true , false );
	}

	/// <summary>
	/// Both records share manifest.json, so this overwrites the file with LocalManifests while
	/// Initialize writes S3Manifests to the same path.
	/// </summary>
	public static void WriteLocalManifest( string id , object manifest ) {
		LocalManifests[id] = manifest;
		Tin.Data.WriteStringToFile( BBJSONParser.JsonEncode(LocalManifests,false) , Tin.Data.DataDirectory() + "manifest.json" , true , false );
	}

	/// <summary>
	/// Completes on success or error, so the caller always resumes; after an error S3Manifests is
	/// left as it was and Initialize falls back to the saved file.
	/// </summary>
	IEnumerator CheckBooklist( string targetlist ) {

		bool booklist_done = false;

		Action<string, string> errorAction = (downloadID, errorContent) => {
			Debug.LogError("Failure downloading book permission list " + downloadID + "! " + errorContent);
			booklist_done = true;
		};

		Action<string, WWW> successAction = (downloadID, www) => {
			Hashtable booklist_hash = BBJSONParser.JsonDecode(www.text) as Hashtable;

			// A fresh table replaces the old one even if decoding fails, leaving it empty and
			// letting Initialize use its offline fallbacks.
			S3Manifests = new Hashtable();

			if( booklist_hash != null )
			foreach (string k in booklist_hash.Keys) {
				S3Manifests[k] = booklist_hash[k];
			}

			booklist_done = true;
		};

		// The list name gets "_40" appended, so the public list is fetched from bundleURL +
		// "manifests/public_40".
		string outpath = targetlist + "_" + 40;

		// asset bundle
		MercuryCloud.DownloadFile( bundleURL + outpath , successAction, errorAction , outpath ); 

		while( !booklist_done )
			yield return null;
	}

	/// <summary>
	/// Generates books from OfflineBooks that the player has permission for and that are not loaded
	/// yet, one per frame.
	/// </summary>
	public IEnumerator CheckInstalledBooks() {

		foreach( MercuryCloudBook cloudbook in BBGameController.instance.OfflineBooks ) {

			// user does not have permission to this book
			if( !S3Manifests.ContainsKey(cloudbook.ID) )
				continue;

			// book is currently loaded
			if( BBGameController.LoadedBooks.ContainsKey(cloudbook.ID) )
				continue;

			BBGameController.GenerateBook( cloudbook );
					
			yield return null;
		}

		yield return null;
	}

	// read in new books
	IEnumerator CheckForLocalBooks() {

		// Only books with a bundle already in their data folder are generated here; missing ones
		// are logged and left for the streaming and online passes.
		foreach( string id in S3Manifests.Keys ) {

			// skip if we have this book
			if( BBGameController.LoadedBooks.ContainsKey(id) ) {
				continue;
			}

			// check to see if it's on the local download list
			if( !File.Exists(Tin.Data.DataDirectory(id) + id + bundle_suffix)) {
				TIN.Bug("assetbundlemain", "Could not find local bundle for " + id);
			}
			else {
				Book aBook = BBGameController.GenerateBook( id );
			
				if( !LocalManifests.ContainsKey( aBook.ID ) )
					aBook.MarketStatus = BookMarketStatus.NEW;

				// only load 1 per frame
				yield return null;
			}
		}
	}


	// read in new books
	IEnumerator CheckForStreamingAssetBooks() {

		// Bundles shipped in streaming assets are copied or loaded into each book's data folder,
		// and a loaded book is reloaded when its shipped manifest differs from the cached one.
		TIN.Bug("assetbundlemain.checkforstreamingassetbooks","Checking streaming books");

		// so we can reload new bundles for now
		Caching.ClearCache();

		// Keeps only the RunInfo of the last load started; the wait after the loop is on that one.
		Tin.Extensions.RunInfo info = null;

		foreach( string id in S3Manifests.Keys ) {

			string bundlepath = Tin.Data.StreamingDirectory() + id + bundle_suffix;
			string manifestpath = Tin.Data.StreamingDirectory() + id + bundlemanifest_suffix;
			string manifest = Tin.Data.ReadStreamingFile(manifestpath);

			// if it's not on Android, the bundle has to exist
			if( Application.platform != RuntimePlatform.Android && !File.Exists(bundlepath) )
				continue;

			// we can now get manifest on the device
			if( manifest != null )
				TIN.Bug("assetbundlemain.checkforstreamingassetbooks","Found manifest for " + id);
			
			// see if the book already loaded
			if( BBGameController.LoadedBooks.ContainsKey(id) ) {

				Book target_book = BBGameController.LoadedBooks[id];

			
				// see if we need to reload book version
				string cached = Tin.Data.ReadFile(Tin.Data.DataDirectory(id) + id + bundlemanifest_suffix);
				TIN.Bug("assetbundlemain.checkforstreamingassetbooks", id + " :: " + cached + " vs " + manifest + " -- " + !MercuryCloud.CompareManifest( manifest , cached ));

				// book is newer than current bundle
				if( manifest != null && !MercuryCloud.CompareManifest( manifest , cached ) ) {

					// cleanup
					if( target_book.BookBundle != null ) {
						if( target_book.BookBundle.asset != null )
							target_book.BookBundle.asset.Unload( true );
						if( target_book.BookBundle.Downloader != null )
							StopCoroutine( target_book.BookBundle.Downloader );
					}

					TIN.Bug("assetbundlemain.checkforstreamingassetbooks","Reloading book " + id + " from streaming assets");
					// copy bundle data to data
					Tin.Data.WriteStringToFile( Tin.Data.ReadStreamingFile(manifestpath) , Tin.Data.DataDirectory(id) + id + bundlemanifest_suffix , false , false );
					// A fresh AssetBundleInfo is attached so the old object's state does not leak
					// into the reload.
					target_book.BookBundle = new AssetBundleInfo( id + bundle_suffix );
					info = Tin.Extensions.ParallelCoroutine( Tin.Data.StreamingAssetBundle( target_book.BookBundle, Tin.Data.DataDirectory(id) + id + bundle_suffix ) , "default" );
				}

				// book is already up to date, copy missing resources to data
				else if( manifest == null && 
					         !File.Exists(Tin.Data.DataDirectory(id) + id + bundle_suffix) && 
					         Application.platform != RuntimePlatform.Android &&
							 !Tin.Data.CopyFile( bundlepath , Tin.Data.DataDirectory(id) + id + bundle_suffix , true )) {
					// failed to copy local
					continue;
				}
			}
			// generate book
			else {
				TIN.Bug("assetbundlemain.checkforstreamingassetbooks","Creating book " + id + "from streaming assets");
				Book aBook = BBGameController.GenerateBook(id);

				if( !LocalManifests.ContainsKey( aBook.ID ) )
					aBook.MarketStatus = BookMarketStatus.NEW;

				// write manifest
				Tin.Data.WriteStringToFile( manifest == null ? "0" : manifest , Tin.Data.DataDirectory(id) + id + bundlemanifest_suffix , false , false );
				
				aBook.BookBundle = new AssetBundleInfo( id + bundle_suffix );
				info = Tin.Extensions.ParallelCoroutine( Tin.Data.StreamingAssetBundle( aBook.BookBundle, Tin.Data.DataDirectory(id) + id + bundle_suffix ) , "default" );
				TIN.Bug("assetbundlemain.checkforstreamingassetbooks","CREATED book " + id + "from streaming assets");
			}

			// only load 1 per frame
			yield return null;
		}

		// Holds the coroutine open until the last parallel load reports no running work, so
		// Initialize moves on only after it.
		if( info != null ) {
			while( info.count > 0 )
				yield return null;
		}

		TIN.Bug("assetbundlemain.checkforstreamingassetbooks","Completing streaming books");

	}


	// read in new books
	IEnumerator CheckForOnlineBooks() {

		// Only books still not generated and with a non-null permission value are created and
		// queued for download, one per frame.
		foreach( string id in S3Manifests.Keys ) {
			
			// skip if we have this book
			if( BBGameController.LoadedBooks.ContainsKey(id) ) {
				continue;
			}
			
			if( !S3Manifests.ContainsKey(id) || S3Manifests[id] == null ) {
				Debug.LogError("Manifest file has null permission for " + id );
				continue;
			}

			Debug.Log("Generating book from online: " + id );
			Book aBook = BBGameController.GenerateBook( id );
			
			if( !LocalManifests.ContainsKey( aBook.ID ) )
				aBook.MarketStatus = BookMarketStatus.NEW;

			// DownloadBook returns at once when offline, so such books stay generated without a
			// bundle.
			DownloadBook(aBook);

			yield return null;
		}
	}


	/// <summary>
	/// Starts LoadBook for each loaded book in the "default" parallel group, waiting while the
	/// returned count is above one before starting the next, then waits for it to reach zero.
	/// </summary>
	public IEnumerator LoadAllBooks() {

		System.DateTime init_datetime = System.DateTime.Now;
		Tin.Extensions.RunInfo info = null;

		foreach(KeyValuePair<string, Book> kvp in BBGameController.LoadedBooks) {
			info = Tin.Extensions.ParallelCoroutine( LoadBook( kvp.Value ) , "default" );
			
			while( info.count > 1 )
				yield return null;
		}

		// No books means no RunInfo, so the coroutine ends without logging a time.
		if( info==null )
			yield break;

		// wait for all to finish
		while( info.count > 0 )
			yield return null;

		float init_time = (System.DateTime.Now - init_datetime).Seconds;

		TIN.Log("Finished loading books, took " + init_time + " secs");
	}
	
	/// <summary>
	/// When the book's bundle already has an asset, it only runs or waits for the book's config
	/// download; otherwise it resolves a bundle file path, starts a load from file and runs the
	/// book's download routine on that bundle.
	/// </summary>
	public IEnumerator LoadBook( Book b ) {
		TIN.Bug("assetbundlemain","uncaching bundle from file " + b.ID);

		AssetBundleInfo target_bundle;
		if( b.BookBundle != null ) {

			if( b.BookBundle.asset != null ) {
				if( b.BookBundle.Downloader == null ) {
					yield return StartCoroutine( 
						b.DownloadRoutine(b.BookBundle) );
				}
				else{
					while( b.DownloadingConfig() )
						yield return null;
				}
				yield break;
			}

			target_bundle = b.BookBundle;
		}
		else {
			// A book with no bundle info gets one built from its id, e.g. "ffhub.history" +
			// bundle_suffix for both BundleID and the file name.
			target_bundle = new AssetBundleInfo( b.ID + bundle_suffix );

			// allows us to create custom download info
			target_bundle.Title = b.ID;
			target_bundle.BundleID = b.ID + bundle_suffix;
			target_bundle.ManifestID = b.ID + bundlemanifest_suffix;
		}
		
		// The data folder copy is preferred; when missing, Android reads straight from streaming
		// assets and other platforms copy the streaming file into the data folder first.
		string path = Tin.Data.DataDirectory(b.ID) + target_bundle.BundleID;
		
		// double check the book is still there
		if( !File.Exists(path) ) {

			// on bad load, android can't directly access bundles in streamingassets, so copy to data.
			if( Application.platform == RuntimePlatform.Android )
				path = Tin.Data.StreamingDirectory() + target_bundle.BundleID;
			else if( File.Exists( Tin.Data.StreamingDirectory() + target_bundle.BundleID )) {
				Tin.Data.CopyFile( 	Tin.Data.StreamingDirectory() + target_bundle.BundleID , path , true );
			}
		}

		// A Downloader already set means another caller started this load, so this one just waits
		// for it to be cleared.
		if( target_bundle.Downloader == null ) {
			target_bundle.Downloader = StartCoroutine( LoadBundleFromFile( target_bundle , path ) );
			yield return StartCoroutine( 
				b.DownloadRoutine(target_bundle) );
		}
		else {
			while( target_bundle.Downloader != null )
				yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// The version is recorded before bookData is cleared, because GetBundleManifest reads from it;
	/// section bundles are unloaded without deleting files, then the main bundle is fetched again.
	/// </summary>
	public void ReloadBook( Book b ) {

		// cache to be b
		b.SetDataVersion( b.bookData.GetBundleManifest() );

		// unload data bundles
		foreach( var bundle in b.bookData.Bundles )
			UnloadAssetBundle( bundle , string.Empty );

		// reset data
		b.bookData = null;

		if( b.BookBundle != null )
			UnloadAssetBundle(b.BookBundle);

		DownloadBook(b);
	}


	/// <summary>
	/// Needs NetStatus true; otherwise it logs and does nothing. The new bundle is downloaded from
	/// the book's folder with no platform suffix and handed to the book to track.
	/// </summary>
	public void DownloadBook( Book b ) {

		if( !NetStatus ) {
			Debug.LogError("AssetBundleMain could not connect to net!");
			return;
		}

		AssetBundleInfo book_bundle_info = new AssetBundleInfo( b.ID + bundle_suffix );
		book_bundle_info.Title = b.ID;
		book_bundle_info.Downloader = DownloadBundle( book_bundle_info , b.ID + "/" , string.Empty );

		// keep track of our reference to the book datachunks as they load
		b.StartBookDownload(book_bundle_info, true);
	}

 	/// <summary>
 	/// Yields the Coroutine returned by DownloadBundle, so a caller running this waits until the
 	/// download finishes or fails.
 	/// </summary>
 	public static IEnumerator RequestBundle( AssetBundleInfo bundle , string book ) {
		string[] logs = new string[] {"assetbundlemain" , bundle.BundleID};
		TIN.Bug( logs , "Checking manifest for " + bundle.BundleID);

		bundle.Downloader = DownloadBundle( bundle , book + "/" , generic_suffix );
		yield return bundle.Downloader;
	}

	// trigger the loading of all book bundles ... 
	public static void CheckTargetBundle( Book b , bool loadAll = false ) {

		TIN.Bug( new string[] {"assetbundlemain" , b.ID} , 
		        "Checking " + b.bookData.Bundles.Count + " bundles for " + b.ID);

		// first time we check
		foreach( var bundle in b.bookData.Bundles ) {

			// already processing download
			if( bundle.Downloader != null )
				continue;

			// already downloaded it in the past, or never checked
			if( bundle.status != AssetStatus.MISSING && bundle.status != AssetStatus.DOWNLOADED )
				continue;

			bool 
			is_image_bundle = b.GetImageBundle() == bundle;
			
			// try to find bundles inside book data cache
			if( !CheckForBundleCache( bundle , is_image_bundle || loadAll , b.ID + "/" , generic_suffix ) ) {
					
				// grab only visible bundles from network
				if( is_image_bundle ) {
					TIN.Bug( new string[] {"assetbundlemain" , b.ID} , 
					        "Downloading bundle " + bundle.Title);
					bundle.Downloader = DownloadBundle( bundle , b.ID + "/" , generic_suffix);
				}
			}
			else {
				TIN.Bug( new string[] {"assetbundlemain" , b.ID} , 
				        "loaded bundle " + bundle.BundleID + " from local");
			}
		}
	}

	// this can be augmented to do other checks? if app has updated past cache, unload!
	public static void CheckLocalBundles( string path , AssetBundleInfo[] bundles , bool load = false ) {
		// For each bundle not READY, not downloading and without an asset, resets it to MISSING
		// and looks for path + BundleID + generic_suffix, either recording that path or starting a
		// load when load is true.
		foreach( var bundle in bundles ) {

			if( bundle.status == AssetStatus.READY )
				continue;

			if( bundle.Downloader != null || bundle.status == AssetStatus.DOWNLOADING )
				continue;

			if( bundle.asset != null ) {
				bundle.progress = 1f;
				bundle.status = AssetStatus.READY;
				continue;
			}

			bundle.status = AssetStatus.MISSING;
			bundle.progress = 0f;

			string target_path = path + bundle.BundleID + generic_suffix;
			if( File.Exists( target_path ) ) {
				if( !load )
					bundle.SetDownloadedPath(target_path);
				else {
					bundle.progress = 0f;
					bundle.status = AssetStatus.CHECKING;
					bundle.Downloader = instance.StartCoroutine( LoadBundleFromFile( bundle , target_path ) );
				}
			}
		}
	}

	// check each directory for local bundles
	public static void CheckBundleDirectories( string[] paths , AssetBundleInfo[] bundles , bool load = false ) {
		// Same rules as CheckLocalBundles, applied to every path in turn for every bundle; each
		// later path repeats the reset for bundles not yet READY or loading.
		foreach( var p in paths )
		foreach( var bundle in bundles ) {
			
			if( bundle.status == AssetStatus.READY )
				continue;
			
			if( bundle.Downloader != null || bundle.status == AssetStatus.DOWNLOADING )
				continue;
			
			if( bundle.asset != null ) {
				bundle.progress = 1f;
				bundle.status = AssetStatus.READY;
				continue;
			}
			
			bundle.status = AssetStatus.MISSING;
			bundle.progress = 0f;
			
			string target_path = p + bundle.BundleID + generic_suffix;
			if( File.Exists( target_path ) ) {
				if( !load )
					bundle.SetDownloadedPath(target_path);
				else {
					bundle.progress = 0f;
					bundle.status = AssetStatus.CHECKING;
					bundle.Downloader = instance.StartCoroutine( LoadBundleFromFile( bundle , target_path ) );
				}
			}
		}
	}

	// gather data from cache? tell coroutine to load from file? 
	public static bool CheckForBundleCache( AssetBundleInfo inf , bool load , string prefix = "" , string suffix = "" ) {
		
		string[] logs = new string[] {"assetbundlemain" , inf.BundleID};

		if( inf.asset != null ) {
			inf.progress = 1f;
			inf.status = AssetStatus.READY;
			TIN.Bug( logs , inf.BundleID + " already has asset");
			return true;
		}


		if( inf.Downloader != null ) {
			TIN.Bug( logs , inf.BundleID + " is currently downloading");
			return true;
		}

		inf.asset = null;
		inf.progress = 0f;
		inf.status = AssetStatus.MISSING;


		//Application.persistentDataPath should not be used to store files with which the application can run without a network connection. Use this for downloaded content, serialized data, etc. 
		// 	On Apple’s iOS device these files will be periodically deleted.
		string target_path = Tin.Data.StreamingDirectory() + inf.BundleID + suffix;
		// Streaming assets are searched without the prefix and only off Android, where File.Exists
		// can see them; the data folder under the prefix is searched second.
		if( TinConfigs.GetPlatform() != Tin.Platform.Android && 
				   File.Exists( target_path ) ) {

			TIN.Bug( logs , inf.BundleID + " found at local path");

			// load asynchronously, or just record the path
			if( load ) {
				TIN.Bug( logs , "Loading bundle " + inf.Title + " from cache: " + target_path);
				inf.Downloader = instance.StartCoroutine( LoadBundleFromFile( inf , target_path ) );
			}
			else
				inf.SetDownloadedPath(target_path);

			return true;
		}


		// otherwise we have a cached bundle
		target_path = Tin.Data.DataDirectory( prefix ) + inf.BundleID + suffix;
		
		if( File.Exists( target_path ) ) {
			TIN.Bug( logs , inf.BundleID + " found at local path");
			
			// load asynchronously, or just record the path
			if( load ) {
				TIN.Bug( logs , "Loading bundle " + inf.Title + " from cache: " + target_path);
				inf.Downloader = instance.StartCoroutine( LoadBundleFromFile( inf , target_path ) );
			}
			else
				inf.SetDownloadedPath(target_path);
			return true;
		}

		return false;
	}
	
	
	// launch the async loading here
	public static IEnumerator LoadBundleFromFile( AssetBundleInfo bundle , string path ) {
		
		string[] logs = new string[] {"assetbundlemain" , bundle.BundleID};

		if( !File.Exists( path ) ) {
			if( Application.platform == RuntimePlatform.Android )
				path = Tin.Data.StreamingDirectory() + bundle.BundleID;
			else
				Tin.Data.CopyFile( 	Tin.Data.StreamingDirectory() + bundle.BundleID , path , true );
		}

		TIN.Bug( logs , "Loading bundle " + bundle.BundleID + " async");
		var req = AssetBundle.LoadFromFileAsync(path);
			
		while( !req.isDone ) {
			bundle.status = AssetStatus.CHECKING;
			bundle.progress = req.progress;
				yield return null;
		}
			
		bundle.progress = 1f;
		bundle.status = AssetStatus.READY;
		// Holds null if Unity could not load the file, while status still becomes READY.
		bundle.asset = req.assetBundle;
		bundle.path = path;
		bundle.ManifestVersion = -1;
		
		TIN.Bug( logs , "Loaded bundle" + bundle.BundleID + " from " + bundle.path);
	}


	// initial setter
	public static Coroutine DownloadBundleManifest( AssetBundleInfo info , bool force_on_error = false , bool force_on_match = false ) {

		if( info == null )
			return null;


		string manifest_file = Tin.Data.DataDirectory(info.Title) + info.ManifestID;
		string downloaded_version = string.Empty;

		// LocalManifests wins over the manifest file on disk; with neither, the version is empty
		// and the comparison decides.
		if( LocalManifests.ContainsKey( info.BundleID ) )
			downloaded_version = LocalManifests[info.BundleID].ToString();
		else if( System.IO.File.Exists( manifest_file ) )
			downloaded_version = Tin.Data.GetStringFromFile( manifest_file , false );

		// if debugging this is set, print
		if( TinDebug.Debug("assetbundlemain") ) {
			TIN.Log("[AssetBundleMain] Loading Manifest : " + info.Title + ", downloaded version: " + downloaded_version );
		}

		// A time value is appended as a query string so each request has a distinct URL.
		string target_url = AssetBundleMain.bundleURL + info.Title + "/" + info.ManifestID + 
			"?time=" + DateTime.Now.ToFileTimeUtc();

		
		Action<string, string> manifestErrorAction = (downloadID, error) => {
			if( TinDebug.Debug("assetbundlemain") ) {
				TIN.Alert("[AssetBundleMain] Manifest Fail! " + error);
			}
			
			// Without force_on_error a failed manifest fetch leaves the bundle in DOWNLOADING with
			// no further action.
			if( force_on_error ) {
				info.Downloader = DownloadBundle( info , string.Empty , string.Empty );
			}
		};
		
		// download bundle string
		Action<string, WWW> manifestSuccessAction = (downloadID, www) => {

			if( TinDebug.Debug("assetbundlemain") ) {
				TIN.Log("[AssetBundleMain] Manifest Success! " + info.Title);
			}

			bool needs_download = !MercuryCloud.CompareManifest( www.text , downloaded_version );

			if( TinDebug.Debug("assetbundlemain") ) {
				TIN.Log("[AssetBundleMain] Download " + info.Title + " bundle? (" , needs_download , force_on_match , 
				                    !CheckForBundleCache( info , false , info.Title + "/" ) , ")" );
			}

			// Downloads when versions differ, when forced, or when no local copy is found; the
			// cache check with load false only records a found path and otherwise marks the bundle
			// MISSING.
			if( needs_download || force_on_match || 
			    !CheckForBundleCache( info , false , info.Title + "/" ) ) {
				
				// there should always be a manifest version for asset bundles which by default are 0
				info.ManifestVersion = Tin.Extensions.ParseInt( www.text );

				string target_dir = Tin.Data.DataDirectory( info.Title );

				// write out manifest
				if( Tin.Data.WriteStringToFile( www.text , target_dir + info.ManifestID , false , false ) && TinDebug.Debug("assetbundlemain"))
					TIN.Log("[AssetBundleMain] Saved manifest " + www.text + " to " + target_dir + info.ManifestID );


				info.Downloader = DownloadBundle( info , info.Title + "/" );
				// Progress starts at half because the manifest step is done; DownloadBundle first
				// sets it to 0 before its coroutine starts, so this value takes over until
				// download progress arrives.
				info.progress = 0.5f;
			}
			// our book is current! load from disk
			else {

				// Versions match and a copy exists, so the bundle is loaded from the book's data
				// folder instead of the network.
				info.Downloader = instance.StartCoroutine( LoadBundleFromFile( info , Tin.Data.DataDirectory(info.Title) + info.BundleID ) );

				TIN.Bug( "assetbundlemain" , "[AssetBundleMain] doesn't need to download " + info.Title);
			}
		};
	
		info.status = AssetStatus.DOWNLOADING;
		info.progress = 0f;
		return AssetBundleMain.instance.StartCoroutine( BBDownloader.doDownload( target_url , manifestSuccessAction, manifestErrorAction , info.ManifestID,
		   delegate( float progress_manifest ) {
		}, 700 ) );

	}


	/// <summary>
	/// The URL is bundleURL + prefix + BundleID + suffix, e.g. "ffhub.history/" +
	/// "ffhub.history_bundle_ios" with no suffix; the response bytes are saved under the data
	/// folder at the same prefix.
	/// </summary>
	public static Coroutine DownloadBundle( AssetBundleInfo info , string prefix = "" , string suffix = "" ) {

		if( info == null )
			return null;

		if( TinDebug.Debug("assetbundlemain") ) {
			TIN.Log("[AssetBundleMain] LOADING BUNDLE " + prefix + info.Title);
		}

		// make sure we are downloading the images
		string target_url = AssetBundleMain.bundleURL + prefix + info.BundleID + suffix + 
			"?time=" + DateTime.Now.ToFileTimeUtc();
		
		Action<string, string> assetErrorAction = (downloadID, errorContent) => {
			if( TinDebug.Debug("assetbundlemain") ) {
				TIN.Log("[AssetBundleMain] Bundle Fail! " + errorContent);
			}
			// Only the Downloader is cleared on failure; status stays DOWNLOADING, which the local
			// checks skip.
			info.Downloader = null;
		};

		Action<string, WWW> downloadedAssetAction = (downloadID, www) => {

			if( TinDebug.Debug("assetbundlemain") ) {
				TIN.Log("[AssetBundleMain] Bundle Success! " + info.Title);
			}

			// update our progress, it's finished
			info.progress = 1f;
			// Status drops to MISSING while saving and becomes READY only if the file is written
			// and the response holds an asset bundle.
			info.status = AssetStatus.MISSING;
			info.Downloader = null;

			string target_dir = Tin.Data.DataDirectory(prefix);
			TIN.Bug( "assetbundlemain" , "saving bundle to " + target_dir + info.BundleID + suffix , " Asset bundle: " + www.assetBundle );

			// save the book file
			if( BBSystemHelper.writeDataToFile( target_dir + info.BundleID + suffix , www.bytes , false , true ) ) {
				TIN.Bug( "assetbundlemain" , "saved bundle to " + target_dir + info.BundleID + suffix , " Asset bundle: " + www.assetBundle );

				info.SetDownloadedPath(target_dir);
					
				// if successful, attempt to cache to our AssetBundle! Then we can load from the file instead of network
				if ( www.assetBundle != null ) {

					info.asset = www.assetBundle;
					info.status = AssetStatus.READY;
						
					LoadedBundles[info.BundleID] = www.assetBundle;
				}
			}
		};
		
		// start our download using our coroutine
		info.progress = 0f;
		info.status = AssetStatus.DOWNLOADING;

		return AssetBundleMain.instance.StartCoroutine( BBDownloader.doDownload( target_url, downloadedAssetAction, assetErrorAction , info.BundleID + suffix,
		 delegate( float progress ) {
			info.progress = progress;
		}, 700 ) );
	}


	/// <summary>
	/// Returns without touching state when info or its asset is null. Otherwise unloads the asset
	/// with its objects and marks it DOWNLOADED, or MISSING after deleting DataDirectory(prefix) +
	/// BundleID + generic_suffix.
	/// </summary>
	public static void UnloadAssetBundle( AssetBundleInfo info , string prefix = "" , bool delete = false ) {
		
		// no information, so we can't unload it?
		if( info == null )
			return;
		
		// if there's no asset, we have nothing to unload!
		if( info.asset == null )
			return;

		if( TinDebug.Debug("assetbundlemain") ) {
			TIN.Log("[AssetBundleMain] UNLOADING BOOK " + info );
		}
		
		// otherwise, let's clear it out
		info.asset.Unload(true);

		if(delete) {
			string target_path = Tin.Data.DataDirectory(prefix) + info.BundleID + generic_suffix;

			info.status = AssetStatus.MISSING;
			info.progress = 0f;
			info.asset = null;
			Debug.Log("Deleting bundle from " + target_path);

			// remove from disk
			if( File.Exists( target_path ) )
				BBSystemHelper.removeFileAtPath( target_path );
		}
		// no delete, just unload
		else {
			info.status = AssetStatus.DOWNLOADED;
			info.progress = 1f;
			info.asset = null;
		}
	}

	// for our persistent cache, we just need to set the state and remove the data, call unload if there is any.
	public static void UnloadQuick( AssetBundleInfo info , bool delete = false ) {
		
		if( TinDebug.Debug("assetbundlemain") ) {
			TIN.Log("[AssetBundleMain] UNLOADING BOOK " + info );
		}

		if( info == null )
			return;
		
		if( info.asset != null )
			info.asset.Unload(true);
		
		if(delete) {
			info.status = AssetStatus.MISSING;
			info.progress = 0f;
			info.asset = null;
			
			// remove from disk
			BBSystemHelper.removeFileAtPath( Tin.Data.DataDirectory() + info.BundleID );
		}
		// no delete, just unload
		else{
			info.status = AssetStatus.DOWNLOADED;
			info.progress = 1f;
			info.asset = null;
		}
	}
}


/// <summary>
/// Holds one section's token list for a book.
/// </summary>
public class BBEditableSection : MonoBehaviour
{
	public int sectionID;
	public Book theBook;
	public System.Collections.ArrayList  contentChunks = new System.Collections.ArrayList();


	/// <summary>
	/// The list is cleared before refilling, so calling this again with another section replaces
	/// the content rather than adding to it.
	/// </summary>
	public void reloadSectionContent(Book aBook, int anID)
	{
		contentChunks.Clear();

		sectionID = anID;
		
		theBook = aBook;

		contentChunks.AddRange( aBook.SectionTokensWithID(sectionID) );
	}

	
}

public class BBEditorController : MonoBehaviour
{

	void OnGUI() {
	}

}
