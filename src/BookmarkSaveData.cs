using System;
using System.Collections;

/// <summary>
/// One saved character. The character is kept as its archive hash, copied on the way in and on the
/// way out, so a live Character never shares its tables with a save.
/// </summary>
public class BookmarkSaveData
{
    public Hashtable character;
    public string book;
    public string shortblurb;

    public BookmarkSaveData(Character c, string bookID)
    {
        character = Copy(c.archiveRepresentation());
        book = bookID;
        int shown = (c.displayID > 0) ? c.displayID : c.currentSectionID;
        shortblurb = "Section " + shown + " - " + DateTime.Now.ToString("d MMM HH:mm");
    }

    public BookmarkSaveData(Hashtable archive)
    {
        character = archive["character"] as Hashtable;
        book = archive["book"] as string;
        shortblurb = archive["shortblurb"] as string;
    }

    public int sectionID { get { return BBSystemHelper.intFromHashObject(character["sectionID"]); } }

    public Hashtable archiveRepresentation()
    {
        Hashtable archive = new Hashtable();
        archive["character"] = character;
        archive["book"] = book;
        archive["shortblurb"] = shortblurb;
        return archive;
    }

    public BookmarkSaveData Copy()
    {
        return new BookmarkSaveData(Copy(archiveRepresentation()));
    }

    static Hashtable Copy(Hashtable hash)
    {
        return BBJSONParser.JsonDecode(BBJSONParser.JsonEncode(hash)) as Hashtable;
    }
}
