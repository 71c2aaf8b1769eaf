/*
 * Lists the current book's bookmarks as one instantiated item per saved name. The list is rebuilt
 * after a 0.2 second delay on late load and whenever a page is bookmarked. On each rebuild the
 * previous items are destroyed, the empty note is set when there are none, and one item is created
 * for each name with valid save data.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Tin;

public class BookmarkListDisplay : MonoBehaviour {
   
    /// <summary>
    /// Item objects created by the last rebuild, destroyed at the start of the next.
    /// </summary>
    ArrayList bookmarks = new ArrayList();
    
    Vector3 placement;
    
    public GameObject bookmarkPrefab;
    public LocalisedText note;

    public Transform container;
    public TweeningPanel tweener;

    public BookmarkListDisplay() { }
    
    public void Start() {
        BBNotificationServer.instance.registerForLateLoad(gameObject);
        if (BBGameController.instance != null) {
            BBGameController.instance.BookmarkList = this;
        }
    }
    
    public void lateLoad() {
        // The delayed call lets loading finish before the list is read.
        Invoke("UpdateDisplay", 0.2f);
    }

    void OnEnable(){
        // Delegates compare by target and method, so the new delegate in OnDisable removes this
        // one.
        EventDispatcher.AddReceiver(new EventListener(EventListener));
    }

    void OnDisable() { 
        EventDispatcher.RemoveReceiver(new EventListener(EventListener));
    }

    void EventListener(GameEvent gameEvent) {
        // While menus are locked, bookmark events are ignored and the list is not refreshed.
        if (ActionControl.LockMenus) return;

        if (gameEvent == GameEvent.PageBookmarked) {
            UpdateDisplay();
        }
    }
    
    public void UpdateDisplay() {
        
        // Books that are not games keep the list unchanged.
        if (BBGameController.instance.IsNonGameBook) return;

        foreach (GameObject gObj in bookmarks)
        {
            Destroy(gObj);
        }	

        bookmarks.Clear();
        
        placement = new Vector3(0, 0, 0);
        if (!BBGameController.instance.character.hasBookmarks()) {
            note.SetLabelContentKey("bookmarks empty");
        }
        
        ArrayList bookmarkNames = BBGameController.CurrentBookmarkData.bookmarkNames();
        foreach (string name in bookmarkNames) {
            BookmarkSaveData data = BBGameController.CurrentBookmarkData.ParsedData[name] as BookmarkSaveData;
            
            // Entries missing or not BookmarkSaveData are skipped.
            if (data==null) {continue;}

            string title = data.shortblurb;
            
            GameObject bObj = Instantiate(bookmarkPrefab, container);
            
            BookmarkItemDisplay item = bObj.GetComponent<BookmarkItemDisplay>();
            item.SetBookmark(name, title, data.shortblurb);
            
            bookmarks.Add(bObj);

            // Each new item moves to sibling index 2, ahead of earlier items, so later names
            // appear first after the container's first two children.
            bObj.transform.SetSiblingIndex(2);
        }
    }
}
