/*
 * Static helpers for a Unity game cover several areas: platform-specific folder paths, file reads
 * and writes, a reversible character transform, JSON array persistence through BBJSONParser, loose
 * conversion of parsed values, debug logging, and zip extraction kept inside a target folder. The
 * path helpers all build on Application.dataPath or Application.persistentDataPath, and the file
 * helpers take the full paths they produce. arrayListWithContentsOfFile and saveArrayListToFile
 * form a pair: one encodes a list to JSON text and writes it, the other reads the text back and
 * decodes it. BuildTimeConfig, in the same file, reads values that follow a flag in a string array
 * held by a scene component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class BBSystemHelper : MonoBehaviour
{
    public static void log(string message)
    {
    }
    
    
    //returns true if the major OS version is higher than systemVersion
     public static bool systemIsHigherThan(int systemVersion)
     {
         string[] split = SystemInfo.operatingSystem.Split(' ');  // "iPhone OS 7.0.3"
         foreach(string s in split)
         {
             // s[0] throws on an empty word, which two adjacent spaces in the OS string would
             // produce.
             if(char.IsDigit(s[0]))
             {
                 string[] versionParts = s.Split('.');
                 // int.Parse throws when the leading digits are followed by letters before the
                 // first dot.
                 int majorVersion = int.Parse(versionParts[0]);
                 if(majorVersion > systemVersion) return true;
             }
         }
         return false;
     }
    
    #region FILE I/O
    /// <summary>
    /// The destination is deleted first because File.Copy without an overwrite flag throws when the
    /// target exists.
    /// </summary>
    public static void copyFile(string source, string destination)
    {
        removeFileAtPath(destination);
        File.Copy(source, destination);
    }
    
    /// <summary>
    /// Picks the raw streaming assets location per platform. On Android the "!/assets/" suffix
    /// points inside the application archive, so that path is only usable as a jar URL, not with
    /// System.IO.
    /// </summary>
    public static string streamingAssetsDirectory()
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return Application.dataPath + "/Raw/";
        }
        else if(Application.platform == RuntimePlatform.Android)
        {
            return Application.dataPath + "!/assets/";
        }
        else
        {
            return Application.dataPath + "/StreamingAssets/";
        }
    }

    public static string streamingAssetsDirectoryURL()
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return "file://" + streamingAssetsDirectory();
        }
        else if(Application.platform == RuntimePlatform.Android)
        {
            return "jar:file://" + streamingAssetsDirectory();
        }
        else
        {
            return "file://" + streamingAssetsDirectory();
        }
    }
    
    public static string documentsDirectory()
    {
        return Application.persistentDataPath + "/";

    }

    public static string saveDirectory()
    {
        return Application.persistentDataPath + "/";
    }

    /// <summary>
    /// documentsDirectory already ends in "/", so the result contains "//" before
    /// lastPathComponent. saveFilePath joins without the extra separator.
    /// </summary>
    public static string documentFilePath(string lastPathComponent)
    {
        string documentsDir = documentsDirectory();
        return documentsDir + "/" + lastPathComponent;
    }

    public static string saveFilePath(string lastPathComponent)
    {
        string saveDir = saveDirectory();
        return saveDir + lastPathComponent;
    }

    /// <summary>
    /// Returns only top-level files, as full paths, in the persistent data folder. Subfolders are
    /// not searched.
    /// </summary>
    public static List<string> allFilesInDocumentDirectory()
    {
        string documentsDir = documentsDirectory();
        List<string> allFiles = new List<string>();
        allFiles.AddRange(Directory.GetFiles(documentsDir));
        return allFiles;
    }
    
    public static bool saveStringToFile(string data, string filepath)
    {
        return Tin.Data.WriteStringToFile(data, filepath, false, false);
    }

    public static string lastPathComponent(string filepath)
    {
        return Path.GetFileName(filepath);
    }

    /// <summary>
    /// Writes the bytes to a fixed temporary file in the documents folder, then moves it over
    /// filePath. This way a failed write leaves the old target untouched. The append and encrypt
    /// parameters are not read here.
    /// </summary>
    public static bool writeDataToFile(string filePath, byte[] data, bool append, bool encrypt = true)
    {
        try
        {
            string tempFile = documentsDirectory() + "temporaryAtomicBinarySaveFile";
            BinaryWriter binWriter = new BinaryWriter(File.Open(tempFile, FileMode.Create));
            binWriter.Write(data);
            binWriter.Close();
            
            //remove the file at the destination (move will not override)
            removeFileAtPath(filePath);
            
            File.Move(tempFile, filePath);

            return true;
        }
        catch(Exception e)
        {
            // Any failure (I/O, permissions, a missing folder) is logged and reported as false
            // instead of being thrown.
            Debug.Log("Error: writeDataToFile "+e);
            return false;
        }
    }
    
    /// <summary>
    /// XORs each UTF-16 character with the fixed value 129. Applying it twice restores the input,
    /// so the same method both encodes and decodes. The output may contain control or non-printable
    /// characters.
    /// </summary>
    public static string Crypt(string input)
    {
        char[] chars = new char[input.Length];
        for(int i = 0; i < input.Length; i++)
        {
            chars[i] = (char) ( input[i] ^ 129 );
        }
        return new string(chars);
    }
    
    public static bool writeStringToFile(string filePath, string data, bool append, bool encrypt = true)
    {
        return Tin.Data.WriteStringToFile(data, filePath, encrypt, append);
    }

    public static void removeFileAtPath(string filePath)
    {
        if(File.Exists(filePath))
            File.Delete(filePath);
    }

    /// <summary>
    /// Returns null both for an empty file and for any exception, such as a missing file, so
    /// callers cannot tell the two apart. When encrypt is true, the text is passed through Crypt,
    /// which undoes that transform.
    /// </summary>
    public static string stringWithContentsOfFile(string filePath, bool encrypt = true)
    {
        try
        {
            StreamReader file = new StreamReader(filePath);
            string stream = file.ReadToEnd();
            file.Close();
            if(stream.Length == 0) return null;
            if(encrypt) stream = Crypt(stream);
            return stream;
        }
        catch(Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Reads the file as plain text and JSON-decodes it. It returns null if the file is missing or
    /// empty, if parsing fails, or if the top-level JSON value is not an array, since the "as" cast
    /// then yields null.
    /// </summary>
    public static System.Collections.ArrayList arrayListWithContentsOfFile(string filePath)
    {
        string stream = stringWithContentsOfFile(filePath, false);
        if(stream == null) return null;
            
        bool success = false;
        System.Collections.ArrayList theArray = BBJSONParser.JsonDecode(stream, ref success) as System.Collections.ArrayList;
        if(success)
            return theArray;

        return null;
    }

    /// <summary>
    /// The list is written through saveStringToFile, which passes no encryption or append flag, so
    /// arrayListWithContentsOfFile can read it back as plain text. A write failure is not reported
    /// to the caller.
    /// </summary>
    public static void saveArrayListToFile(System.Collections.ArrayList theList, string filePath)
    {
        string jsonList = BBJSONParser.JsonEncode(theList, false);
        saveStringToFile(jsonList, filePath);
    }
    
    #endregion
    
    #region Debug
    
    public static void debugList(List<string> theList)
    {
        if(theList == null)
        {
            Debug.Log("NULL List");
            return;
        }
        int index = 0;
        foreach(var listItem in theList)
        {
            Debug.Log("index:"+index+" "+listItem);
            index++;
        }
    }

    public static void debugArray(System.Collections.ArrayList theList)
    {
        if(theList == null)
        {
            Debug.Log("NULL List");
            return;
        }
        for(int i = 0; i<theList.Count; i++)
        {
            Debug.Log("index:"+i+" "+theList[i]);
        }
    }
    
    /// <summary>
    /// Nested Hashtable values are logged recursively without a label for the parent key. Every key
    /// must be a string, or the foreach cast throws, and a null value throws on GetType.
    /// </summary>
    public static void debugHashtable(System.Collections.Hashtable theTable)
    {
        if(theTable == null)
        {
            Debug.Log("NULL Table");
            return;
        }
        int index = 0;
        foreach(string key in theTable.Keys)
        {
            if(theTable[key].GetType() == typeof(System.Collections.Hashtable))
            {
                debugHashtable(theTable[key] as System.Collections.Hashtable);
            }
            else
            {
                Debug.Log("'"+key + "' -> '" + theTable[key]+"'");
            }
            index++;
        }
    }
    #endregion

    #region class methods

    /// <summary>
    /// null gives 0, an int is returned as is, and a double is truncated toward zero (2.9 → 2, -2.9
    /// → -2). Anything else goes through int.Parse of its text, so "12" gives 12, while "1.5" or
    /// "abc" throws a FormatException.
    /// </summary>
    public static int intFromHashObject(object unknownType)
    {
        if(unknownType == null)
        {
            return 0;
        }

        if(unknownType.GetType() == typeof(int))
        {
            return (int) unknownType;
        }

        if(unknownType.GetType() == typeof(double))
        {
            double temp = (double) unknownType;
            return (int) temp;
        }

        return int.Parse(unknownType.ToString());
    }

    /// <summary>
    /// Uses the same rules as intFromHashObject, but a double is narrowed to float. Other values go
    /// through float.Parse, which uses the current culture, so "1.5" may fail where the decimal
    /// separator is a comma.
    /// </summary>
    public static float floatFromHashObject(object unknownType)
    {
        if(unknownType == null)
        {
            return 0.0f;
        }

        if(unknownType.GetType() == typeof(int))
        {
            return (int) unknownType;
        }

        if(unknownType.GetType() == typeof(double))
        {
            double temp = (double) unknownType;
            return (float) temp;
        }

        return float.Parse(unknownType.ToString());
    }
    
    /// <summary>
    /// Only a real bool or the text "yes" or "true" (any case) gives true. Numbers such as 1, and
    /// every other value, give false.
    /// </summary>
    public static bool boolFromHashObject(object unknownType)
    {
        if(unknownType == null) return false;
        if(unknownType is bool) return (bool) unknownType;
        
        if(unknownType.ToString().ToLower() == "yes" || unknownType.ToString().ToLower() == "true")
            return true;
            
        return false;

    }

    /// <summary>
    /// The name match ignores case. A non-string argument becomes null and makes Enum.Parse throw,
    /// as does an unknown name.
    /// </summary>
    public static T ParseEnum<T>(object unknownType)
    {
        return (T)Enum.Parse(typeof(T), unknownType as string, true);
    }
    #endregion
    
    #region misc
       
    /// <summary>
    /// orthographicSize is half the view height in world units, so dividing it by half the pixel
    /// height gives world units per pixel, and multiplying by the pixel width gives the full view
    /// width. For example, size 5 on 1920x1080 gives 5/540 × 1920 ≈ 17.78 units.
    /// </summary>
    public static float worldScreenWidth(Camera cam)
    {
        float worldScreenHeight = cam.orthographicSize;  // world's half the screen then standard orthog calculations.
        float pixelHeight = Screen.height;
        pixelHeight /= 2;
        float units = worldScreenHeight/pixelHeight;
        float pixelWidth = Screen.width;
        pixelWidth *= units;
        return pixelWidth;
    } 

    /// <summary>
    /// Parses text like "{1.5,2}" into (1.5, 2). Only the first two comma parts are read, and fewer
    /// than two throws.
    /// </summary>
    public static Vector2 vector2FromString(string raw)
    {
        char[] charsToTrim = { '{', '}'};
        string trimmed = raw.Trim(charsToTrim);
        string[] split = trimmed.Split(',');
        return new Vector2(float.Parse(split[0]), float.Parse(split[1]));
    }
    #endregion

    #region ZIP
    /// <summary>
    /// Extracts every file entry of an in-memory archive under outFolder, recreating each entry's
    /// folders, and returns the written paths in archive order. Entries whose combined path
    /// resolves outside outFolder, such as "../x" or an absolute name that Path.Combine keeps as
    /// is, are skipped and not listed. A password is applied only when non-empty.
    /// </summary>
    public static List<string> extractZipFileFromBytes(byte[] bytes, string password, string outFolder)
    {
        List<string> extractedPaths = new List<string>();
        ZipFile zf = null;
        try
        {
            MemoryStream ms = new MemoryStream(bytes);
            zf = new ZipFile(ms);
            if (!String.IsNullOrEmpty(password))
            {
                zf.Password = password;
            }
            foreach (ZipEntry zipEntry in zf)
            {
                Debug.Log("zipentry from bytes: " + zipEntry.Name);
                if (!zipEntry.IsFile)
                {
                    continue;           // Ignore directories
                }
                String entryFileName = zipEntry.Name;

                String fullZipToPath = Path.Combine(outFolder, entryFileName);
                if (!isInsideFolder(outFolder, fullZipToPath))
                {
                    Debug.Log("Skipping zip entry outside output folder: " + entryFileName);
                    continue;
                }

                byte[] buffer = new byte[4096];
                Stream zipStream = zf.GetInputStream(zipEntry);

                // The path is recorded before the copy, so if the write throws, the exception
                // propagates and the partial list is lost with it.
                extractedPaths.Add(fullZipToPath);
                string directoryName = Path.GetDirectoryName(fullZipToPath);
                if (directoryName.Length > 0)
                    Directory.CreateDirectory(directoryName);

                // Unzip file in buffered chunks.
                // The "using" will close the stream even if an exception occurs.
                using (FileStream streamWriter = File.Create(fullZipToPath))
                {
                    StreamUtils.Copy(zipStream, streamWriter, buffer);
                }
            }
        }
        finally
        {
            // Setting IsStreamOwner before Close makes closing the archive also dispose the
            // MemoryStream. This runs whether extraction finished or threw.
            if (zf != null)
            {
                zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                zf.Close(); // Ensure we release resources
            }
        }
        return extractedPaths;
    }

    
    /// <summary>
    /// Same procedure as extractZipFileFromBytes, reading the archive from a file on disk. The
    /// FileStream is closed through the ZipFile in the finally block, but only if the ZipFile was
    /// constructed.
    /// </summary>
    public static List<string> extractZipFile(string archiveFilenameIn, string password, string outFolder)
    {
        List<string> extractedPaths = new List<string>();
        ZipFile zf = null;
        try
        {
            FileStream fs = File.OpenRead(archiveFilenameIn);
            zf = new ZipFile(fs);
            if (!String.IsNullOrEmpty(password))
            {
                zf.Password = password;
            }
            foreach (ZipEntry zipEntry in zf)
            {
                if (!zipEntry.IsFile)
                {
                    continue;           // Ignore directories
                }
                String entryFileName = zipEntry.Name;

                String fullZipToPath = Path.Combine(outFolder, entryFileName);
                if (!isInsideFolder(outFolder, fullZipToPath))
                {
                    Debug.Log("Skipping zip entry outside output folder: " + entryFileName);
                    continue;
                }

                byte[] buffer = new byte[4096];
                Stream zipStream = zf.GetInputStream(zipEntry);

                extractedPaths.Add(fullZipToPath);
                string directoryName = Path.GetDirectoryName(fullZipToPath);
                if (directoryName.Length > 0)
                    Directory.CreateDirectory(directoryName);

                // Unzip file in buffered chunks.
                // The "using" will close the stream even if an exception occurs.
                using (FileStream streamWriter = File.Create(fullZipToPath))
                {
                    StreamUtils.Copy(zipStream, streamWriter, buffer);
                }
            }
        }
        finally
        {
            if (zf != null)
            {
                zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                zf.Close(); // Ensure we release resources
            }
        }
        return extractedPaths;
    }

    /// <summary>
    /// Resolves both paths to absolute form and checks the prefix. A trailing separator is added to
    /// the base so that "/out" does not accept "/outside/x". An empty folder means the current
    /// directory, and the comparison is ordinal, so it is case-sensitive.
    /// </summary>
    private static bool isInsideFolder(string folder, string path)
    {
        string baseFull = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
        if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            baseFull += Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(path);
        return full.StartsWith(baseFull, StringComparison.Ordinal);
    }
    #endregion

}


public class BuildTimeConfig : MonoBehaviour
{
    public string[] commandLineArgs;

    /// <summary>
    /// Looks up the first active BuildTimeConfig in the loaded scenes. If there is none, it returns
    /// an empty string, the same as when the flag is absent.
    /// </summary>
    public static string stringWithFlag(string flag)
    {
        BuildTimeConfig config = FindObjectOfType(typeof(BuildTimeConfig)) as BuildTimeConfig;
        if(config == null)
        {
            return string.Empty;
        }
        return config.argStringForFlag(flag);
            
    }
    
    /// <summary>
    /// Joins with spaces the arguments after the first exact match of flag, stopping at the next
    /// argument that starts with "-". Quotes are then removed. For example,
    /// ["-name","\"My","Game\"","-level","3"] with "-name" gives "My Game". A value like "-5" ends
    /// collection, so it yields defaultValue.
    /// </summary>
    public string argStringForFlag(string flag, string defaultValue)
    {
        System.String result = string.Empty;

        bool flaggedArgs = false;
        for(int i = 0; i<commandLineArgs.Length; i++)
        {
            if(flaggedArgs)
            {
                if(commandLineArgs[i].StartsWith("-"))
                {
                    flaggedArgs = false;
                    break;
                }
                if(result.Length > 0)
                {
                    result += " ";
                }
                result += commandLineArgs[i];
            }
            else
            if(commandLineArgs[i] == flag)
            {
                flaggedArgs = true;
            }
        }

        if(result.Length == 0) return defaultValue;
        result = result.Replace("\"", string.Empty);
        return result;
    }

    public string argStringForFlag(string flag)
    {
        return argStringForFlag(flag, string.Empty);
    }

    /// <summary>
    /// Parsing uses the invariant culture with NumberStyles.Any, so "1,000" gives 1000. Text that
    /// does not parse falls back to defaultValue.
    /// </summary>
    public int argIntForFlag(string flag, int defaultValue)
    {
        System.String valueString = argStringForFlag(flag, System.String.Empty);
        if(valueString == System.String.Empty) return defaultValue;
        int value = 0;
        if(!Int32.TryParse(valueString, NumberStyles.Any, CultureInfo.InvariantCulture, out value)) return defaultValue;
        return value;
    }

    /// <summary>
    /// Only "yes" in any case gives true. Any other present value, including "true", gives false,
    /// and defaultValue is used only when the flag has no value.
    /// </summary>
    public bool argBoolForFlag(string flag, bool defaultValue)
    {
        System.String valueString = argStringForFlag(flag, System.String.Empty);
        if(valueString == System.String.Empty) return defaultValue;
        if(valueString.ToLower() == "yes") return true;
        return false;
    }

    public float argFloatForFlag(string flag, float defaultValue)
    {
        System.String valueString = argStringForFlag(flag, System.String.Empty);
        if(valueString == System.String.Empty) return defaultValue;
        float value = 0.0f;
        if(!Single.TryParse(valueString, NumberStyles.Any, CultureInfo.InvariantCulture, out value)) return defaultValue;
        return value;
    }
    
}
