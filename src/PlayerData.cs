using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tin;

/// <summary>
/// The player's record across books: name and portrait, console permissions, purchases and what is
/// kept per book (last opened, image bundle choice, gallery seen, map route visited). It is kept in
/// one file, written whenever a purchase, permission or book entry changes and on SaveData. The
/// characters themselves are kept per save file in BookmarkGroupData.
/// </summary>
[System.Serializable]
public class PlayerData
{
    const string FILENAME = "player.json";

    public string PlayerName = string.Empty;
    public int SpriteNumber = 0;
    public List<string> Permissions = new List<string>();

    List<string> purchases = new List<string>();
    Hashtable books = new Hashtable();

    // book ID -> saveID, as the books announce themselves
    Dictionary<string, string> saveIDs = new Dictionary<string, string>();
    Dictionary<string, BookmarkGroupData> bookmarks = new Dictionary<string, BookmarkGroupData>();

    bool loaded = false;

    public static string FilePath { get { return BBSystemHelper.saveFilePath(FILENAME); } }

    public void LoadData()
    {
        loaded = true;
        PlayerName = string.Empty;
        SpriteNumber = 0;
        Permissions = new List<string>();
        purchases = new List<string>();
        books = new Hashtable();
        bookmarks.Clear();

        string text = BBSystemHelper.stringWithContentsOfFile(FilePath, false);
        Hashtable raw = (text != null) ? BBJSONParser.JsonDecode(text) as Hashtable : null;
        if (raw == null) return;

        if (raw["name"] != null) PlayerName = raw["name"] as string;
        SpriteNumber = BBSystemHelper.intFromHashObject(raw["sprite"]);
        if (raw["permissions"] is ArrayList)
        {
            foreach (object p in raw["permissions"] as ArrayList) Permissions.Add(p as string);
        }
        if (raw["purchases"] is ArrayList)
        {
            foreach (object p in raw["purchases"] as ArrayList) purchases.Add(p as string);
        }
        if (raw["books"] is Hashtable) books = raw["books"] as Hashtable;
    }

    public void SaveData()
    {
        Check();
        Hashtable raw = new Hashtable();
        raw["name"] = PlayerName;
        raw["sprite"] = SpriteNumber;
        raw["permissions"] = new ArrayList(Permissions);
        raw["purchases"] = new ArrayList(purchases);
        raw["books"] = books;
        BBSystemHelper.writeStringToFile(FilePath, BBJSONParser.JsonEncode(raw), false, false);
    }

    void Check()
    {
        if (!loaded) LoadData();
    }

    #region permissions and purchases

    public string[] GetPermissions()
    {
        Check();
        return Permissions.ToArray();
    }

    public void AddPermission(string permission)
    {
        Check();
        if (permission.IsNullOrEmpty() || Permissions.Contains(permission)) return;
        Permissions.Add(permission);
        SaveData();
    }

    /// <summary>
    /// Called only once the store has completed the purchase.
    /// </summary>
    public void AddBookPurchase(string id)
    {
        Check();
        if (id.IsNullOrEmpty() || purchases.Contains(id)) return;
        purchases.Add(id);
        SaveData();
    }

    public bool HasPurchase(string id)
    {
        Check();
        return purchases.Contains(id);
    }

    #endregion

    #region per book

    public Hashtable GetBookData(string id)
    {
        Check();
        if (id == null) return null;
        return books[id] as Hashtable;
    }

    Hashtable BookData(string id)
    {
        Hashtable data = GetBookData(id);
        if (data == null)
        {
            data = new Hashtable();
            books[id] = data;
        }
        return data;
    }

    public void OpenBook(string id)
    {
        if (id.IsNullOrEmpty()) return;
        BookData(id)["lastOpened"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        SaveData();
    }

    /// <summary>
    /// Seconds since 1970 of the last opening, 0 for a book never opened.
    /// </summary>
    public long BookLastOpened(string id)
    {
        Hashtable data = GetBookData(id);
        if (data == null || data["lastOpened"] == null) return 0;
        return Convert.ToInt64(data["lastOpened"]);
    }

    public string GetImageBundle(string id)
    {
        Hashtable data = GetBookData(id);
        return (data != null) ? data["imageBundle"] as string : null;
    }

    public void SetImageBundle(string id, string bundleID)
    {
        if (id.IsNullOrEmpty()) return;
        BookData(id)["imageBundle"] = bundleID;
        SaveData();
    }

    /// <summary>
    /// The route stays known after the character is reset, so the map can show earlier readings.
    /// </summary>
    public void AddMapLocation(string id, int from, int to)
    {
        if (id.IsNullOrEmpty()) return;
        Hashtable data = BookData(id);
        ArrayList map = data["map"] as ArrayList;
        if (map == null)
        {
            map = new ArrayList();
            data["map"] = map;
        }
        string leg = new Tin.IntPair(from, to).Hash();
        if (map.Contains(leg)) return;
        map.Add(leg);
        SaveData();
    }

    /// <summary>
    /// Every section the route entered this one from, and every section it left it for.
    /// </summary>
    public bool HasVisitedMapPosition(string id, int sectionID, out List<int> entry, out List<int> exit)
    {
        entry = new List<int>();
        exit = new List<int>();

        Hashtable data = GetBookData(id);
        ArrayList map = (data != null) ? data["map"] as ArrayList : null;
        if (map == null) return false;

        foreach (object leg in map)
        {
            Tin.IntPair pair = Tin.IntPair.Parse(leg as string);
            if (pair.A == sectionID && !exit.Contains(pair.B)) exit.Add(pair.B);
            if (pair.B == sectionID && !entry.Contains(pair.A)) entry.Add(pair.A);
        }
        return entry.Count > 0 || exit.Count > 0;
    }

    #endregion

    #region bookmarks

    /// <summary>
    /// Books sharing a saveID share their bookmarks; with no saveID a book keeps its own.
    /// </summary>
    public void SetupBookmarkData(string id, string saveID)
    {
        if (id.IsNullOrEmpty()) return;
        if (saveID.IsNullOrEmpty()) saveID = id;
        saveIDs[id] = saveID;
    }

    public BookmarkGroupData BookmarksFor(string id)
    {
        Check();
        string saveID = saveIDs.ContainsKey(id) ? saveIDs[id] : id;
        if (!bookmarks.ContainsKey(saveID))
        {
            bookmarks[saveID] = new BookmarkGroupData(saveID);
        }
        return bookmarks[saveID];
    }

    /// <summary>
    /// A null name gives the autosave.
    /// </summary>
    public BookmarkSaveData LoadBookmark(string id, string name)
    {
        return BookmarksFor(id).LoadBookmark(name ?? DataConstants.BOOKMARK_AUTOSAVE);
    }

    /// <summary>
    /// When the character has moved on to another section, the previous autosave becomes the back
    /// step.
    /// </summary>
    public BookmarkSaveData Autosave(string id, Character c)
    {
        BookmarkGroupData group = BookmarksFor(id);
        BookmarkSaveData last = group.ParsedData[DataConstants.BOOKMARK_AUTOSAVE] as BookmarkSaveData;
        if (last != null && last.sectionID != c.currentSectionID)
        {
            group.SetBookmark(DataConstants.BOOKMARK_BACKSTEP, last);
        }
        group.SetBookmark(DataConstants.BOOKMARK_AUTOSAVE, new BookmarkSaveData(c, id));
        return group.LoadBookmark(DataConstants.BOOKMARK_AUTOSAVE);
    }

    #endregion
}
