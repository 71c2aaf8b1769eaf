using System;
using System.Collections;

/// <summary>
/// The bookmarks of one save file (a book's saveID), in the order they were placed. The autosave
/// and the back step live in the same file but are not listed as bookmarks. Every change is
/// written straight away.
/// </summary>
public class BookmarkGroupData
{
    public string saveID;

    // every stored name, oldest first
    ArrayList names = new ArrayList();

    public Hashtable ParsedData = new Hashtable();

    public BookmarkGroupData(string saveID)
    {
        this.saveID = saveID;
        Load();
    }

    public string FilePath { get { return BBSystemHelper.saveFilePath(saveID + "." + BBConstants.BBFILENAME_BOOKMARKS); } }

    public ArrayList bookmarkNames()
    {
        ArrayList result = new ArrayList();
        foreach (string name in names)
        {
            if (name == DataConstants.BOOKMARK_AUTOSAVE || name == DataConstants.BOOKMARK_BACKSTEP) continue;
            result.Add(name);
        }
        return result;
    }

    public BookmarkSaveData SaveCharacter(Character c, string bookID)
    {
        string name = "bookmark_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
        string unique = name;
        for (int i = 2; names.Contains(unique); i++) unique = name + "_" + i;

        BookmarkSaveData data = new BookmarkSaveData(c, bookID);
        SetBookmark(unique, data);
        return data;
    }

    public void SetBookmark(string name, BookmarkSaveData data)
    {
        names.Remove(name);
        names.Add(name);
        ParsedData[name] = data;
        Save();
    }

    /// <summary>
    /// A copy each time, or null when there is no bookmark of that name.
    /// </summary>
    public BookmarkSaveData LoadBookmark(string name)
    {
        if (name == null) return null;
        BookmarkSaveData data = ParsedData[name] as BookmarkSaveData;
        return (data != null) ? data.Copy() : null;
    }

    public void DeleteBookmark(string name)
    {
        if (!names.Contains(name)) return;
        names.Remove(name);
        ParsedData.Remove(name);
        Save();
    }

    public void ClearBookmarks()
    {
        names.Clear();
        ParsedData.Clear();
        BBSystemHelper.removeFileAtPath(FilePath);
    }

    void Save()
    {
        Hashtable saves = new Hashtable();
        foreach (string name in names)
        {
            saves[name] = (ParsedData[name] as BookmarkSaveData).archiveRepresentation();
        }
        Hashtable raw = new Hashtable();
        raw["names"] = names;
        raw["saves"] = saves;
        BBSystemHelper.writeStringToFile(FilePath, BBJSONParser.JsonEncode(raw), false, false);
    }

    void Load()
    {
        string text = BBSystemHelper.stringWithContentsOfFile(FilePath, false);
        if (text == null) return;

        Hashtable raw = BBJSONParser.JsonDecode(text) as Hashtable;
        if (raw == null || !(raw["names"] is ArrayList) || !(raw["saves"] is Hashtable)) return;

        Hashtable saves = raw["saves"] as Hashtable;
        foreach (object name in raw["names"] as ArrayList)
        {
            Hashtable save = saves[name] as Hashtable;
            if (save == null || !(save["character"] is Hashtable)) continue;
            names.Add(name as string);
            ParsedData[name] = new BookmarkSaveData(save);
        }
    }
}
