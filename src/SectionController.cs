using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Tin;

/// <summary>
/// Lays a section's content onto a PageTurner, token by token: words of text, link buttons from
/// LayoutLinkManager, images, breaks and the opening initial. tokenIndex is the token being laid
/// out, which new pages record as their start.
/// </summary>
public class SectionController : MonoBehaviour {

	public static SectionController instance;

	public PageTurner currentPageTurner;
	public TweeningPanel BookmarkTweener;
	public int tokenIndex;

	BBSection shownSection;
	// Soft page breaks that content overflowed past; the next layout starts a new page at them.
	List<int> hardBreaks = new List<int>();
	bool reload;

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if (instance == this) instance = null;
	}

	public void SetPageSection(PageTurner turner, BBSection section) {
		currentPageTurner = turner;
		SetSection(section);
	}

	/// <summary>
	/// Laying out the section already shown keeps the reader's page; a new section starts at its
	/// first page.
	/// </summary>
	public void SetSection(BBSection section) {
		bool sameSection = shownSection != null && shownSection.sectionID == section.sectionID && shownSection.book == section.book;
		int keepPage = sameSection ? currentPageTurner.pageIndex : 0;
		shownSection = section;
		hardBreaks.Clear();

		do {
			reload = false;
			Layout(currentPageTurner, section);
		} while (reload);

		currentPageTurner.pageIndex = Mathf.Min(keepPage, currentPageTurner.pageContentIndex);
		currentPageTurner.EndSection();
		currentPageTurner.FadeIn();

		Tin.Data.Set("page_left", currentPageTurner.pageIndex > 0);
		Tin.Data.Set("page_right", currentPageTurner.pageIndex < currentPageTurner.pageContentIndex);
	}

	/// <summary>
	/// Called by the turner when content after a soft page break runs onto a new page: the section
	/// is laid out again with a new page starting at that break.
	/// </summary>
	public void ReloadFromPagebreak(int token, PageTurner turner) {
		if (!hardBreaks.Contains(token)) {
			hardBreaks.Add(token);
		}
		currentPageTurner = turner;
		reload = true;
	}

	void Layout(PageTurner turner, BBSection section) {
		LayoutLinkManager.instance.ClearLinks();
		turner.StartNewSection(true, section.displayID);

		bool filtered = false;
		for (tokenIndex = 0; tokenIndex < section.content.Count; tokenIndex++) {
			StoryLink link = section.content[tokenIndex] as StoryLink;
			if (link != null) {
				if (!filtered) {
					AddLink(turner, link);
				}
			} else {
				Hashtable token = section.content[tokenIndex] as Hashtable;
				string type = token["type"] as string;
				// Each filter decides for the tokens after it, up to the next filter.
				if (type == "filter") {
					filtered = Mercury.MercuryFilter.checkFilter(token);
				} else if (!filtered) {
					AddToken(turner, type, token);
				}
			}
			if (reload) {
				return;
			}
		}
		turner.RemovePagebreak();
	}

	void AddToken(PageTurner turner, string type, Hashtable token) {
		switch (type) {
		case "text":
			AddWords(turner, token["value"] as string);
			break;
		case "parabreak":
			// The paragraph beside a big initial ends in the initial's box.
			turner.BreakFromInitial();
			turner.AddText("\n\n");
			break;
		case "linebreak":
			turner.AddText("\n");
			break;
		case "image":
			turner.AddImage(token["value"] as string);
			break;
		case "pagebreak":
			if (hardBreaks.Contains(tokenIndex)) {
				NewPage(turner);
			} else {
				turner.AddPagebreak(tokenIndex);
			}
			break;
		case "forcePagebreak":
			NewPage(turner);
			break;
		case "style":
			turner.pages[turner.pageContentIndex].SetStyle(token["value"] as string);
			break;
		case "align":
			turner.pages[turner.pageContentIndex].SetAlignment(token["value"] as string);
			break;
		}
	}

	/// <summary>
	/// Text goes in a word at a time so the turner can move on to the next box or page between
	/// words. The first word of a section may become a big initial.
	/// </summary>
	void AddWords(PageTurner turner, string text) {
		if (string.IsNullOrEmpty(text)) {
			return;
		}
		string[] words = text.Split(' ');
		for (int i = 0; i < words.Length; i++) {
			if (words[i].Length == 0) {
				continue;
			}
			string spacer = (i < words.Length - 1 || text.EndsWith(" ")) ? " " : string.Empty;
			if (!turner.HasSetInitial && turner.pageContentIndex == 0) {
				if (turner.AddInitial(words[i], string.Empty, spacer)) {
					continue;
				}
			}
			turner.AddText(words[i] + spacer);
			if (reload) {
				return;
			}
		}
	}

	void AddLink(PageTurner turner, StoryLink link) {
		StoryLinkAction button = LayoutLinkManager.instance.ButtonForStorylink(link);
		string linkText = string.Join(" ", (string[])link.linkWords.ToArray(typeof(string)));
		turner.AddButton(linkText, button);
	}

	void NewPage(PageTurner turner) {
		turner.RemovePagebreak();
		if (turner.pages[turner.pageContentIndex].IsEmpty()) {
			return;
		}
		turner.ChangePageContentIndex(1);
		if (turner.pageContentIndex >= turner.pages.Count) {
			turner.AddNewPage();
		} else {
			turner.pages[turner.pageContentIndex].tokenIndex = tokenIndex;
		}
	}
}
