/*
 * Names under which the engine keeps its own entries among a book's bookmarks
 */
public class DataConstants {
    // the state before the last section change, for the go back button
    public const string BOOKMARK_BACKSTEP = "BBBackstepBookmarkNameKey";
    // the running save of the current character
    public const string BOOKMARK_AUTOSAVE = BBConstants.BB_AUTOSAVE_BOOKMARK_NAME_ENGINE2;
}
