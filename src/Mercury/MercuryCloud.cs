using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Security.Cryptography;
using System.Text;

namespace Mercury
{
    public class MercuryCloud : ResourceSingleton<MercuryCloud>
    {
        // We have manifests and books for games that are available publically, and some that aren't for staff but can be testing via first-launch interaction.
        // This is a crude system but it gets the job done.
        public const string booklist_public = "manifests/public_";
        public const string booklist_debug = "manifests/debug_";
        public const string device_permissions = "devices_debug.json"; // not currently used

        private static readonly Dictionary<string, string> postParams = new Dictionary<string, string> {
            { "acl" , "public-read" },
            {"Content-Type","application/octet-stream"},
            { "x-amz-meta-uuid" , "14365123651274" },
            { "AWSAccessKeyId" , s3AccessKeyId }
        };

        // storage

        const string s3Bucket = "bookstore";
        const string s3KeyBase = "";
        const string s3AccessKeyId = "YOUR_S3_ACCESS_KEY_ID";
        const string s3SecretAccessKey = "YOUR_S3_SECRET_ACCESS_KEY";
        const string baseDir = "bundles";
        const string s3PostUrl = "https://bookstore.example/";

        const string policyBase = "{{\"expiration\": \"{0}\",\"conditions\": [" +
                                    "{{\"bucket\": \"bookstore\"}}," +
                                    "[\"starts-with\", \"$key\", \"{1}\"]," +
                                    "{{\"acl\": \"public-read\"}}," +
                                    "[\"starts-with\", \"$Content-Type\", \"application/octet-stream\"]," +
                                    "{{\"x-amz-meta-uuid\": \"14365123651274\"}}" +
                                  "]}}"; // date here

        private static System.Action<string, string> ack;

        [SerializeField] private string baseURL = "https://bookstore.example";
        public static string BaseURL { get { return instance.baseURL; } }

        [SerializeField]
        private string configURL = "/config/mercuryMouseStoreConfig.json";
        public static string BookURL { get { return instance.baseURL + instance.bookURL; } }
        public static string ConfigURL { get { return instance.configURL; } }

        [SerializeField] private string bookURL = "books/";
        public static string BundleURL { get { return instance.bundleURL; } }
        [SerializeField] private string bundleURL = "bundles/";


        public static string ManifestURL(string id)
        {
            return BookURL + id + "/" + "manifest.txt";
        }


        public static string GetBundleURL(string id)
        {
            string assetURL = BundleURL + id + "/" + id;
            return assetURL;
        }

        public static void S3Upload(string dir, string urlpath)
        {
            FileInfo info = new FileInfo(dir);
            uploadToS3(info, urlpath);
        }

