/*
 * Tracks book downloads by ID. StartProcess adds an ID to setsBeingProcessed; the skip,
 * manifest-error and JSON-error paths remove it through EndProcess, and once the list is empty a
 * BBCloudDownloadDidComplete notification is posted. Manifests are requested from bookURL plus the
 * book ID with a unique query, and needToLoadBookWithManifest compares a manifest with the saved
 * copy and with the config's base version. fileNameForSet builds local paths from the documents
 * folder, the language, the configured set ID and a suffix.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class CloudDownloader : MonoBehaviour
{
    public bool usesZippedFiles = false;


    private bool isAlreadyLoading = false;
    private bool wasCancelled = false;

    public bool debug = false;
    public string configURL = "https://mmstore.example/config/mercuryMouseStoreConfig.json";
    /// <summary>
    /// Manifest URLs are built as this base plus the ID plus "/manifest.txt".
    /// </summary>
    public string bookURL = "https://mmstore.example/books/";

    /// <summary>
    /// IDs with a download in progress; StartProcess ignores duplicates.
    /// </summary>
    public List<string> setsBeingProcessed = new List<string>();
    public List<string> setsThatChanged = new List<string>();

    private bool firstDownload = true;

    void Start()
    {
        if (isAlreadyLoading == true)
        {
            return;
        }
        if (debug == true)
        {
            Debug.Log("[CloudDownloader] START CLOUD DOWNLOAD CHECK");
        }
        startDownloads();
    }

    void startDownloads()
    {
        // Reads the stored language preference, defaulting to "en"; here it is only logged.
        string localLanguage = PlayerPrefs.GetString("au.com.privivel.language", "en");

        if (debug == true)
        {
            Debug.Log("[CloudDownloader] language >" + localLanguage + "<");
        }
    }

    /// <summary>
    /// Decides whether to fetch a manifest from the language and the last dot-separated part of the
    /// ID. With "en", IDs whose last part has two letters are locale variants and are skipped; with
    /// any other language, only IDs ending in that language code are fetched. For example, with
    /// "fr", "story.fr" is fetched and "story" is skipped.
    /// </summary>
    private void StartBookDownload(Book book, string language)
    {
        // Registered before branching so that each skip path can end it with EndProcess.
        StartProcess(book.ID);

        string[] components = book.ID.Split('.');

        // Get the locale.
        if (language == "en")
        {
            // Check for locale. Skip downloading the base version if it's a locale version.
            if (components[components.Length - 1].Length == 2)
            {
                EndProcess(book.ID);
                return;
            }

            DownloadBookManifest(book);
        }
        else if (components[components.Length - 1] == language)
        {
            DownloadBookManifest(book);
        }
        else
        {
            EndProcess(book.ID);
        }
    }

    /// <summary>
    /// Same selection as the Book overload, keyed by configSet.id.
    /// </summary>
    private void StartBookDownload(CloudConfig configSet, string language)
    {
        StartProcess(configSet.id);

        string[] components = configSet.id.Split('.');

        // Get the locale.
        if (language == "en")
        {
            // Check for locale. Skip downloading the base version if it's a locale version.
            if (components[components.Length - 1].Length == 2)
            {
                EndProcess(configSet.id);
                return;
            }

            DownloadBookManifest(configSet);
        }
        else if (components[components.Length - 1] == language)
        {
            DownloadBookManifest(configSet);
        }
        else
        {
            EndProcess(configSet.id);
        }
    }

    private void DownloadBookManifest(Book b)
    {
        string fileUrl = manifestURL(b);
        // Appends the current UTC ticks as a query so that each request URL is unique and a cached
        // copy is not returned.
        fileUrl = fileUrl + "?p=" + DateTime.UtcNow.Ticks;

        // ManifestError ends processing under the download ID it receives, so that ID must be the
        // one StartProcess recorded, here b.ID.
        Action<string, string> errorHandler = delegate(string downloadID, string errorContent)
        {
            ManifestError(downloadID, errorContent);
        };

        Action<string, WWW> successHandler = delegate(string downloadID, WWW www)
        {
            ManifestSuccess(downloadID, www);
        };

        // Make the call!
        BBDownloader.download(this, fileUrl, successHandler, errorHandler, b.ID, null);
    }

    private void DownloadBookManifest(CloudConfig config)
    {
        string fileUrl = manifestURL(config);

        fileUrl = fileUrl + "?p=" + DateTime.UtcNow.Ticks;

        Action<string, string> errorHandler = delegate(string downloadID, string errorContent)
        {
            ManifestError(downloadID, errorContent);
        };

        Action<string, WWW> successHandler = delegate(string downloadID, WWW www)
        {
            ManifestSuccess(downloadID, www);
        };

        // Make the call!
        BBDownloader.download(this, fileUrl, successHandler, errorHandler, config.id, null);
    }

    public void ManifestError(string downloadID, string error)
    {
        if (debug == true)
        {
            Debug.Log("[CloudDownloader] ERROR!!! " + downloadID + " " + error);
        }

        // A failed manifest still ends its process, so overall completion is not blocked.
        EndProcess(downloadID);
    }

    public void ManifestSuccess(string bookID, WWW www)
    {
        if (debug == true)
        {
            Debug.Log("[CloudDownloader] Success for DL of " + bookID);
        }


        ManifestSuccess(bookID, www, false);
    }

    public void ManifestSuccess(string id, WWW www, bool forceNoZip)
    {
        // Fallback chain: an error with forceNoZip false retries this method with forceNoZip true;
        // an error on that retry reports through JSONError, which ends the process.
        Action<string, string> fallbackErrorHandler = delegate(string downloadID, string errorContent)
        {
            if (forceNoZip == true)
            {
                JSONError(downloadID, errorContent);
            }
            else
            {
                ManifestSuccess(id, www, true);
            }
        };


        // Passes the forceNoZip choice on to JSONSuccess.
        Action<string, WWW> fallbackSuccessHandler = delegate(string downloadID, WWW wwwObj)
        {
            JSONSuccess(downloadID, wwwObj, forceNoZip);
        };


        if (debug == true)
        {
            Debug.Log("[CloudDownloader] Loaded manifest for book: " + id + " ->" + www.text);
        }
    }

    public void JSONError(string downloadID, string error)
    {
        if (debug == true)
        {
            Debug.Log("[CloudDownloader] CANNOT DOWNLOAD JSON! ERROR!!! " + downloadID + " " + error);
        }
        EndProcess(downloadID);
    }

    public void JSONSuccess(string downloadID, WWW www)
    {
        JSONSuccess(downloadID, www, false);
    }

    public void JSONSuccess(string downloadID, WWW www, bool forceNoZip)
    {
    }


    #region Start/End Processing Methods

    /// <summary>
    /// Starting the same ID twice keeps a single entry, so one EndProcess finishes it.
    /// </summary>
    private void StartProcess(string bookID)
    {
        if (debug == true)
        {
            Debug.Log("[CloudDownloader] start processing book:" + bookID);
        }

        if (setsBeingProcessed.Contains(bookID))
        {
            return;
        }

        setsBeingProcessed.Add(bookID);
    }

    private void EndProcess(string bookID)
    {
        // Unknown IDs are ignored, so ending the same ID twice does not post completion twice.
        if (setsBeingProcessed.Contains(bookID) == false)
        {
            return;
        }

        if (debug == true)
        {
            Debug.Log("[CloudDownloader] finish processing book:" + bookID);
        }

        setsBeingProcessed.Remove(bookID);

        // Completion fires when the last ID in progress ends: with two books started, only the
        // second EndProcess posts it.
        if (setsBeingProcessed.Count == 0)
        {
            processingComplete();
        }
    }

    private void processingComplete()
    {
        if (debug == true)
        {
            Debug.Log("[CloudDownloader] PROCESSING COMPLETE!!!");
        }
        BBNotificationServer.instance.postNotification("BBCloudDownloadDidComplete");
    }

    #endregion

    public int versionWithManifest(string manifest)
    {
        // The version comes from the part before the first underscore; "12_abc" gives "12", which
        // BBSystemHelper.intFromHashObject converts.
        string[] manifestComponents = manifest.Split('_');

        int aVersion = BBSystemHelper.intFromHashObject(manifestComponents[0]);

        return aVersion;
    }

    // parses the manifest to see if we need to do a download at all.
    public bool needToLoadBookWithManifest(string manifest, CloudConfig config)
    {
        // Compares with the manifest saved locally for this config; an identical manifest means no
        // download is needed.
        string manifestPath = fileNameForSet(config, "_manifest.txt");
        string currentManifest = BBSystemHelper.stringWithContentsOfFile(manifestPath, true);

        if (currentManifest == manifest)
        {
            if (debug == true)
            {
                Debug.Log("[CloudDownloader] manifest matches, no need to download." + manifest);
            }
            return false;
        }

        int manifestVersion = versionWithManifest(manifest);
        int baseVersion = config.baseVersion;

        if (debug == true)
        {
            Debug.Log("[CloudDownloader] check manifest version number:" + manifestVersion + "<->" + baseVersion);
        }

        // A changed manifest still needs no download unless its version is above baseVersion:
        // version 5 against base 5 returns false, and version 6 returns true.
        if (manifestVersion <= baseVersion)
        {
            return false;
        }

        if (debug == true)
        {
            Debug.Log("[CloudDownloader] version mismatch, download required");
        }
        return true;
    }


    public string fileNameForSet(CloudConfig config, string suffix)
    {
        // The set ID comes from configuration under config.Key, falling back to the asset name
        // when it is missing or empty.
        string setID = ConfigManager.instance.stringForKey(config.Key);

        if (setID == null || setID.Length == 0)
        {
            setID = config.name;
        }

        // set the full path and everything...

        string folderPath = BBSystemHelper.documentsDirectory();

        string localLanguage = PlayerPrefs.GetString("au.com.privivel.language", "en");

        // Languages other than English prefix the set ID, for example "fr_" plus the ID, so each
        // language gets its own files.
        if (localLanguage != "en")
        {
            setID = localLanguage + "_" + setID;
        }


        // The path is the documents folder, then the set ID, externalFileCode and the suffix;
        // "_manifest.txt" names the saved manifest.
        string tableFileName = folderPath + "/" + setID + ConfigManager.instance.externalFileCode + suffix;
        return tableFileName;
    }

    public string manifestURL(CloudConfig config)
    {
        string fileUrl = bookURL + config.id + "/manifest.txt";
        return fileUrl;

    }

    public string manifestURL(Book book)
    {
        string fileUrl = bookURL + book.ID + "/manifest.txt";
        return fileUrl;
    }

    public void cancelUpdate()
    {
        // Only records the request in wasCancelled.
        wasCancelled = true;
    }




}
