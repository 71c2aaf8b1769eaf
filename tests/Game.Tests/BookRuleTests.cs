/*
 * Tests the book model directly, without the console: the JSON reader and writer, config lookups,
 * the expression evaluator and its Mercury filter, link conditions, section side effects and the
 * roll links of the sample book. Most tests build a new game controller and character through
 * Reader, which calls Host.Reset first. No dice are thrown at random: Roll hands fixed values to a
 * link, so every outcome is a known number.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mercury;
using UnityEngine;
using Xunit;

public class BookRuleTests
{
	// The sample book opened as Book.cs opens it, with a character reading it.
	static Character Reader()
	{
		Host.Reset();
		MercuryMouseActions.outcome = null;
		var root = new GameObject("GameController");
		root.AddComponent<BBNotificationServer>();
		root.AddComponent<ConfigManager>();
		var game = root.AddComponent<BBGameController>();
		root.AddComponent<FFHubGenericActions>();
		game.Player = new PlayerData();
		game.book = new Book("greyhill", true);
		game.book.bookData = ScriptableObject.CreateInstance<MercuryCloudBook>();
		game.book.bookData.ID = "greyhill";
		game.book.bookData._InventoryLayout = ScriptableObject.CreateInstance<Mercury.Book.InventoryLayout>();
		game.book.bookData._InventoryLayout.InventoryGroups = new Mercury.Book.InventoryLayout.InventoryConfig[0];
		game.book.bookData._InventoryLayout.Stats = new Mercury.Book.InventoryLayout.StatConfig[0];
		game.character = new Character();
		game.character.book = game.book;
		// Free reading is off, so link conditions apply; the link test switches it on only at its
		// end.
		Tin.Data.Set("BBFreeReadActive", 0);
		return game.character;
	}

	static BBSection Section(int id, string tokens)
	{
		return new BBSection(id, (ArrayList)BBJSONParser.JsonDecode(tokens), null, true, false);
	}

	[Fact]
	public void JsonDecodesEscapesNestingAndNumbersAndRefusesBrokenText()
	{
		bool ok = false;
		var table = (Hashtable)BBJSONParser.JsonDecode("\uFEFF { \"s\": \"a\\\"b\\\\c\\/d\\n\\t\\u00e9\\u0041\", \"n\": [-12.5, 1e3, -2E-2, 0, {\"deep\": [[true, false, null]]}], \"e\": {} }", ref ok);
		Assert.True(ok);
		Assert.Equal("a\"b\\c/d\n\téA", table["s"]);
		var n = (ArrayList)table["n"];
		// Every number comes back as a double, whether it was written as a fraction, with an
		// exponent or as 0.
		Assert.Equal(new object[] { -12.5, 1000.0, -0.02, 0.0 }, n.GetRange(0, 4).ToArray());
		var deep = (ArrayList)((ArrayList)((Hashtable)n[4])["deep"])[0];
		Assert.Equal(new object[] { true, false, null }, deep.ToArray());
		Assert.Empty((Hashtable)table["e"]);

		// A trailing comma, text after the value, an unclosed string, a missing colon, an empty
		// slot, an unknown or short escape, a bare minus, a cut-off literal and empty input must
		// each give null and clear ok.
		foreach (string broken in new[] { "{\"a\":1,}", "[1] x", "\"open", "{\"a\" 1}", "[1,,2]", "\"\\q\"", "\"\\u12\"", "-", "tru", "" })
		{
			ok = true;
			Assert.Null(BBJSONParser.JsonDecode(broken, ref ok));
			Assert.False(ok, broken);
		}
	}

	[Fact]
	public void JsonEncodeDecodesBackToTheSameValues()
	{
		// Mixes an int, a float and a double; all three come back as doubles.
		var inner = new ArrayList { 12, 2.5f, -0.125, "x\u0001y\r\"", false, null };
		// The enum is written as its name, so it reads back as the string COMBAT.
		var value = new Hashtable { { "list", inner }, { "name", "Gr\u00e9y \\hill/" }, { "map", new Hashtable { { "1", "1" } } }, { "type", LinkType.COMBAT } };
		foreach (bool pretty in new[] { false, true })
		{
			string text = BBJSONParser.JsonEncode(value, pretty);
			bool ok = false;
			var back = (Hashtable)BBJSONParser.JsonDecode(text, ref ok);
			Assert.True(ok, text);
			Assert.Equal(new object[] { 12.0, 2.5, -0.125, "x\u0001y\r\"", false, null }, ((ArrayList)back["list"]).ToArray());
			Assert.Equal("Gr\u00e9y \\hill/", back["name"]);
			Assert.Equal("1", ((Hashtable)back["map"])["1"]);
			Assert.Equal("COMBAT", back["type"]);
		}
		// A whole double is written without a decimal part, and 0.1 in its short form.
		Assert.Equal("[12,0.1]", BBJSONParser.JsonEncode(new ArrayList { 12.0, 0.1 }));
	}

	[Fact]
	public void ConfigNumbersAndTruthReadAsStoredAndListFilesLoadBack()
	{
		Reader();
		var config = ConfigManager.instance;
		config.addBookConfigEntries((Hashtable)BBJSONParser.JsonDecode(@"{""on"": true, ""one"": 1, ""count"": 7, ""scale"": 0.8}"));
		config.addTempConfigEntries(new Hashtable { { "int one", 1 } });
		// Both true and the number 1 read as true, in book entries and in temporary ones alike.
		Assert.True(ConfigManager.Get<bool>("on"));
		Assert.True(ConfigManager.Get<bool>("one"));
		Assert.True(ConfigManager.Get<bool>("int one"));
		Assert.Equal(7, ConfigManager.Get<int>("count"));
		Assert.Equal(7u, ConfigManager.Get<uint>("count"));
		Assert.Equal(0.8f, config.floatForKey("scale"));
		// credits.txt is not JSON: it is skipped and the rest stays.
		config.loadConfigWithName("credits");
		Assert.Equal(7, ConfigManager.Get<int>("count"));
		Assert.False(BBSystemHelper.boolFromHashObject(config.objectForKey("no such key")));

		string file = System.IO.Path.GetTempFileName();
		BBSystemHelper.saveArrayListToFile(new ArrayList { "a", 2.0 }, file);
		Assert.Equal(new object[] { "a", 2.0 }, BBSystemHelper.arrayListWithContentsOfFile(file).ToArray());
	}

	[Fact]
	public void LogicEvaluatorKeepsPrecedenceAndGivesZeroForWhatDoesNotParse()
	{
		var evaluator = new LogicEvaluator();
		var names = new Dictionary<string, int> { { "Gold", 5 }, { "skill", 9 }, { "max_Stamina", 20 } };
		System.Func<string, int> lookup = name => names.TryGetValue(name, out int v) ? v : 0;
		// Multiplication binds tighter than addition: 2 + 3 * 4 is 14, not 20.
		Assert.Equal(14, evaluator.evaluateString("2 + 3 * 4", lookup));
		Assert.Equal(20, evaluator.evaluateString("(2+3)*4", lookup));
		// Division is on integers: 10 / 3 is 3, so -3 + 3 gives 0, and -7 / 3 truncates toward
		// zero to -2. Division by zero gives 0.
		Assert.Equal(0, evaluator.evaluateString("-3 + 10 / 3", lookup));
		Assert.Equal(-2, evaluator.evaluateString("-7 / 3", lookup));
		Assert.Equal(1, evaluator.evaluateString("7 % 3", lookup));
		Assert.Equal(0, evaluator.evaluateString("10 / 0", lookup));
		// Gold * 2 is 10, which is above skill 9, and a single = compares like ==, so the result
		// is 1.
		Assert.Equal(1, evaluator.evaluateString("Gold * 2 > skill && max_Stamina = 20", lookup));
		// The lookup gives 0 for Nobody, so Nobody != 0 is false; 5 >= 9 is false too, so the
		// result is 0.
		Assert.Equal(0, evaluator.evaluateString("Gold >= skill || Nobody != 0", lookup));
		Assert.Equal(1, evaluator.evaluateString("1 + 1 == 2 && !(3 <= 2)", lookup));
		// 2 < 3 gives 1, then 1 == 1 gives 1, so the comparison is taken before the equality.
		Assert.Equal(1, evaluator.evaluateString("2 < 3 == 1", lookup));
		// An unclosed bracket, a dangling operator, two numbers in a row, an unknown symbol, empty
		// text and a lone ")" each give 0.
		foreach (string broken in new[] { "(1 + 2", "3 +", "1 2", "4 @ 4", "", ")" })
			Assert.Equal(0, evaluator.evaluateString(broken, lookup));
	}

	[Fact]
	public void MercuryFilterReadsTheCharacterArgsAndConfig()
	{
		var character = Reader();
		character.pickupItemWithID("Gold", 5);
		character.pickupItemWithID("Luck", 9);
		// With Gold 5 and Luck 9, Luck / 4 is 2, so both sides hold and the result is 1.
		Assert.Equal(1, MercuryFilter.evaluateString("Gold >= 5 && Luck / 4 == 2"));
		Assert.Equal(0, MercuryFilter.evaluateString("Gold > 5"));
		Assert.Equal(8, MercuryFilter.evaluateString("player + Gold", new Hashtable { { "player", 3 } }));
		// The character's Gold of 5 is used even though the args give Gold as 0, so the result is
		// 7.
		Assert.Equal(7, MercuryFilter.evaluateString("Gold + 2", new Hashtable { { "Gold", 0 } }));
		// <Gold> is replaced by the value and [Gold*2] by the evaluated 10.
		Assert.Equal("5 coins, 10 later", MercuryFilter.StringFromWorldValue("<Gold> coins, [Gold*2] later"));
		Assert.Equal(2, MercuryFilter.IntFromWorldValue("[Luck/4]"));
		// checkFilter is expected to be false for a true expression and for None, and true only
		// for the false one.
		Assert.False(MercuryFilter.checkFilter(new Hashtable { { "value", "Gold > 1" } }));
		Assert.True(MercuryFilter.checkFilter(new Hashtable { { "value", "Gold < 1" } }));
		Assert.False(MercuryFilter.checkFilter(new Hashtable { { "value", "None" } }));
	}

	[Fact]
	public void LinkConditionsBlockAndAllowAsTheCharacterCarries()
	{
		var character = Reader();
		var section = Section(20, @"[
			{""type"": ""section"", ""link"": ""all of"", ""sectionID"": 2, ""conditions"": [{""required"": [""Rope""]}, {""required"": [{""gameID"": ""Gold"", ""qty"": ""3""}]}]},
			{""type"": ""section"", ""link"": ""range"", ""sectionID"": 3, ""conditions"": [{""range"": [{""gameID"": ""Stamina"", ""qtyRange"": ""1..4""}, {""gameID"": ""Luck"", ""qtyRange"": ""9""}]}]},
			{""type"": ""section"", ""link"": ""prohibited"", ""sectionID"": 4, ""conditions"": [{""prohibited"": [""SilverKey""]}, {""prohibited"": [{""gameID"": ""Gold"", ""qty"": ""10""}]}]},
			{""type"": ""section"", ""link"": ""compared"", ""sectionID"": 5, ""conditions"": [{""required"": [{""gameID"": ""Gold"", ""qty"": "">Skill""}]}]},
			{""type"": ""turnto"", ""link"": ""expression"", ""sectionID"": 6, ""expression"": ""Gold >= 3 && !SilverKey""},
			{""type"": ""section"", ""link"": ""icon"", ""sectionID"": 7, ""icon"": ""block""},
			{""type"": ""section"", ""link"": ""plain"", ""sectionID"": 8}]");
		// Updates each link for the current character and names those that are blocked or
		// inactive, in section order.
		System.Func<string> blocked = () =>
		{
			var names = new List<string>();
			foreach (StoryLink link in section.links)
			{
				link.UpdateStateForCharacter(character);
				if (link.IsBlock() || !link.active)
					names.Add((string)link.linkWords[0]);
			}
			return string.Join(" ", names);
		};

		// With nothing carried, only prohibited and plain are open; compared fails because Gold 0
		// is not above Skill 0.
		Assert.Equal("all range compared expression icon", blocked());
		character.pickupItemWithID("Rope", 1);
		character.pickupItemWithID("Gold", 5);
		character.pickupItemWithID("Stamina", 3);
		character.pickupItemWithID("Skill", 4);
		// Rope, Gold 5, Stamina 3 and Skill 4 open every conditional link. The icon link is
		// blocked in every state here, and the plain link keeps type SECTION.
		Assert.Equal("icon", blocked());
		Assert.Equal(LinkType.SECTION, ((StoryLink)section.links[6]).type);

		character.dropItemWithID("Rope", 1);
		character.pickupItemWithID("SilverKey", 1);
		character.pickupItemWithID("Gold", 7);
		character.pickupItemWithID("Stamina", 3);
		character.pickupItemWithID("Luck", 9);
		character.pickupItemWithID("Skill", 9);
		// Dropping the Rope and taking the SilverKey block "all" and "prohibited"; Gold no longer
		// exceeds Skill, and the expression fails on the key.
		Assert.Equal("all prohibited compared expression icon", blocked());
		// The blocked first link now reports type BLOCK.
		Assert.Equal(LinkType.BLOCK, ((StoryLink)section.links[0]).type);

		Tin.Data.Set("BBFreeReadActive", 1);
		// With free reading on, the conditions are ignored and only the icon link stays blocked.
		Assert.Equal("icon", blocked());
	}

	// The heal button's life stat is found, and no other type is answered with it.
	[Fact]
	public void FirstItemOfATypeIsOfThatType()
	{
		var character = Reader();
		character.pickupItem(new BBInventoryItem("Stamina", "lifeStat", "Stamina", 9, 0));
		Assert.Null(character.firstItemOfType("weapon"));
		Assert.Equal("Stamina", character.firstItemOfType("lifeStat").gameID);
	}

	[Fact]
	public void SectionMetaListChangesTheCharacterOnceInOrder()
	{
		var character = Reader();
		character.pickupItemWithID("Stamina", 9);
		character.pickupItemWithID("Luck", 8);
		character.pickupItemWithID("Skill", 7);
		var section = Section(30, @"[
			{""type"": ""text"", ""value"": ""A gate.""},
			{""type"": ""mapPosition"", ""value"": ""gate""},
			{""type"": ""pickup"", ""value"": {""gameID"": ""Gold"", ""qty"": ""5""}},
			{""type"": ""pickup"", ""value"": {""gameID"": ""Rope"", ""qty"": ""2""}},
			{""type"": ""drop"", ""value"": {""gameID"": ""Stamina"", ""qty"": ""2""}},
			{""type"": ""plus"", ""value"": {""gameID"": ""Luck"", ""modifierID"": ""Rope""}},
			{""type"": ""minus"", ""value"": {""gameID"": ""Skill"", ""modifierID"": ""Gold""}},
			{""type"": ""filter"", ""value"": ""Gold > 100""},
			{""type"": ""pickup"", ""value"": {""gameID"": ""Lantern"", ""qty"": ""1""}},
			{""type"": ""filter"", ""value"": ""none""},
			{""type"": ""setvalue"", ""value"": {""gameID"": ""Stamina"", ""qty"": ""[Stamina + 10]""}},
			{""type"": ""clamp"", ""value"": {""gameID"": ""Stamina"", ""min"": ""0"", ""max"": ""12""}},
			{""type"": ""pickupItem"", ""args"": {""Bread"": ""[Luck/4]""}},
			{""type"": ""parabreak""}]");
		// The text and parabreak entries are the two left out of metaList, and content holds two
		// items.
		Assert.Equal(new[] { "mapPosition", "pickup", "pickup", "drop", "plus", "minus", "filter", "pickup", "filter", "setvalue", "clamp", "pickupItem" },
			section.metaList.ToArray().Select(t => (string)((Hashtable)t)["type"]).ToArray());
		Assert.Equal(2, section.content.Count);

		// The section is applied twice, yet every value shows a single application.
		character.modifyWithSection(section);
		character.modifyWithSection(section);
		Assert.Equal("gate", character.mapPosition);
		Assert.Equal(30, character.currentSectionID);
		Assert.Equal(5, character.InventoryItemQuantity("Gold"));
		Assert.Equal(2, character.InventoryItemQuantity("Rope"));
		// Luck 8 plus the Rope count of 2 is 10, and Skill 7 minus the Gold count of 5 is 2.
		Assert.Equal(10, character.InventoryItemQuantity("Luck"));
		Assert.Equal(2, character.InventoryItemQuantity("Skill"));
		// The Gold > 100 filter is false, so the Lantern pickup after it is skipped; the entries
		// after the none filter apply again.
		Assert.False(character.carryingItem("Lantern"));
		// Stamina 9 minus 2 is 7, plus 10 is 17, which the clamp cuts to 12.
		Assert.Equal(12, character.InventoryItemQuantity("Stamina"));
		// Bread is Luck / 4 on the new Luck of 10, which gives 2.
		Assert.Equal(2, character.InventoryItemQuantity("Bread"));
	}

	[Fact]
	public void SampleBookSectionsBuildEachKindOfLink()
	{
		Reader();
		var book = BBGameController.instance.book;
		var kinds = new List<string>();
		for (int id = 1; id <= book.MaxSectionID(); id++)
			foreach (StoryLink link in book.sectionWithID(id).links)
				kinds.Add(id + ":" + link.GetType().Name + ":" + link.ActiveLinkType());
		Assert.Equal(new[] {
			"1:StatRollLink:STAT", "1:StatRollLink:STAT", "1:StatRollLink:STAT", "1:StoryLink:SECTION",
			"2:SkillLink:ROLL", "2:StoryLink:SECTION", "2:StoryLink:SECTION",
			"3:LuckRollLink:ROLL", "3:StoryLink:SECTION", "3:StoryLink:SECTION",
			"4:ModRollLink:ROLL", "4:StoryLink:SECTION", "4:StoryLink:SECTION",
			"5:CombatLink:COMBAT", "5:StoryLink:SECTION", "5:StoryLink:SECTION",
			"6:TradeLink:TRADE", "6:ItemLink:ITEM", "6:StoryLink:SECTION", "6:StoryLink:SECTION",
			"7:BBRiddleLink:RIDDLE", "7:StoryLink:SECTION", "7:StoryLink:SECTION",
			"8:RollLink:ROLL", "8:DifficultyLink:SKILL", "8:StoryLink:SECTION", "8:StoryLink:SECTION",
			"9:StoryLink:SECTION", "10:RollLink:ROLL", "10:StoryLink:SECTION", "10:StoryLink:SECTION",
			"11:StoryLink:SECTION", "12:StoryLink:SECTION" }, kinds);

		var others = Section(40, @"[{""type"": ""popup"", ""gameID"": ""p""}, {""type"": ""houseRiddle"", ""gameID"": ""h"", ""riddleAnswers"": ""Yes""}, {""type"": ""inputLink"", ""inputID"": ""i""},
			{""type"": ""conjure"", ""conjureID"": ""Bread""}, {""type"": ""mystery""}, {""type"": ""config"", ""configKey"": ""stashTypes"", ""configValue"": ""satchel""}]");
		// Popup, house riddle and input entries build their own link classes and conjure builds a
		// plain StoryLink. The unknown mystery type lands first in metaList, and the config entry
		// builds no link.
		Assert.Equal("PopupLink BBHouseTortureRiddleLink BBInputLink StoryLink", string.Join(" ", others.links.ToArray().Select(l => l.GetType().Name)));
		Assert.Equal("mystery", ((Hashtable)others.metaList[0])["type"]);
		// This section's configs set stashTypes to satchel and leave the trade default at 1;
		// applying section 1's configs gives stash again.
		others.applyConfigs();
		Assert.Equal("satchel", ConfigManager.instance.stringForKey("stashTypes"));
		Assert.Equal("1", ConfigManager.instance.stringForKey("trade link max allowed default"));
		book.sectionWithID(1).applyConfigs();
		Assert.Equal("stash", ConfigManager.instance.stringForKey("stashTypes"));
		Assert.Equal("1", ConfigManager.instance.stringForKey("trade link max allowed default"));
	}

	static RollLink Roll(Book book, int section, int index, params int[] dice)
	{
		// The cast requires the index to name a roll link, which then receives the given dice as
		// if they had been thrown.
		var link = (RollLink)book.sectionWithID(section).links[index];
		link.RollDidCompleteWithTotal(new ArrayList(dice));
		return link;
	}

	static string Open(Book book, int section, Character character)
	{
		var open = new List<string>();
		foreach (StoryLink link in book.sectionWithID(section).links)
			if (link.sectionID != null && !link.IsBlock())
				open.Add(link.sectionID.ToString());
		return string.Join(" ", open);
	}

	[Fact]
	public void RollLinksOfTheSampleBookResolveFromTheirDice()
	{
		var character = Reader();
		var book = character.book;
		Assert.Equal("", Open(book, 1, character));
		// Until all three stats of section 1 are rolled no link opens, and a stat link counts as
		// blocked once it has been rolled.
		Roll(book, 1, 0, 4);
		Roll(book, 1, 1, 3, 5);
		Assert.Equal("", Open(book, 1, character));
		Assert.True(((StoryLink)book.sectionWithID(1).links[0]).IsBlock());
		Roll(book, 1, 2, 6);
		Assert.Equal("2", Open(book, 1, character));
		// Dice 4, 3 + 5 and 6 give 10, 20 and 12: one die plus 6, two dice plus 12, and one die
		// plus 6.
		Assert.Equal(new[] { 10, 20, 12 }, new[] { "Skill", "Stamina", "Luck" }.Select(character.InventoryItemQuantity).ToArray());

		// 11 is above Skill 10, so only 4 opens.
		Roll(book, 2, 0, 6, 5);
		Assert.Equal("4", Open(book, 2, character));
		// 12 is not above Luck 12, so 5 opens, and finishing the test costs a Luck point, taking
		// it from 12 to 11.
		Roll(book, 3, 0, 6, 6).Finish();
		Assert.Equal("5", Open(book, 3, character));
		Assert.Equal(11, character.InventoryItemQuantity("Luck"));

		// The die of 3 comes off Stamina, taking it from 20 to 17.
		Roll(book, 4, 0, 3);
		Assert.Equal(17, character.InventoryItemQuantity("Stamina"));
		Assert.Equal("5", Open(book, 4, character));

		// A search roll of 2 finds nothing, and a roll of 5 finds two Gold.
		Roll(book, 8, 0, 2);
		Assert.False(character.carryingItem("Gold"));
		Roll(book, 8, 0, 5);
		Assert.Equal(2, character.InventoryItemQuantity("Gold"));
		// 2 + 1 is within Skill 10, so 9 opens.
		Roll(book, 8, 1, 2, 1);
		Assert.Equal("9", Open(book, 8, character));

		// 3 + 4 is 7, which leads to 9.
		Roll(book, 10, 0, 3, 4);
		Assert.Equal("9", Open(book, 10, character));
	}
}
