using UnityEngine;
using System.Collections;

/// <summary>
/// One numbered section of a book, parsed from its "section_n" token array. Every token is a table
/// with a "type": text, layout and link tokens go to content in order, "config" tokens are kept for
/// applyConfigs, and everything else goes to metaList for the character to apply. "filter" tokens
/// go to both, so the layout and the character skip the same entries. A section is also a Hashtable,
/// as sections were in the older engine.
/// </summary>
public class BBSection : Hashtable {

	public int sectionID;
	public int displayID;
	public Book book;
	public ArrayList tokens;
	public ArrayList content = new ArrayList();
	public ArrayList links = new ArrayList();
	public ArrayList metaList = new ArrayList();
	public ArrayList configs = new ArrayList();
	public bool filters;

	private Hashtable sectionMap;

	static readonly string[] layoutTypes = { "text", "parabreak", "linebreak", "image", "pagebreak", "forcePagebreak", "style", "align" };

	public BBSection(int anID, ArrayList theTokens, Hashtable theSectionMap, bool parse, bool useFilters) {
		sectionID = anID;
		sectionMap = theSectionMap;
		tokens = theTokens ?? new ArrayList();
		filters = useFilters;

		// The map gives the number shown for a section; a missing or non-numeric entry shows the
		// section's own ID.
		displayID = anID;
		if (sectionMap != null && sectionMap[anID.ToString()] != null) {
			int shown;
			if (int.TryParse(sectionMap[anID.ToString()].ToString(), out shown)) {
				displayID = shown;
			}
		}

		if (parse) {
			parseContent();
		}
	}

	/// <summary>
	/// Parses again, from newTokens when given, otherwise from the tokens already held.
	/// </summary>
	public void reparseContent(ArrayList newTokens, bool useFilters) {
		if (newTokens != null) {
			tokens = newTokens;
		}
		filters = useFilters;
		parseContent();
	}

	void parseContent() {
		content.Clear();
		links.Clear();
		metaList.Clear();
		configs.Clear();

		foreach (object entry in tokens) {
			Hashtable token = entry as Hashtable;
			if (token == null) {
				continue;
			}
			string type = token["type"] as string;

			StoryLink link = linkWithRecord(token);
			if (link != null) {
				link.section = this;
				if (sectionMap != null) {
					link.SetDisplaySectionWithMap(sectionMap);
				}
				links.Add(link);
				content.Add(link);
				continue;
			}

			if (type == "config") {
				configs.Add(token);
				continue;
			}

			if (type == "filter") {
				if (filters) {
					content.Add(token);
				}
				metaList.Add(token);
				continue;
			}

			if (System.Array.IndexOf(layoutTypes, type) >= 0) {
				content.Add(token);
				continue;
			}

			metaList.Add(token);
		}
	}

	/// <summary>
	/// Builds the link for a link token, or null when the token is not a link. The token itself is
	/// the link record.
	/// </summary>
	public static StoryLink linkWithRecord(Hashtable record) {
		string type = record["type"] as string;
		switch (type) {
		case "section":
		case "turnto":
		case "conjure":
			StoryLink link = new StoryLink(record, type);
			// Plain links turn to their section; a block icon keeps them blocked.
			if (link.linktype != LinkType.BLOCK) {
				link.linktype = LinkType.SECTION;
			}
			return link;
		case "roll":
			return new RollLink(record);
		case "customRoll":
			return new RollLink(record, true);
		case "skill":
			return new SkillLink(record);
		case "luck":
			return new LuckRollLink(record);
		case "statRoll":
			return new StatRollLink(record);
		case "modRoll":
			return new ModRollLink(record);
		case "difficultyCheck":
			return new DifficultyLink(record);
		case "combat":
		case "ffcombat":
			return new CombatLink(record);
		case "popup":
			return new PopupLink(record);
		case "itemLink":
			return new ItemLink(record);
		case "trade":
			return new TradeLink(record);
		case "riddle":
			return new BBRiddleLink(record);
		case "houseRiddle":
			return new BBHouseTortureRiddleLink(record);
		case "inputLink":
			return new BBInputLink(record);
		}
		return null;
	}

	/// <summary>
	/// Section "config" tokens ({configKey, configValue}) override the config while the section is
	/// shown; the overrides of the previous section are dropped first.
	/// </summary>
	public void applyConfigs() {
		ConfigManager.instance.resetTempConfig();
		if (configs.Count == 0) {
			return;
		}
		Hashtable entries = new Hashtable();
		foreach (Hashtable config in configs) {
			string key = config["configKey"] as string;
			if (key != null) {
				entries[key] = config["configValue"];
			}
		}
		ConfigManager.instance.addTempConfigEntries(entries);
	}
}