        // Call this function when you need to upload your file to Amazon S3
        // Input FileInfo source - This is the file you want to upload
        private static void uploadToS3(FileInfo fileInfo, string urlpath)
        {
            WWWForm form = new WWWForm();

            //Set the Post Param to send to Amazon
            foreach (KeyValuePair<string, string> param in postParams)
            {
                form.AddField(param.Key, param.Value);
            }

            TIN.Bug("mercurycloud", "Uploading " + fileInfo.Name + " to " + urlpath);
            string s3Key = Path.Combine(urlpath, fileInfo.Name).Replace(Path.DirectorySeparatorChar, '/');
            form.AddField("key", s3Key);

            // Policy Json structure with expiration time
            // Policy Json string is encoded into Base64 and 
            // then used as a Post parameter - Policy
            string expDate = DateTime.UtcNow.AddMinutes(1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            string policy = String.Format(policyBase, expDate, s3Key);

            var policyB64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(policy));

            //Sign the Base64 encoded policy doc using secret key
            HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(s3SecretAccessKey));
            var sign = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(policyB64)));

            form.AddField("Policy", policyB64);

            // Compute the signature
            form.AddField("Signature", sign);

            byte[] destFile = File.ReadAllBytes(fileInfo.FullName);

            form.AddBinaryData("file", destFile, fileInfo.Name, "application/octet-stream");

            if (!postRequestWithRetry(s3Key, form))
            {
                Debug.LogError("Upload failed : " + s3Key);
            }

        }

        private static bool postRequestWithRetry(string s3Key, WWWForm form, int retryLimit = 10)
        {
            for (int i = 0; i < retryLimit; i++)
            {
                if (postRequest(s3Key, form))
                    return true;
                TIN.Bug("mercurycloud", "Retry : " + (i + 1));
            }

            return false;
        }

        private static bool postRequest(string s3Key, WWWForm form)
        {
            using (UnityWebRequest www = UnityWebRequest.Post(s3PostUrl, form))
            {
                var operation = www.SendWebRequest();
                long checkTime = System.DateTime.Now.Ticks;

                while (!operation.isDone)
                {
                    if (System.DateTime.Now.Ticks > checkTime + 100000000)
                    {
                        Debug.LogWarning("Timeout");
                        break;
                    }
                }
                TIN.Bug("mercurycloud", www.responseCode + ":" + s3Key);
                if (string.IsNullOrEmpty(www.error) && www.responseCode >= 200 && www.responseCode < 300)
                {
                    TIN.Bug("mercurycloud", "Uploaded : " + s3PostUrl + s3Key);
                    return true;
                }
                else
                {
                    Debug.LogError("Error : " + www.responseCode + ":" + www.error);
                    return false;
                }
            }

        }

        public static void S3Download(string path, ref Tin.FileContent content)
        {
            string s3Key = Path.Combine(string.Empty, path);

            if (!getRequestWithRetry(s3Key, ref content))
            {
                Debug.LogError("download failed : " + s3Key);
            }

        }

        private static bool getRequestWithRetry(string s3Key, ref Tin.FileContent content, int retryLimit = 5)
        {
            for (int i = 0; i < retryLimit; i++)
            {
                if (getRequest(s3Key, ref content))
                    return true;
                TIN.Bug("mercurycloud", "Retry : " + (i + 1));
            }

            return false;
        }

        private static bool getRequest(string s3path, ref Tin.FileContent content)
        {
            using (UnityWebRequest www = UnityWebRequest.Get(s3PostUrl + s3path + "?time=" + System.DateTime.Now.ToFileTimeUtc()))
            {
                foreach (KeyValuePair<string, string> param in postParams)
                {
                    www.SetRequestHeader(param.Key, param.Value);
                }
                www.SetRequestHeader("key", s3path);
                string expDate = DateTime.UtcNow.AddMinutes(1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                string policy = String.Format(policyBase, expDate, s3path);

                var policyB64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(policy));

                //Sign the Base64 encoded policy doc using secret key
                HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(s3SecretAccessKey));
                hmac.Initialize();
                var sign = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(policyB64)));

                www.SetRequestHeader("Policy", policyB64);

                // Compute the signature
                www.SetRequestHeader("Signature", sign);
                var operation = www.Send();
                long checkTime = System.DateTime.Now.Ticks;

                while (!operation.isDone)
                {
                    if (System.DateTime.Now.Ticks > checkTime + 100000000)
                    {
                        Debug.LogWarning("Timeout");
                        break;
                    }
                }

                if (string.IsNullOrEmpty(www.error))
                {
                    TIN.Bug("mercurycloud", "Downloaded : " + s3PostUrl + s3path);
                    if (content.SaveToPath)
                        Tin.Data.WriteStringToFile(www.downloadHandler.text, content.path, false);
                    content.raw = www.downloadHandler.text;
                    return true;
                }
                else
                {
                    Debug.LogWarning("Error : " + www.error);
#if UNITY_WEBGL && !UNITY_EDITOR
                    Debug.LogError("WebGL, probably on incognito...no access");
#endif
                    return false;
                }


            }
        }

        // DOWNLOADER

        private static Dictionary<string, CloudFile> filesinprocess = new Dictionary<string, CloudFile>();

        private static CloudFile StartProcess(string id)
        {
            if (!filesinprocess.ContainsKey(id))
                filesinprocess[id] = new CloudFile(id);
            return filesinprocess[id];
        }
        private static CloudFile EndProcess(string id, byte[] output = null)
        {
            if (!filesinprocess.ContainsKey(id))
                return null;

            CloudFile c = filesinprocess[id];
            c.data = output;
            filesinprocess.Remove(id);
            c.SendOutput();
            return c;
        }
        private static CloudFile GetProcess(string id)
        {
            if (!filesinprocess.ContainsKey(id))
                return StartProcess(id);
            else
                return filesinprocess[id];
        }

        private static string locallanguage = "en";
        public static void SetLanguage(string l) { locallanguage = l; }

        public static void DownloadBook(string id, System.Func<CloudFile, bool> manifestcompare, System.Action<CloudFile> bookaction)
        {
            GetProcess(id).action = bookaction;

            // we disqualify book if language is in book id (highly inefficient)
            string[] tokens = id.Split(".".ToCharArray());
            if (locallanguage == null || locallanguage == string.Empty)
                locallanguage = PlayerPrefs.GetString("au.com.privivel.language", "en");

            if (locallanguage == "en")
            {
                if (tokens[tokens.Length - 1].Length == 2)
                    EndProcess(id); // do not download this book, it's not en
                else
                    DownloadManifest(id, manifestcompare);
            }
            else
            {
                if (tokens[tokens.Length - 1] == locallanguage)
                    DownloadManifest(id, manifestcompare);
                else
                    EndProcess(id);
            }
        }

        public static void DownloadManifest(string id, System.Func<CloudFile, bool> action)
        {
            string uri = ManifestURL(id);
            uri += "?p=" + System.DateTime.UtcNow.Ticks;

            System.Action<string, string> error = (downloadID, _error) => { ManifestError(downloadID, _error); };
            System.Action<string, WWW> success = (downloadID, _www) => { ManifestSuccess(downloadID, _www, action); };

            DownloadFile(uri, success, error, id);
        }


        private static void ManifestError(string downloadID, string error)
        {
            TIN.Bug("mercurycloud", "[Cloud Downloader] Manifest Error! " + downloadID + " " + error);
            EndProcess(downloadID, null);
        }

        private static void ManifestSuccess(string id, WWW www, System.Func<CloudFile, bool> manifestcompare)
        {
            TIN.Bug("mercurycloud", "[Cloud Downloader] Manifest Success!");
            DownloadJSON(id, www, manifestcompare);
        }

        public static void DownloadJSON(string id, WWW www, System.Func<CloudFile, bool> manifestcompare, bool zipped = false)
        {
            GetProcess(id).manifest = www.text;
            System.Action<string, string> error = (bookid, errorContent) => { if (zipped) JSONError(bookid, errorContent); else DownloadJSON(bookid, www, manifestcompare, true); };
            System.Action<string, WWW> success = (bookid, wwwobj) => { JSONSuccess(bookid, wwwobj, zipped); };

            // only proceed if we require the book file

            if (!manifestcompare(GetProcess(id)))
            {
                string uri = BookURL + id + "/" + www.text;

                if (zipped) uri += ".zip";
                DownloadFile(uri, success, error, id);
            }
            else
            {
                // we don't need to redownload the book
                EndProcess(id, null);
            }
        }

        private static void JSONError(string id, string error) { Debug.LogError("[Cloud Downloader] JSON ERROR! " + id + " " + error); EndProcess(id, null); }

        private static void JSONSuccess(string id, WWW wwwobj, bool zipped = false)
        {
            if (zipped)
            {
                BBSystemHelper.writeDataToFile(BookLocalDirectory(id) + "_book.zip", wwwobj.bytes, false);
                var files = BBSystemHelper.extractZipFile(BookLocalDirectory(id) + "_book.zip", "ZIP_PASSWORD_PLACEHOLDER", BBSystemHelper.documentsDirectory());
                if (files.Count > 0 && File.Exists(BookLocalDirectory(id) + id + "_book"))
                    File.Delete(BookLocalDirectory(id) + id + "_book");
                if (files.Count > 0)
                {
                    string outputbook = BBSystemHelper.stringWithContentsOfFile(files[0], encrypt: false);
                    Tin.Data.WriteStringToFile(outputbook, BookLocalDirectory(id) + id + "_book", false);
                    CloudFile f = GetProcess(id);
                    f.text = outputbook;
                    f.file_path = BookLocalDirectory(id) + id + "_book";
                    f.manifest_path = BookLocalDirectory(id) + id + "_bookmanifest";
                    EndProcess(id, null);
                    File.Delete(files[0]);
                }
                else
                    EndProcess(id, null);
                File.Delete(BookLocalDirectory(id) + "_book.zip");
            }
            else
            {
                Tin.Data.WriteStringToFile(wwwobj.text, BookLocalDirectory(id) + id + "_book", false);
                CloudFile f = GetProcess(id);
                f.text = wwwobj.text;
                f.file_path = BookLocalDirectory(id) + id + "_book";
                f.manifest_path = BookLocalDirectory(id) + id + "_bookmanifest";
                EndProcess(id, null);
            }
        }

        // file downloader

        public static void DownloadFile(string url, System.Action<string, WWW> success, System.Action<string, string> error, string id)
        {
            if (Application.isPlaying)
                BBDownloader.download(BBGameController.instance, url, success, error, id);
            else
            {
                url += "?time=" + System.DateTime.UtcNow.Ticks;
                WWW w = new WWW(url);
                while (!w.isDone) { }
                if (w.error != null)
                    error(id, w.error);
                else
                    success(id, w);
            }
        }

        public static Tin.FileContent ReadS3File(string url, string path = "")
        {
            Tin.FileContent content = new Tin.FileContent(Tin.Data.DataDirectory(string.Empty), path);
            if (path == string.Empty)
                content.SaveToPath = false;
            S3Download(url, ref content);
            return content;
        }

        // CLOUD FILE

        /// <summary>
        /// A file loader for the cloud.
        /// </summary>
        /// <param name="url"> The Url to download from.</param>
        /// <param name="id"> The ID for this file.</param>
        /// <returns></returns>
        public static CloudFile DownloadFile(string url, string id)
        {
            url += "?time=" + System.DateTime.Now.ToFileTimeUtc();
            CloudFile file = new CloudFile(id);
            file.Status = CloudFileStatus.Downloading;
            if (Application.isPlaying)
            {
                System.Action<string, WWW> success = (s, www) => { file.text = www.text; file.Status = CloudFileStatus.Ready; };
                System.Action<string, string> error = (s, e) => { Debug.LogError("[MercuryCloud] Error downloading file " + id + " : " + e); file.Status = CloudFileStatus.Error; };
                BBDownloader.download(BBGameController.instance, url, success, error, id);
            }
            else
            {
                WWW w = new WWW(url);
                while (true)
                {
                    if (w.error != null)
                    {
                        Debug.LogError("[MercuryCloud] Error downloading file " + id + " : " + w.error);
                        break;
                    }
                    if (w.isDone)
                        break;
                }
                file.text = w.text;
            }
            return file;
        }

        /// <summary>
        /// A manifest and file loader for the cloud.
        /// </summary>
        /// <param name="id">The ID for this file.</param>
        /// <param name="manifest_url">The Url to download the manifest from.</param>
        /// <param name="manifest_action">The action to perform when the manifest downloads.</param>
        /// <param name="file_url">The Url to download the data from if the manifest requirements are met.</param>
        /// <param name="file_action">The action to perform when the file downloads.</param>
        public static void DownloadManifestAndFile(string id,
            string manifest_url, System.Func<CloudFile, bool> manifest_action,
            string file_url, System.Action<CloudFile> file_action)
        {
            GetProcess(id).action = file_action;

            if (Application.isPlaying)
            {
                Tin.FileContent manifest = ReadS3File(manifest_url);
                GetProcess(id).manifest = manifest.raw;
                if (manifest_action(GetProcess(id)))
                {
                    System.Action<string, WWW> success = (s, www) =>
                    {
                        GetProcess(id).data = www.bytes;
                        GetProcess(id).text = www.text;
                        EndProcess(id, www.bytes);
                    };
                    System.Action<string, string> error = (s, e) => { EndProcess(id); };
                    DownloadFile(file_url, success, error, id);
                }
            }
            else
            {
                Debug.LogError("Set up this function to work outside of runtime!");
            }
        }

        public static void UploadFile(string url, string path, string filename, string mimetype = "text/plain")
        {
            if (!File.Exists(path))
            {
                TIN.Alert("[MercuryCloud] Error 1 - Could not find file to upload");
                return;
            }

            var form = new WWWForm();
            form.AddField("fileid", filename);
            form.AddField("domain", url);
            form.AddBinaryData("fileUpload", Tin.Data.GetFile(path).data, filename, mimetype);
            WWW w = new WWW(url, form);
            while (true)
            {
                if (w.error != null)
                {
                    Debug.LogError("[MercuryCloud] Error 2 - Could not upload file " + filename + " : " + w.error);
                    break;
                }
                if (w.isDone)
                    break;
            }
        }

        public static void UploadStringToS3(string raw, string urlpath, string filename, string mimetype = "text/plain")
        {
            WWWForm form = new WWWForm();

            //Set the Post Param to send to Amazon
            foreach (KeyValuePair<string, string> param in postParams)
            {
                form.AddField(param.Key, param.Value);
            }

            TIN.Bug("mercurycloud", "Uploading " + filename + " to " + urlpath);
            string s3Key = Path.Combine(urlpath, filename).Replace(Path.DirectorySeparatorChar, '/');
            form.AddField("key", s3Key);

            // Policy Json structure with expiration time
            // Policy Json string is encoded into Base64 and 
            // then used as a Post parameter - Policy
            string expDate = DateTime.UtcNow.AddMinutes(1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            string policy = String.Format(policyBase, expDate, s3Key);

            var policyB64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(policy));

            //Sign the Base64 encoded policy doc using secret key
            HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(s3SecretAccessKey));
            var sign = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(policyB64)));

            form.AddField("Policy", policyB64);

            // Compute the signature
            form.AddField("Signature", sign);

            byte[] destFile = System.Text.Encoding.UTF8.GetBytes(raw);

            form.AddBinaryData("file", destFile, filename, mimetype);

            if (!postRequestWithRetry(s3Key, form))
            {
                Debug.LogError("Upload failed : " + s3Key);
            }

        }

        public static string CheckForLocalManifest(string id, string default_output = "")
        {
            string path = BookLocalDirectory(id) + id + "_bookmanifest";
            if (File.Exists(path))
            {
                return Tin.Data.GetStringFromFile(path, true);
            }
            return default_output;
        }

        public static bool CompareManifest(string _new, string _current)
        {
            if (_new == _current)
            {
                TIN.Bug("mercurycloud.comparemanifest", "Manifests are the same : true");
                return true;
            }
            if (_current == null || _current.Length == 0)
            {
                TIN.Bug("mercurycloud.comparemanifest", "Current manifest is null: false");
                return false;
            }
            if (_new == null || _new.Length == 0)
            {
                TIN.Bug("mercurycloud.comparemanifest", "New manifest is null: true");
                return true;
            }
            int manifest_new = ManifestVersion(_new);
            int manifest_current = ManifestVersion(_current);
            TIN.Bug("mercurycloud.comparemanifest", "Compare parsed manifests: " + manifest_new + " to " + manifest_current + "... " + (manifest_new <= manifest_current));
            if (manifest_new <= manifest_current)
            {
                return true;
            }
            return false;
        }

        public static int ManifestVersion(string manifest)
        {
            string[] parts = manifest.Split("_".ToCharArray());
            return BBSystemHelper.intFromHashObject(parts[0]);
        }


        static float timeout = 15f;
        public static UnityEngine.Coroutine CheckInternet(UnityEngine.MonoBehaviour owner, System.Action<bool> statusAction)
        {
            return owner.StartCoroutine(CheckInternetRoutine(statusAction));
        }

        public static IEnumerator CheckInternetRoutine(System.Action<bool> statusAction)
        {
            WWW www = new WWW("http://www.google.com");
            float startTime = Time.timeSinceLevelLoad;
            bool didBail = false;
            TIN.Bug("mercurycloud", "trying to load file at " + www.url);
            while (!www.isDone && !didBail)
            {
                if (Time.timeSinceLevelLoad - startTime > timeout)
                {
                    TIN.Bug("mercurycloud", "taking too long.. bailing");
                    didBail = true;
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }
            if (didBail)
            {
                TIN.Bug("mercurycloud", "boot: cannot connect to internet, shutting down online services");
                if (statusAction != null)
                    statusAction(false);
            }
            else if (www.error != null)
            {
                TIN.Bug("mercurycloud", "boot: cannot connect to internet, shutting down online services");
                if (statusAction != null)
                    statusAction(false);
            }
            else
            {
                TIN.Bug("mercurycloud", "boot: internet connectivity detected, starting online services");
                if (statusAction != null)
                    statusAction(true);
            }
        }

        public static string BookLocalDirectory(string id)
        {
            string subfolder = id;

            if (locallanguage != "en" && locallanguage != string.Empty)
                subfolder = locallanguage + "_" + subfolder;

            return Tin.Data.DataDirectory(subfolder);
        }
    }
}
