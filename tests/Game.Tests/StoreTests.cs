using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Mercury;
using UnityEngine;
using Xunit;

// The library from the book store, its downloads, image bundles and purchases.
public class StoreTests
{
	const string Greyhill = "The Lamp of Greyhill", Saltmarsh = "The Saltmarsh Toll", Rules = "How to Read an Adventure";

	static string Start(string data = null)
	{
		Program.Start(data ?? Directory.CreateTempSubdirectory().FullName);
		return Program.Run("screen");
	}

	// The library's line for one book: its button, blurb and sash.
	static string Shelf(string screen, string title)
	{
		return screen.Split('\n').Single(l => l.StartsWith("[Book] " + title));
	}

	static string Data(string path)
	{
		return Path.Combine(Host.PersistentDataPath, path);
	}

	[Fact]
	public void TheLibraryListsThePermittedBooksAndDownloadsThemMarkedNew()
	{
		Store.Up();
		string library = Start();
		foreach (string title in new[] { Greyhill, Saltmarsh, Rules })
			Assert.EndsWith("NEW!", Shelf(library, title));
		Assert.True(library.IndexOf(Greyhill) < library.IndexOf(Saltmarsh) && library.IndexOf(Saltmarsh) < library.IndexOf(Rules));
		Assert.True(File.Exists(Data("greyhill/greyhill_bundle_standalonelinux")));
		Assert.True(File.Exists(Data("greyhill/greyhill_book")));
		// the book file's manifest is kept, so the next start does not fetch the same edition again
		Assert.Equal("2_greyhill_book", Mercury.MercuryCloud.CheckForLocalManifest("greyhill"));
		// the store holds saltmarsh's book file only zipped: the plain one answers 404 and the zip is fetched
		Assert.True(File.Exists(Data("saltmarsh/saltmarsh_book")));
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
		Program.Run("click " + Greyhill);
		Program.Run("click " + Greyhill);
		Program.Run("click OK");
		Program.Run("wait 3");

		string source = Path.Combine(Application.dataPath, "..", "stubs", "Store"), store = Directory.CreateTempSubdirectory().FullName;
		foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(store, Path.GetRelativePath(source, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		foreach (string list in new[] { "public_40", "debug_40" })
			File.WriteAllText(Path.Combine(store, "bundles", "manifests", list), "{\"greyhill\": 2, \"saltmarsh\": 2, \"ffhub.rulebook\": 1}");
		Store.Up(store);
		string library = Start(data);
		Assert.EndsWith("UPDATE", Shelf(library, Greyhill));
		// a book still at its version has no sash, nor has one that is not bought
		Assert.DoesNotContain("UPDATE", Shelf(library, Rules));
		Assert.DoesNotContain("NEW!", Shelf(library, Rules));
		Assert.DoesNotContain("UPDATE", Shelf(library, Saltmarsh));

		Program.Run("click " + Greyhill);
		Assert.Contains("A new version of this book", Program.Run("click " + Greyhill));
		Program.Run("click OK");
		library = Program.Run("wait 3");
		Assert.DoesNotContain("UPDATE", Shelf(library, Greyhill));
		Assert.Equal("2", AssetBundleMain.LocalManifests["greyhill"].ToString());
	}

	[Fact]
	public void WithTheStoreDownTheLibraryComesFromDiskAndSaysItIsOffline()
	{
		Store.Up();
		Start();
		string data = Host.PersistentDataPath;
		Store.Down();
		string library = Start(data);
		Assert.Contains("Error 0: NOT CONNECTED TO INTERNET", string.Join("\n", Host.Logs));
		foreach (string title in new[] { Greyhill, Saltmarsh, Rules })
			Assert.Contains(title, library);
		Program.Run("click " + Greyhill);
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
		Assert.Contains("[Read Book] RESUME\n[Restart From Start] Restart\n", Program.Run("click " + Greyhill));
		string closed = Program.Run("click " + Saltmarsh);
		Assert.DoesNotContain("[Restart From Start]", closed);
		Assert.DoesNotContain("$", closed);
		Program.Run("click Restart From Start");

		string preview = Program.Run("click " + Saltmarsh);
		Assert.Contains("[Buy Book] Buy\n[Restart From Start] Restart (disabled)", preview);
		Assert.DoesNotContain("[Read Book]", preview);
		Assert.Contains("Buy this book?", Program.Run("click Buy Book"));
		Program.Run("click Not now");
		Program.Run("click Read Book");
		Program.Run("click Restart From Start");
		Assert.Equal(1, SceneLoader.CurrentScene);
	}

	[Fact]
	public void RestorePurchasesRestoresNothingButWhatTheStoreHolds()
	{
		Store.Up();
		Start();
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
		Assert.True(MercuryCloud.CompareManifest("1_greyhill_book", "2_greyhill_book"));
		Assert.True(MercuryCloud.CompareManifest(string.Empty, "2_greyhill_book"));
		Assert.False(MercuryCloud.CompareManifest("2_greyhill_book", string.Empty));
		Assert.False(MercuryCloud.CompareManifest("10_greyhill_book", "9_greyhill_book"));
		Assert.False(MercuryCloud.CompareManifest("2", "1"));
	}

	[Fact]
	public void AFirstStartWithoutTheStoreHasOnlyTheOfflinePermissions()
	{
		Store.Down();
		string library = Start();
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
		MercuryCloud.DownloadFile("https://bookstore.example/books/nobook/manifest.txt", (id, www) => succeeded = true, (id, error) => failed = id + ": " + error, "nobook");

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
