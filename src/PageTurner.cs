/*
 * Lays out story content across a list of page objects and animates turning between them. The Add
 * methods fill the page at pageContentIndex. When that page overflows, they move to the next page,
 * spawning one when the list runs out, or hand control back to SectionController at a pending page
 * break. What is shown follows pageIndex separately: drags, clicks and the turn methods run one
 * coroutine at a time through turnRoutine, which slides pageFlipTransform across the page. While
 * it slides, UpdateHead turns the flip head's position into the mask fill of the page being
 * covered or uncovered. EndSection rebuilds the page counter indicators that turns later recolour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using Tin;
using System.Linq;

public class PageTurner : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    /// <summary>
    /// Sentinel pointer id meaning no pointer has been captured by a drag; event-system pointer ids
    /// are compared against it.
    /// </summary>
    const int NO_POINTER = -1337;
    /// <summary>
    /// Horizontal distance, in world units on the flip plane, that a drag must cover from its start
    /// point before it starts a turn.
    /// </summary>
    const float DRAG_TRIGGER = 0.15f;

    /// <summary>
    /// Suffix of the pooled prefab key used by AddNewPage: a value of "x" spawns "page-x".
    /// </summary>
    public string TurnerType = string.Empty;

    public RectTransform pageFlipTransform, head;
    public Vector2 pageRight, pageLeft;

    public float turnSpeed;
    /// <summary>
    /// Default fade duration, used whenever a fade method is passed 0; FadeOutAndIn overwrites it
    /// for all later fades.
    /// </summary>
    float fadetime = 0.2f;
    public List<Page> pages;

    /// <summary>
    /// Index of the page currently shown, which turns move; it is separate from pageContentIndex,
    /// the page that content is being written to.
    /// </summary>
    public int pageIndex;
    public Page ThisPage { get { return pages[pageIndex]; } }
    /// <summary>
    /// Moves the write position without bounds checks or page creation; the Add methods index pages
    /// with the result.
    /// </summary>
    public void ChangePageContentIndex(int num) { pageContentIndex += num; }

    //- PAGE PRIVATE

    int pointerId = NO_POINTER;
    Vector3 dragStartPos;
    /// <summary>
    /// The running turn or refresh coroutine, or null when idle; drags and LockedTurn check it so
    /// they do not start over an animation in progress.
    /// </summary>
    IEnumerator turnRoutine;
    /// <summary>
    /// Page replaced by RefreshRoutine, kept until its animation ends so StopTurn can return it to
    /// the pool if the refresh is interrupted.
    /// </summary>
    Page oldpage;

    /// <summary>
    /// Index of the page the Add methods write to; it is also the furthest page a forward turn may
    /// reach.
    /// </summary>
    public int pageContentIndex;
    /// <summary>
    /// Set once a drag has started a turn; it keeps one drag from starting a second turn and stops
    /// the release from counting as a page touch.
    /// </summary>
    bool isDrag = false;


    public GameObject PageCounter;
    public GameObject PageCounterPrefab;





    /// <summary>
    /// A pending page break: the next time content spills onto a new page, the Add methods call
    /// SectionController.ReloadFromPagebreak with pagebreak_token instead of placing the content.
    /// </summary>
    bool pagebreak =false;
    int pagebreak_token = 0;

    /// <summary>
    /// Records that a big initial was handled, whether placed or declined, for the current section;
    /// BreakFromInitial checks it and StartNewSection clears it.
    /// </summary>
    public bool HasSetInitial;

    public int displayID;


    private void Awake()
    {
        // With duration 0 the overload substitutes fadetime, so pages fade out over 0.2 s at start
        // rather than instantly.
        FadeOut(0f);

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = false;
        var canvas = GetComponentInParent<Canvas>();
        // Without a parent Canvas, or while a turn is animating, the pointer is not captured, so
        // OnDrag ignores this drag too.
        if (canvas == null || turnRoutine != null)
            return;

        StopTurn();

        SetDraggedPosition(eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A press that moved far enough to turn the page is not reported as a touch.
        if (!isDrag)
        {
            EventDispatcher.Post(GameEvent.PageTouched);
            Tin.Events.EventDispatcher.Post(Tin.Events.EventFlag.Book.OnPageTouch);
        }
        isDrag = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Only the pointer captured at the start of the drag moves the page, and nothing happens
        // while an animation runs.
        if (pointerId == eventData.pointerId && turnRoutine == null)
            SetDraggedPosition(eventData);
    }

    private void SetDraggedPosition(PointerEventData eventData)
    {
        RectTransform rt = pageFlipTransform;

        Vector3 globalMousePos;
        // Projects the screen point onto the plane of the flip transform; points whose ray misses
        // the plane are ignored.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out globalMousePos))
        {
            // The first point on the plane captures the pointer and fixes the origin. dragStartPos
            // is never moved afterwards, so delta is measured from the drag start, not from the
            // last frame.
            if (pointerId == NO_POINTER)
            {
                dragStartPos = globalMousePos;
                pointerId = eventData.pointerId;
            }

            var delta = globalMousePos - dragStartPos;

            // Example: a drag from x = 1.0 to x = 0.8 gives delta.x = -0.2, past the 0.15 trigger,
            // so the page turns toward pageLeft, which moves forward one page. isDrag then blocks
            // further turns until the drag ends.
            if (Mathf.Abs(delta.x) > DRAG_TRIGGER && !isDrag)
            {
                StartTurn((delta.x < 0) ? pageLeft : pageRight);
                isDrag = true;
            }
        }
    }

    /// <summary>
    /// Sets the shown page's mask fill from where the flip head sits across that page's rect, so
    /// the page appears cut off at the fold.
    /// </summary>
    void UpdateHead()
    {
        var rt = pages[pageIndex].maskImage.rectTransform;
        Vector2 localHeadPos = new Vector2();

        var headScreenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, head.position);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, headScreenPos, Camera.main, out localHeadPos);

        var rectMin = rt.rect.min;
        var rectMax = rt.rect.max;

        // Fill is the head's offset from the rect's left edge divided by the rect width. With
        // min.x = -200, max.x = 200 and the head at local x = 100: point = 300, distance = 400,
        // fill = 0.75. Positions outside the rect clamp to 0 or 1.
        var distance = Mathf.Abs(rectMin.x) + Mathf.Abs(rectMax.x);
        var point = Mathf.Abs(rectMin.x) + localHeadPos.x;

        float headFill = Mathf.Clamp((point) / distance, 0f, 1f);

        pages[pageIndex].maskImage.fillAmount = headFill;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Releases the captured pointer so the next drag can capture one and set a new start
        // point.
        this.pointerId = NO_POINTER;
        isDrag = false;
    }

    void StopTurn()
    {
        if (turnRoutine != null)
        {
            StopCoroutine(turnRoutine);
            turnRoutine = null;
            // A refresh stopped part way still returns the page it replaced.
            if (oldpage != null)
            {
                oldpage.PoolDestroy();
                oldpage = null;
            }
        }
    }







    //--------------------------------------Handling Turning

    public void TestTurnPage()
    {
        StartTurn(pageLeft);
    }

    public void TurnLeft()
    {
        StartTurn(pageLeft);
    }
    public void TurnRight()
    {
        StartTurn(pageRight);
    }

    /// <summary>
    /// TurnLeft and TurnRight cut off a running animation; this method instead ignores the request
    /// while one is running.
    /// </summary>
    public void LockedTurn(bool left)
    {
        if (turnRoutine == null)
        {
            StartTurn(left ? pageLeft : pageRight);
        }
    }

    void StartTurn(Vector2 target)
    {
        // Stopping first means a refresh cut short still returns its replaced page to the pool.
        StopTurn();
        turnRoutine = FinishTurn(target);
        StartCoroutine(turnRoutine);
    }

    public bool CanTurnLeft()
    {
        // Turning left moves forward, so it is allowed only while a written page lies beyond the
        // shown one.
        return pageIndex < pageContentIndex;
    }

    IEnumerator FinishTurn(Vector2 target)
    {

        Vector2 currentPos = pageFlipTransform.anchoredPosition;

        // left means moving forward to pageIndex + 1; right means moving back to pageIndex - 1.
        bool left = (target == pageLeft);

        // Ends at once, with no events or flag changes, when there is no page in that direction;
        // clearing turnRoutine here lets the next request start.
        if ((left && pageIndex >= pageContentIndex) || (!left && pageIndex == 0))
        {
            turnRoutine = null;
            yield break;
        }
        // Both direction flags read false while the turn runs and are restored from the new index
        // at the end.
        Tin.Data.Set("page_left", false);
        Tin.Data.Set("page_right", false);

        int lastPageIndex = pageIndex;


        // The chosen speed setting is also a config key holding the int speed. At the fast setting
        // the flip graphic is hidden, but the same loop still runs.
        string spd = Data.Get("Turn Speed", "turnspeed_mid");
        pageFlipTransform.gameObject.SetActive(spd != "turnspeed_fast");

        turnSpeed = ConfigManager.Get<int>(spd);

        //- Reset orientation
        UpdatePageObjects(left);

        // The flip starts at the side opposite its destination and sweeps across.
        currentPos.x = (left ? pageRight.x : pageLeft.x);
        pageFlipTransform.anchoredPosition = currentPos;



        // A backward turn switches the index before animating, so UpdateHead uncovers the incoming
        // page (its fill set to 0 by ChangePage) as the flip moves right. A forward turn animates
        // the outgoing page first and switches afterwards.
        if (!left)
        {
            ChangePage(left);
            // The indicator at the new index turns grey and the one left behind turns black; the
            // childCount checks skip indicators EndSection has not created.
            if (PageCounter.transform.childCount > pageIndex)
            {
                PageCounter.transform.GetChild(pageIndex).GetComponent<Image>().color = Color.grey;
            }

            if (PageCounter.transform.childCount > lastPageIndex)
                PageCounter.transform.GetChild(lastPageIndex).GetComponent<Image>().color = Color.black;

            
        }

        EventDispatcher.Post(GameEvent.PageTurned);
        Tin.Events.EventDispatcher.Post(Tin.Events.EventFlag.Book.OnPageTurn);



        //- Animate
        Vector2 startPos = pageFlipTransform.anchoredPosition;
        Vector2 finalPos = (left ? pageLeft : pageRight);

        // The sweep lasts about 1 / turnSpeed seconds. At turnSpeed 4 and 60 frames per second, t
        // rises by about 0.067 per frame, so the loop ends after about 15 frames.
        for (float t = 0; t <= 1; t += Time.deltaTime * turnSpeed)
        {
            pageFlipTransform.anchoredPosition = Vector2.Lerp(startPos, finalPos, t);
            UpdateHead();
            yield return null;
        }

        // The loop can stop with t just under 1, so the fill is snapped to full here.
        pages[pageIndex].maskImage.fillAmount = 1;
        // Cleared before the page switch, so a new turn can be requested from here on.
        turnRoutine = null;

        if (left)
        {
            ChangePage(left);
            if (PageCounter.transform.childCount > pageIndex)
            {
                PageCounter.transform.GetChild(pageIndex).GetComponent<Image>().color = Color.grey;
            }

            if (PageCounter.transform.childCount > lastPageIndex)
                PageCounter.transform.GetChild(lastPageIndex).GetComponent<Image>().color = Color.black;
        }

        // Hides the page that was shown when the turn began, leaving the new page active.
        pages[lastPageIndex].gameObject.SetActive(false);

        // Published flags for whether a backward or forward turn is now possible.
        Tin.Data.Set("page_left", pageIndex > 0);
        Tin.Data.Set("page_right", pageIndex < pageContentIndex);
    }

    public void StartRefresh()
    {
        StopTurn();
        // Shares turnRoutine with turns, so a refresh and a turn never animate together.
        turnRoutine = RefreshRoutine();
        StartCoroutine(turnRoutine);
    }



    /// <summary>
    /// Replaces the shown page with a copy of itself and sweeps the flip across it, while the old
    /// page fades out on top.
    /// </summary>
    IEnumerator RefreshRoutine()
    {         
        Page pageObject = Instantiate(pages[pageIndex], pages[pageIndex].transform.position, pages[pageIndex].transform.rotation, pages[pageIndex].transform.parent);
        // The clone takes the old page's sibling slot, pushing the old page one slot later, so the
        // old page draws over the clone until it fades.
        pageObject.transform.SetSiblingIndex(pages[pageIndex].transform.GetSiblingIndex());
        pageObject.gameObject.SetActive(true);
        pageObject.name = "Page-" + (pageIndex + 1);

        Vector2 currentPos = pageFlipTransform.anchoredPosition;
    

       









        // The old page leaves the list but is kept here so StopTurn or the end of this routine can
        // return it to the pool.
        oldpage = pages[pageIndex];

        pages[pageIndex] = pageObject;

        // Activates only the current and following page; the old page is no longer in the list and
        // stays visible.
        UpdatePageObjects(true);

        currentPos.x = pageRight.x;
        pageFlipTransform.anchoredPosition = currentPos;
        // Delays are scaled from the current frame time: at 60 frames per second this waits about
        // 0.25 s, and the fade then lasts about 0.42 s.
        yield return new WaitForSeconds(Time.deltaTime * 15);

        oldpage.FadeOut(Time.deltaTime * 25);






        


        
       

        string spd = Data.Get("Turn Speed", "turnspeed_mid");
        pageFlipTransform.gameObject.SetActive(spd != "turnspeed_fast");

        turnSpeed = ConfigManager.Get<int>(spd);

    

        //- Animate
        Vector2 startPos = pageFlipTransform.anchoredPosition;
        Vector2 finalPos = pageLeft;

        // Same sweep as a forward turn, but the index does not change; UpdateHead now drives the
        // fill of the clone.
        for (float t = 0; t <= 1; t += Time.deltaTime * turnSpeed)
        {
            pageFlipTransform.anchoredPosition = Vector2.Lerp(startPos, finalPos, t);
            UpdateHead();
            yield return null;
        }
        oldpage.PoolDestroy();
        oldpage = null;

        pages[pageIndex].maskImage.fillAmount = 1;
        turnRoutine = null;
    }












    /// <summary>
    /// Activates the shown page and its neighbour in the turn direction and hides every other page;
    /// a neighbour past either end matches no index.
    /// </summary>
    void UpdatePageObjects(bool left)
    {
        int current = pageIndex;
        int next = pageIndex + (left ? 1 : -1);

        for (int i = 0; i < pages.Count; i++)
            pages[i].gameObject.SetActive(i == current || i == next);
    }

    void ChangePage(bool left)
    {
        // Called only after FinishTurn's direction check, so the new index stays within
        // 0..pageContentIndex.
        var previousPage = pages[pageIndex];

        pageIndex += (left ? 1 : -1);

        int originSiblingIndex = previousPage.transform.GetSiblingIndex();

        // The incoming page takes the outgoing page's place in the drawing order.
        pages[pageIndex].transform.SetSiblingIndex(originSiblingIndex);

        previousPage.maskImage.fillAmount = 1;

        // A forward turn sends the outgoing page to the back of its siblings; a backward turn puts
        // it one slot below its former slot.
        previousPage.transform.SetSiblingIndex(left ? 0 : originSiblingIndex - 1);

        // A backward turn starts the incoming page empty so the flip animation fills it in.
        if (!left)
            pages[pageIndex].maskImage.fillAmount = 0;
    }

    //--------------------------------------Adding and Managing Pages

    public void AddPagebreak(int token)
    {
        // Only one break is pending at a time; a later call replaces the token.
        pagebreak = true;
        pagebreak_token = token;
        TIN.Bug("page", "Adding Pagebreak at " + token);

    }

    public void RemovePagebreak()
    {
        pagebreak = false;
        pagebreak_token = 0;
    }

    /// <summary>
    /// Adds a newly instantiated Page to 'PageFlip' as a sibling, at neighbouring indices
    /// </summary>
    public Page AddNewPage()
    {
        // The new page copies the last page's position, rotation, parent, scale and size.
        Page lastpage = pages[pages.Count - 1];


        GameObject pageObject = ObjectMaster.Spawn("page-"+ TurnerType);

        if(pageObject == null)
        {
            Debug.LogError("Error creating enough pages!");
            return null;
        }
        pageObject.transform.position = lastpage.transform.position;
        pageObject.transform.rotation = lastpage.transform.rotation;
        pageObject.transform.SetParent(lastpage.transform.parent, true);
        pageObject.transform.localScale = lastpage.transform.localScale;
        pageObject.GetComponent<RectTransform>().sizeDelta = lastpage.GetComponent<RectTransform>().sizeDelta;
        pageObject.SetActive(true);

        // Placed one sibling below the last page, so it draws beneath it; a last page at slot 0
        // gives -1, which is clamped to 0.
        int newSibIndex = lastpage.transform.GetSiblingIndex() - 1;
        if (newSibIndex < 0)
            newSibIndex = 0;

        pageObject.transform.SetSiblingIndex(newSibIndex);

        Page page = pageObject.GetComponent<Page>();
        page.Clear();

        pages.Add(page);

        pageObject.name = ("Page-" + pages.Count);

        page.NewSection(displayID);

        // New pages start hidden and are shown by the fade methods.
        page.FadeOut(0);

        // Records the content position at creation. When an Add method has just moved
        // pageContentIndex one past the end, this equals the new page's list index.
        page.pageIndex = pageContentIndex;
        page.tokenIndex =SectionController.instance.tokenIndex;

        
        return page;
    }

    public bool AddInitial(string word, string prefix="", string suffix="")
    {


        // With the option off nothing is recorded, so HasSetInitial stays false.
        if (Tin.Data.Get("Big Initials", 0) == 0)
            return false;


        // Initials apply only on the first content page, and only while the shown page still uses
        // its regular texts; otherwise the chance is marked as used.
        if (pageContentIndex>0 || ThisPage.inUseTexts != ThisPage.regularTexts)
        {
            HasSetInitial = true;
            return false;
        }

        // pageContentIndex is 0 here. HasSetInitial becomes true whether or not the page accepts
        // the initial.
        if (pages[pageContentIndex].AddInitial(word, prefix, suffix) == true)
        {
            HasSetInitial = true;

            return true;
        }
        else
        {

            HasSetInitial = true;
            return false;
        }
    }

    public bool BreakFromInitial(Page p = null)
    {
        // Defaults to the first page in the list.
        if (p == null)
            p = pages[0];

        // Only the first content page of a section can carry an initial.
        if (p.pageIndex > 0)
            return false;

        // Moves past the initial's text slot only if an initial was handled, the page switched to
        // its non-regular texts and nothing has been written past slot 0.
        if (HasSetInitial == true && p.inUseTexts != p.regularTexts && p.TextIndex == 0)
        {
            p.MoveToNextIndex();
            return true;
        }
        return false;
    }
 

    public bool AddText(string text)
    {

        // A false result means the page could not take the text; the text is then retried on the
        // next page.
        if (pages[pageContentIndex].AddText(text) == true)
        {
            return true;
        }
        else
        {
            // Moves to the next page, creating one when the list is used up, or else stamping the
            // reused page with the current token index.
            pageContentIndex+=1;

            if (pageContentIndex >= pages.Count)
            {
                AddNewPage();
            }

            else
                pages[pageContentIndex].tokenIndex = SectionController.instance.tokenIndex;
        }

        // A pending break stops placement here. The break is consumed, SectionController reloads
        // from its token, and false tells the caller the text was not placed.
        if (pagebreak)
        {
            pagebreak = false;
            SectionController.instance.ReloadFromPagebreak(pagebreak_token, this);
            return false;
        }

            // Retries on the new page; each refusal moves one page further before the next
            // attempt.
            return AddText(text);
    }

    /// <summary>
    /// Same overflow handling as AddText, for link buttons.
    /// </summary>
    public bool AddButton(string text, StoryLinkAction button)
    {

        if (pages[pageContentIndex].AddButton(text, button) == true)
        {
            return true;
        }
        else
        {
            pageContentIndex += 1;

            if (pageContentIndex >= pages.Count)
            {
                AddNewPage();
            }

            else
                pages[pageContentIndex].tokenIndex = SectionController.instance.tokenIndex;
        }

        if (pagebreak)
        {
            pagebreak = false;
            SectionController.instance.ReloadFromPagebreak(pagebreak_token, this);
            return false;
        }

        return AddButton(text, button);
    }

    public void AddImage(Sprite image)
    {
        


        // Images go on a page of their own: an empty page takes the image directly, and otherwise
        // a new page is started first.
        if (pages[pageContentIndex].IsEmpty() == false)
        {
            pageContentIndex += 1;



            if (pageContentIndex >= pages.Count)
            {
                AddNewPage();
            }

            else
                pages[pageContentIndex].tokenIndex = SectionController.instance.tokenIndex;

            // The break check runs only when a new page was started; an image placed on an already
            // empty page ignores a pending break.
            if (pagebreak)
            {
                pagebreak = false;
                SectionController.instance.ReloadFromPagebreak(pagebreak_token, this);
                return;
            }


        }


        pages[pageContentIndex].AddImage(image);
    }

    /// <summary>
    /// Same placement as the Sprite overload, with the image named by key.
    /// </summary>
    public void AddImage(string key)
    {
        TIN.Bug("page", "Adding image: " + key);

        if(pages[pageContentIndex].IsEmpty() == false)
        {
            pageContentIndex +=1;

          

            if (pageContentIndex >= pages.Count)
            {
                AddNewPage();
            }

            else
                pages[pageContentIndex].tokenIndex = SectionController.instance.tokenIndex;

            if (pagebreak)
            {
                pagebreak = false;
                SectionController.instance.ReloadFromPagebreak(pagebreak_token, this);
                return;
            }
        }

        pages[pageContentIndex].AddImage(key);
    }

    /// <summary>
    /// Advances the 'pageContentIndex' to index the next available page
    /// </summary>
    public void NextPage()
    {
        //- Exit if we have reached the end of available pages
        if (pageContentIndex == pages.Count - 1)
            return;

        pageContentIndex++;
    }

    /// <summary>
    /// Forces the Turner to close off the section nicely at its current page
    /// </summary>
    public void EndSection()
    {
        // Walks back over trailing empty pages, stopping at page 0, so the counter and end markers
        // cover only pages with content.
        while (pageContentIndex > 0 && pages[pageContentIndex].IsEmpty())
            pageContentIndex--;

            // Destroy is deferred to the end of the frame, so the old indicators remain children
            // until then and the new ones are appended after them.
            for (int i = 0; i < PageCounter.transform.childCount; i++)
                Destroy(PageCounter.transform.GetChild(i).gameObject);
            for (int i = 0; i <= pageContentIndex; i++)
            {
                // Each written page is told whether the section has more than one page and whether
                // it is the last one.
                pages[i].EndPage(pageContentIndex > 0, i == pageContentIndex);

                GameObject newInd = Instantiate(PageCounterPrefab);
                newInd.transform.SetParent(PageCounter.transform, true);
                newInd.transform.localPosition = Vector3.zero;
                newInd.transform.localScale = Vector3.one;
                // The first indicator starts grey as the current page; FinishTurn recolours the
                // indicators as pages turn.
                newInd.GetComponent<Image>().color = (i == 0) ? Color.grey : Color.black;
            }
        // Leaves only the shown page active.
        for (int i = 0; i < pages.Count; i++)
            pages[i].gameObject.SetActive(i == pageIndex);
    }

    public void StartNewSection(bool newSection, int _displayID)
    {
        displayID = _displayID;

        for (int i = 0; i < pages.Count; i++)
        {
            pages[i].Clear();
            pages[i].pageNumber.text = string.Empty;

            if (newSection)
            {
                // Calling SetAsFirstSibling in list order leaves pages[0] last among them, so it
                // draws on top: with three pages, the final order is 2, 1, 0.
                pages[i].transform.SetAsFirstSibling();
                pages[i].NewSection(displayID);
            }

        }

        // An unchanged section keeps the shown page, but content is always rewritten from page 0.
        if (newSection)
            pageIndex = 0;

        pageContentIndex = 0;

        // The first page is shown in full; a page is spawned only when the list is empty.
        if (pages.Count > pageContentIndex)
            pages[pageContentIndex].maskImage.fillAmount = 1;
        else
            AddNewPage();

        // pagebreak_token is left as is; it is only read after AddPagebreak sets a new one.
        pagebreak = false;

        HasSetInitial = false;


    }

    #region Fading
    /// <summary>
    /// Parameterless overload, so FadeIn can be called by name through Invoke.
    /// </summary>
    public void FadeIn()
    {
        FadeIn(0);
    }

    /// <summary>
    /// A duration of 0 means the current fadetime.
    /// </summary>
    public void FadeIn(float duration = 0)
    {
        if (duration == 0)
            duration = fadetime;

        foreach (Page p in pages)
        {
                p.FadeIn(duration);
        }
    }

    public void FadeOut()
    {
        FadeOut(0);
    }

    public void FadeOut(float duration = 0)
    {
        if (duration == 0)
            duration = fadetime;

        foreach (Page p in pages)
        {
            p.FadeOut(duration);
        }

    }

    /// <summary>
    /// Passes 0 straight to each page, unlike FadeOut(0), which substitutes fadetime.
    /// </summary>
    public void FadeOutImmediate()
    {
        foreach (Page p in pages)
        {
            p.FadeOut(0);
        }
    }

    public void FadeOutAndIn(float time, float delay)
    {
        // The new time persists as the default for later fades, and the delayed FadeIn picks it
        // up.
        fadetime = time;
        FadeOutImmediate();
        Invoke("FadeIn", delay);
    }

    #endregion






}
