/*
 * Checks the library screen, downloads, image bundles and purchases against the store that Store
 * serves, or against a changed copy of it. Start runs the program on a new or given data folder
 * and returns its first screen; Shelf picks a book's single line from that screen; Data resolves a
 * path in the current data folder. StoreCopy duplicates stubs/Store so a test can delete or
 * rewrite its files and serve the copy with Store.Up(folder). Tests that point BB_STORE_URL at a
 * stopped, silent or stand-alone server call Store.Up afterwards, so the next test finds the usual
 * store. Some tests call MercuryCloud and BBDownloader directly. Their store addresses are
 * answered from BB_STORE_URL, as the byte comparison in CloudFilesArriveWholeOrEndEmpty shows.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Mercury;
using UnityEngine;
using Xunit;

// The library from the book store, its downloads, image bundles and purchases.
public class StoreTests
{
	/// <summary>
	/// The book titles exactly as the library screen shows them.
	/// </summary>
	const string Greyhill = "The Lamp of Greyhill", Saltmarsh = "The Saltmarsh Toll", Rules = "How to Read an Adventure";

	static string Start(string data = null)
	{
		// With no folder given, each start gets an empty temporary one, so nothing is on disk yet.
		Program.Start(data ?? Directory.CreateTempSubdirectory().FullName);
		return Program.Run("screen");
	}

	// The library's line for one book: its button, blurb and sash.
	static string Shelf(string screen, string title)
	{
		// Single throws, and so fails the test, if no line or more than one line starts with the
		// book's button.
		return screen.Split('\n').Single(l => l.StartsWith("[Book] " + title));
	}

	static string Data(string path)
	{
		return Path.Combine(Host.PersistentDataPath, path);
	}

	// A copy of stubs/Store to change and serve with Store.Up(folder).
	static string StoreCopy()
	{
		string source = Path.Combine(Application.dataPath, "..", "stubs", "Store"), store = Directory.CreateTempSubdirectory().FullName;
		foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
		{
			// The relative path keeps the subfolders. Their directories are created first because
			// File.Copy does not create them, and the target folder starts out empty, so no copy
			// collides.
			string copy = Path.Combine(store, Path.GetRelativePath(source, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		return store;
	}

	[Fact]
	public void TheLibraryListsThePermittedBooksAndDownloadsThemMarkedNew()
	{
		Store.Up();
		string library = Start();
		foreach (string title in new[] { Greyhill, Saltmarsh, Rules })
			Assert.EndsWith("NEW!", Shelf(library, title));
		// The shelf keeps the order Greyhill, Saltmarsh, Rules.
		Assert.True(library.IndexOf(Greyhill) < library.IndexOf(Saltmarsh) && library.IndexOf(Saltmarsh) < library.IndexOf(Rules));
		Assert.True(File.Exists(Data("greyhill/greyhill_bundle_standalonelinux")));
		Assert.True(File.Exists(Data("greyhill/greyhill_book")));
		// the book file's manifest is kept, so the next start does not fetch the same edition again
		Assert.Equal("2_greyhill_book", Mercury.MercuryCloud.CheckForLocalManifest("greyhill"));
		// the store holds saltmarsh's book file only zipped: the plain one answers 404 and the zip is fetched
		Assert.True(File.Exists(Data("saltmarsh/saltmarsh_book")));
		// The zipped book file opens as edition 2_saltmarsh_book with 5 sections.
		Book saltmarsh = BBGameController.LoadedBooks["saltmarsh"];
		saltmarsh.Open();
		Assert.Equal(5, saltmarsh.SectionCount);
		Assert.Equal("2_saltmarsh_book", saltmarsh.bookVersion);
	}

	[Fact]
	public void AnUpdatedManifestMarksTheBookForUpdate()
	{
		Store.Up();
		Start();
		string data = Host.PersistentDataPath;
		// The illustrations are downloaded first, so greyhill counts as on disk and bought when
		// the store changes.
		Program.Run("click " + Greyhill);
		Program.Run("click " + Greyhill);
		Program.Run("click OK");
		Program.Run("wait 3");

		string store = StoreCopy();
		foreach (string list in new[] { "public_40", "debug_40" })
			File.WriteAllText(Path.Combine(store, "bundles", "manifests", list), "{\"greyhill\": 2, \"saltmarsh\": 2, \"ffhub.rulebook\": 1}");
		Store.Up(store);
		string library = Start(data);
		Assert.EndsWith("UPDATE", Shelf(library, Greyhill));
		// a book still at its version has no sash, nor has one that is not bought
		Assert.DoesNotContain("UPDATE", Shelf(library, Rules));
		Assert.DoesNotContain("NEW!", Shelf(library, Rules));
		Assert.DoesNotContain("UPDATE", Shelf(library, Saltmarsh));

		// Opening the book offers the new version. After OK and the wait, the sash is gone and the
		// local manifest reads 2.
		Program.Run("click " + Greyhill);
		Assert.Contains("A new version of this book", Program.Run("click " + Greyhill));
		Program.Run("click OK");
		library = Program.Run("wait 3");
		Assert.DoesNotContain("UPDATE", Shelf(library, Greyhill));
		Assert.Equal("2", AssetBundleMain.LocalManifests["greyhill"].ToString());
	}

	[Fact]
	public void AStoreThatAnswersBadlyLeavesWhatIsOnDisk()
	{
		Store.Up();
		Start();
		string data = Host.PersistentDataPath, store = StoreCopy(), saltmarsh = Path.Combine(store, "books", "saltmarsh");
		// no permission list nor device list (404), and saltmarsh's next edition is a zip with nothing in it
		foreach (string list in new[] { "manifests/public_40", "manifests/debug_40", "devices_debug.json" })
			File.Delete(Path.Combine(store, "bundles", list));
		// The store now claims edition 3 of saltmarsh, but its zip is empty, so the edition 2 book
		// file on disk must stay.
		File.WriteAllText(Path.Combine(saltmarsh, "manifest.txt"), "3_saltmarsh_book");
		ZipFile.Open(Path.Combine(saltmarsh, "3_saltmarsh_book.zip"), ZipArchiveMode.Create).Dispose();
		Store.Up(store);
		string library = Start(data);
		foreach (string title in new[] { Greyhill, Saltmarsh, Rules })
			Assert.Contains(title, library);
		Assert.True(File.Exists(Data("saltmarsh/saltmarsh_book")));

		// the list comes as an error page, and the illustrations are not a bundle
		foreach (string list in new[] { "public_40", "debug_40" })
			File.WriteAllText(Path.Combine(store, "bundles", "manifests", list), "<html>Server Error</html>");
		File.WriteAllText(Path.Combine(store, "bundles", "greyhill", "greyhill_plates_standalonelinux"), "not a bundle");
		// With the plates replaced by plain text, the book still offers the illustration download.
		// Once it ends against the restored store, the bundle reads DOWNLOADED and holds no
		// downloader.
		Assert.Contains(Greyhill, Start(data));
		Program.Run("click " + Greyhill);
		Assert.Contains("illustrations are not downloaded yet", Program.Run("click " + Greyhill));
		Program.Run("click OK");
		Program.Run("wait 3");
		Store.Up();
		AssetBundleInfo plates = BBGameController.LoadedBooks["greyhill"].GetImageBundle();
		Assert.Equal(AssetStatus.DOWNLOADED, plates.status);
		Assert.Null(plates.Downloader);
	}

	[Fact]
	public void CloudFilesArriveWholeOrEndEmpty()
	{
		Store.Up();
		Start();
		CloudFile file = null, failed = null, skipped = null;
		// The manifest check accepts edition 2, so the book file is fetched and later compared
		// byte for byte with the stub.
		MercuryCloud.DownloadManifestAndFile("edition", "books/greyhill/manifest.txt", c => c.manifest == "2_greyhill_book", "https://bookstore.example/books/greyhill/2_greyhill_book", c => file = c);
		// The check accepts anything, but the file path does not exist, so the callback gets a
		// CloudFile with no data.
		MercuryCloud.DownloadManifestAndFile("noedition", "books/greyhill/manifest.txt", c => true, "https://bookstore.example/books/nobook/2_nobook_book", c => failed = c);
		// a book not in the chosen language is skipped
		MercuryCloud.SetLanguage("fr");
		MercuryCloud.DownloadBook("nobook", c => false, c => skipped = c);
		MercuryCloud.SetLanguage("en");
		Program.Run("wait 1");
		Assert.Equal(File.ReadAllBytes(Path.Combine(Application.dataPath, "..", "stubs", "Store", "books", "greyhill", "2_greyhill_book")), file.data);
		Assert.True(failed.NoData());
		Assert.True(skipped.NoData());
		// ReadS3File stores the manifest under the given name in the data folder.
		MercuryCloud.ReadS3File("books/greyhill/manifest.txt", "edition.txt");
		Assert.Equal("2_greyhill_book", File.ReadAllText(Data("edition.txt")));
	}

	[Fact]
	public void AnUploadSendsItsTextWholeWithAPolicyInUtc()
	{
		// Binding port 0 and stopping at once yields a free port for the HttpListener, which then
		// captures the body of the first request.
		var free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
		free.Stop();
		var server = new HttpListener();
		server.Prefixes.Add(url);
		server.Start();
		var body = server.GetContextAsync().ContinueWith(t => { string text = new StreamReader(t.Result.Request.InputStream).ReadToEnd(); t.Result.Response.Close(); return text; });
		Environment.SetEnvironmentVariable("BB_STORE_URL", url);
		// from a machine west of UTC
		string tz = Environment.GetEnvironmentVariable("TZ");
		Environment.SetEnvironmentVariable("TZ", "America/New_York");
		// ClearCachedData makes the local zone be read again from TZ, both when New York is set
		// and when the old value is restored.
		TimeZoneInfo.ClearCachedData();
		MercuryCloud.UploadStringToS3("Grauhügel — die Lampe", "notes", "greyhill.txt");
		Environment.SetEnvironmentVariable("TZ", tz);
		TimeZoneInfo.ClearCachedData();
		server.Stop();
		Store.Up();
		Assert.Contains("Grauhügel — die Lampe", body.Result);
		// The regex takes the value of the form field named Policy: its header line, the next
		// line, a blank CRLF line, then the value up to \r. The value is base64 JSON.
		string policy = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Match(body.Result, "name=\"Policy\"[^\n]*\n[^\n]*\n\r\n([^\r]*)").Groups[1].Value));
		DateTime expires = DateTime.Parse(Regex.Match(policy, "\"expiration\": \"([^\"]*)\"").Groups[1].Value, null, DateTimeStyles.RoundtripKind);
		// The expiry must fall within two minutes after now in UTC. Five hours west of UTC, a
		// local time read as UTC would land far outside that window.
		Assert.InRange(expires, DateTime.UtcNow, DateTime.UtcNow.AddMinutes(2));
	}

	[Fact]
	public void WithTheStoreDownTheLibraryComesFromDiskAndSaysItIsOffline()
	{
		Store.Up();
		Start();
		string data = Host.PersistentDataPath;
		// Files were fetched once online; the second start on the same folder then finds the store
		// down.
		Store.Down();
		string library = Start(data);
		Assert.Contains("Error 0: NOT CONNECTED TO INTERNET", string.Join("\n", Host.Logs));
		foreach (string title in new[] { Greyhill, Saltmarsh, Rules })
			Assert.Contains(title, library);
		Program.Run("click " + Greyhill);
		// Greyhill's missing illustrations cannot be offered offline, and Saltmarsh answers that
		// the player is offline.
		Assert.Contains("illustrations are not downloaded yet, and you are offline", Program.Run("click " + Greyhill));
		Program.Run("click OK");
		Program.Run("click " + Saltmarsh);
		Assert.Contains("You are offline", Program.Run("click " + Saltmarsh));
		Store.Up();
	}

	[Fact]
	public void OpeningABookThatIsNotDownloadedOffersTheDownload()
	{
		Store.Up();
		Start();
		Program.Run("click " + Greyhill);
		Assert.Contains("illustrations are not downloaded yet", Program.Run("click " + Greyhill));
		Program.Run("click OK");
		Program.Run("wait 3");
		Assert.True(File.Exists(Data("greyhill/greyhill_plates_standalonelinux")));
		Program.Run("click " + Greyhill);
		Assert.Contains("has lost its light", Program.Run("click " + Greyhill));
	}

	[Fact]
	public void AnImageBundleDownloadsAndCanBeDeleted()
	{
		Store.Up();
		Start();
		Program.Run("click " + Greyhill);
		Program.Run("click " + Greyhill);
		Program.Run("click OK");
		Program.Run("wait 3");
		Program.Run("click " + Greyhill);
		Program.Run("click " + Greyhill);
		Program.Run("click Options");
		Program.Run("click Book");
		string plates = Data("greyhill/greyhill_plates_standalonelinux");
		// The Book options page toggles: with the plates on disk the button offers deletion, and
		// after deletion it offers the download again.
		Assert.Contains("Delete the Plates illustrations", Program.Run("click Download Illustrations"));
		Program.Run("click OK");
		Assert.False(File.Exists(plates));
		Assert.Contains("Download the Plates illustrations?", Program.Run("click Download Illustrations"));
		Program.Run("click OK");
		Program.Run("wait 3");
		Assert.True(File.Exists(plates));
		Assert.Contains("Delete the Plates illustrations", Program.Run("click Download Illustrations"));
	}

	[Fact]
	public void BuyingALockedBookAnswersUnpaidAndItStaysLocked()
	{
		Store.Up();
		Start();
		Program.Run("click " + Saltmarsh);
		Assert.Contains("Buy this book?", Program.Run("click " + Saltmarsh));
		Program.Run("click Buy");
		// The host has not marked the product as bought, so the purchase fails and the book still
		// asks to be bought.
		Assert.Contains("The purchase did not go through", Program.Run("wait 1"));
		Assert.False(BBGameController.LoadedBooks["saltmarsh"].IsPurchased());
		Program.Run("click OK");
		Assert.Contains("Buy this book?", Program.Run("click " + Saltmarsh));
	}

	[Fact]
	public void ALockedBooksPreviewOffersOnlyBuyingAndNothingOpensIt()
	{
		Store.Up();
		Start();
		// With the free book's preview open and a game in it to resume, a tap on the locked book lands on the
		// backdrop over the shelf and closes the preview.
		global::Greyhill.Open();
		global::Greyhill.RollStats();
		Program.Run("click Link: turn to 2");
		Program.Run("click Menu");
		// With a game under way, the free book's preview offers Resume and an enabled Restart.
		Assert.Contains("[Read Book] RESUME\n[Restart From Start] Restart\n", Program.Run("click " + Greyhill));
		string closed = Program.Run("click " + Saltmarsh);
		Assert.DoesNotContain("[Restart From Start]", closed);
		// No price appears on the returned screen, so the locked book's preview did not open.
		Assert.DoesNotContain("$", closed);
		// The preview is closed, so this Restart click must not open anything before the locked
		// preview is tried.
		Program.Run("click Restart From Start");

		string preview = Program.Run("click " + Saltmarsh);
		Assert.Contains("[Buy Book] Buy\n[Restart From Start] Restart (disabled)", preview);
		Assert.DoesNotContain("[Read Book]", preview);
		Assert.Contains("Buy this book?", Program.Run("click Buy Book"));
		Program.Run("click Not now");
		// Neither Read Book, which the preview lacks, nor the disabled Restart changes the scene
		// from 1.
		Program.Run("click Read Book");
		Program.Run("click Restart From Start");
		Assert.Equal(1, SceneLoader.CurrentScene);
	}

	[Fact]
	public void RestorePurchasesRestoresNothingButWhatTheStoreHolds()
	{
		Store.Up();
		Start();
		// With nothing marked bought, the restore still reports success but unlocks nothing.
		IAPManager.activeInstance.RestorePurchases();
		Assert.Contains("Your purchases have been restored.", Program.Run("wait 1"));
		Assert.False(BBGameController.LoadedBooks["saltmarsh"].IsPurchased());

		// a product the store reports as bought comes back to its book
		Host.MarkProductBought("bookstore.saltmarsh");
		IAPManager.activeInstance.RestorePurchases();
		Program.Run("wait 1");
		Assert.True(BBGameController.LoadedBooks["saltmarsh"].IsPurchased());
	}

	[Fact]
	public void ManifestVersionsCompareByTheirLeadingNumber()
	{
		// true: what is on disk is current
		Assert.True(MercuryCloud.CompareManifest("2_greyhill_book", "2_greyhill_book"));
		// Read with the comment above, the first argument is the store's edition and the second
		// the one on disk. Edition 1 in the store against 2 on disk leaves the disk current, and
		// an empty store edition counts as current too.
		Assert.True(MercuryCloud.CompareManifest("1_greyhill_book", "2_greyhill_book"));
		Assert.True(MercuryCloud.CompareManifest(string.Empty, "2_greyhill_book"));
		Assert.False(MercuryCloud.CompareManifest("2_greyhill_book", string.Empty));
		// The leading numbers compare as numbers: 10 is newer than 9, even though "10" sorts
		// before "9" as text.
		Assert.False(MercuryCloud.CompareManifest("10_greyhill_book", "9_greyhill_book"));
		Assert.False(MercuryCloud.CompareManifest("2", "1"));
	}

	[Fact]
	public void AFirstStartWithoutTheStoreHasOnlyTheOfflinePermissions()
	{
		Store.Down();
		string library = Start();
		// The store is put back as soon as the first screen is captured. Only the offline
		// permission list is known, so neither store book appears.
		Store.Up();
		Assert.Contains("Error 0: NOT CONNECTED TO INTERNET", string.Join("\n", Host.Logs));
		Assert.Equal(AssetBundleMain.offline_permissions.OrderBy(id => id), AssetBundleMain.S3Manifests.Keys.Cast<string>().OrderBy(id => id));
		Assert.DoesNotContain(Greyhill, library);
		Assert.DoesNotContain(Saltmarsh, library);
	}

	[Fact]
	public void AFailedOrTimedOutDownloadReachesTheErrorCallback()
	{
		Store.Up();
		Start();
		string failed = null, timedOut = null;
		bool succeeded = false;
		// A missing file reaches the error callback with its id and "404 File not found".
		MercuryCloud.DownloadFile("https://bookstore.example/books/nobook/manifest.txt", (id, www) => succeeded = true, (id, error) => failed = id + ": " + error, "nobook");

		// The listener is started but never accepts or answers, so a request connects and then
		// waits until the two-second timeout gives "Request timeout".
		var silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		Environment.SetEnvironmentVariable("BB_STORE_URL", "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
		BBDownloader.download(BBGameController.instance, "https://bookstore.example/bundles/manifests/public_40", (id, www) => succeeded = true, (id, error) => timedOut = id + ": " + error, "list", timeout: 2);
		Program.Run("wait 3");
		silent.Stop();
		Store.Up();
		Assert.False(succeeded);
		Assert.Equal("nobook: 404 File not found", failed);
		Assert.Equal("list: Request timeout", timedOut);
	}
}
