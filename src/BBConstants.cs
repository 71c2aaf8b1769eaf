using UnityEngine;

/*
 * Holds constant values that defines certain recurring elements
 * 
 */
public class BBConstants {
    // Serialization of engine states - save games and bookmarks
    public const string BBSAVEGAMES_PREFIX = "savegames";
    // allItems achivements
	public const string BBACHIEVEMENTS_ALLITEMS = "allItems";
    /// <summary>
    /// Kept separate from "allItems", so the list with counts and the list without counts never
    /// overwrite each other.
    /// </summary>
    public const string BBACHIEVEMENTS_ALLITEMS_WITHCOUNTS  = "allItemsWithCounts";
    // Save games file name
    public const string BBFILENAME_BOOKMARKS = "bookmarks";
    /// <summary>
    /// These file names take part in serialization. Changing them hides bookmarks and save games
    /// already written.
    /// </summary>
    public const string BBFILENAME_SAVEGAMES = "savegameNames";

    // the point to store "autosave bookmarks" in PlayerPrefs (as of BBGameEngine >= 0.95.1026)
    public const string BB_AUTOSAVE_BOOKMARK_NAME_ENGINE2 = "BBAutosaveBookmarkNameKey";
	
	// Keys for parsing the GAML (also used for tag names when serializing game state in .bookmark files)
    // shared by many items
	public const string BBGAMLKEY_GAMEID 	    = "gameID";
	/// <summary>
	/// Holds the same text as BBGAMLKEY_GAMEID, so either name reads and writes the same tag.
	/// </summary>
	public const string BBGAMLKEY_GAME_ID 	    = "gameID";
	public const string BBGAMLKEY_GAMECENTERID  = "gameCenterID";
	public const string BBGAMLKEY_TYPE 		    = "type";
    public const string BBGAMLKEY_VALUE         = "value";
    /// <summary>
    /// Same text as BBGAMLKEY_TRADE_DESCRIPTION; a map description and a trade description use one
    /// tag name.
    /// </summary>
    public const string BBGAMLKEY_MAP_DESC      = "description";
	public const string BBGAMLKEY_NAME 		    = "name";
    public const string BBGAMLKEY_BONUS_ID      = "bonusID";
    public const string BBGAMLKEY_MIN_STAT_ID   = "minStatID";
    public const string BBGAMLKEY_MIN_STAT_VALUE= "minStatValue";
    public const string BBGAMLKEY_STAT_ID       = "statID";
    public const string BBGAMLKEY_BONUS_VALUE   = "bonusValue";
    public const string BBGAMLKEY_STAT_VALUE    = "statValue";
    public const string BBGAMLKEY_DAMAGE_VALUE  = "damageValue";
    public const string BBGAMLKEY_ATTACK_VALUE  = "attackValue";
    public const string BBGAMLKEY_DEFEND_VALUE  = "defendValue";
    public const string BBGAMLKEY_LIFE_VALUE    = "lifeValue";
    public const string BBGAMLKEY_FILE          = "file";
    public const string BBGAMLKEY_THUMBNAIL     = "thumbnail"; // BBImage
    /// <summary>
    /// Same text as BBGAMLKEY_REQUIRED. The value is a comma-separated list of item IDs.
    /// </summary>
    public const string BBGAMLKEY_REQUIRED_ITEMS = "required"; // comma separated list of item IDs
    public const string BBGAMLKEY_TWEET         = "tweet"; // twitter status
    public const string BBGAMLKEY_VERSION       = "version"; // image version (for up-to-date-ness in the GUI)

    // combat
	public const string BBGAMLKEY_ENEMYID 		= "enemyID";
    public const string BBGAMLKEY_PROXIES       = "proxies";
	public const string BBGAMLKEY_COMMENT 		= "comment";
	
	// Links ( <$1.modRoll:modRoll:#$:$1.modRoll.pre> )
	public const string BBGAMLKEY_PRE_LINK_TEXT = "pre";
	public const string BBGAMLKEY_LINK_TEXT 	= "link";
    public const string BBGAMLKEY_LINK_CONDITIONS = "conditions";
    public const string BBGAMLKEY_DIFFICULTY_LINK = "difficultyCheck";
    public const string BBGAMLKEY_SECTION_ID    = "sectionID";
    public const string BBGAMLKEY_ITEM_ID       = "itemID";
    
    // Sections ([#1:Head to Zabor's breakfast room.], [#x:The end.])
    public const string BBGAMLKEY_SECTION       = "section";
    
    // Item collections
    // Section pickup ([+1 Information about the Warlock*1*Ring of Inspiration])
    public const string BBGAMLKEY_PICKUP        = "pickup";
    // Section drop with optional count ([-Ring of Inspiration][-3 Gold Pieces]
    public const string BBGAMLKEY_DROP          = "drop";
    // Section stash without explicit quantity ([_Crystal Dagger]
    public const string BBGAMLKEY_STASH         = "stash";
    // Section roll ([$dice:6$])
    public const string BBGAMLKEY_ROLL          = "roll";
    public const string BBGAMLKEY_MODROLL_LINK  = "modRoll";
    public const string BBGAMLKEY_PLUS          = "plus";
    public const string BBGAMLKEY_MINUS         = "minus";
    public const string BBGAMLKEY_MOD_ID        = "modID";
    public const string BBGAMLKEY_MULTIPLIER    = "multiplier";
    // Section unstash with optional quantity ([@Crystal Dagger] [@2 Gold Pieces]
    public const string BBGAMLKEY_UNSTASH       = "unstash";
    public const string BBGAMLKEY_QUANTITY      = "qty";
    public const string BBGAMLKEY_SLOTS         = "slots";
    public const string BBGAMLKEY_DICE_COUNT    = "dice";
    public const string BBGAMLKEY_BASE_VALUE    = "base";
    public const string BBGAMLKEY_COMBAT_ROUNDS = "rounds";
    public const string BBGAMLKEY_COMBAT_NO_PLAYER      = "noPlayer";
    public const string BBGAMLKEY_COMBAT_ATTACK_ID      = "attackID";
    
    // Trade
    public const string BBGAMLKEY_REQUIRED_ID       = "requiredID";
    public const string BBGAMLKEY_REQUIRED_QUANTITY = "requiredQty";
    public const string BBGAMLKEY_PURCHASED_ID      = "purchasedID";
    public const string BBGAMLKEY_PURCHASED_QUANTITY = "purchasedQty";
    /// <summary>
    /// Same text as BBGAMLKEY_MAP_DESC.
    /// </summary>
    public const string BBGAMLKEY_TRADE_DESCRIPTION = "description";
    public const string BBGAMLKEY_TRADE_MAX         = "maxAllowed";
    
    // Formatting ([parabreak:6], [indent:6], [linebreak], [clearline]) ([padded:option,4],[/padded])
    public const string BBGAMLKEY_PARABREAK     = "parabreak";
    public const string BBGAMLKEY_INDENT        = "indent";
	public const string BBGAMLKEY_LINEBREAK		= "linebreak";
	public const string BBGAMLKEY_CLEARLINE		= "clearline";
    
    // Displays (Display a list of items e.g. gold and stats, [displayID:MemberShield])
    public const string BBGAMLKEY_DISPLAYID     = "displayID";
    public const string BBGAMLKEY_FILTER        = "filter";

    // config for transforms
    public const string BBGAMLKEY_CONFIG        = "config";
    public const string BBGAMLKEY_CONFIG_KEY    = "configKey";
    public const string BBGAMLKEY_CONFIG_VALUE  = "configValue";

    // Links ([zombat:itemid1,itemid2,rounds:2; cls:InputText]command[/zombat])
    public const string BBGAMLKEY_ZOMBIE_COMBAT_LINK = "zombat";
    public const string BBGAMLKEY_FFCOMBAT_LINK   = "ffcombat";
    public const string BBGAMLKEY_ITEM_LINK   = "itemLink";
    public const string BBGAMLKEY_RIDDLE_LINK   = "riddle";
    public const string BBGAMLKEY_LINK_CLASS = "linkClass"; // cls

    // Input links ([link cls=InputText][input:result]dumb text[/link])
    public const string BBGAMLKEY_INPUT_LINK = "inputLink";
    public const string BBGAMLKEY_RIDDLE_QUESTION = "riddleQuestion"; // parsed from the questionSectionId
    public const string BBGAMLKEY_RIDDLE_ANSWERS = "riddleAnswers"; // parsed from parameters
    public const string BBGAMLKEY_RIDDLE_MAX_GUESSES = "maxGuesses";
    /// <summary>
    /// These riddle keys contain a space or '#'. They must match the markup text exactly, character
    /// for character.
    /// </summary>
    public const string BBGAMLKEY_RIDDLE_HINTS  = "Hint Count";
    public const string BBGAMLKEY_RIDDLE_HINT1  = "Hint";
    public const string BBGAMLKEY_RIDDLE_HINT1_COUNT = "HintGuess#";
    public const string BBGAMLKEY_RIDDLE_HINT2  = "Hint2";
    public const string BBGAMLKEY_RIDDLE_HINT2_COUNT = "Hint2Guess#";

    // GUI images/fonts ([img src=SomeSceneImage.png] [font color=#ff0000])
    public const string BBGAMLKEY_IMAGE         = "image";
    public const string BBGAMLKEY_FONT          = "font";
    
    // Alignment spans ([align center]some text[/align])
    public const string BBGAMLKEY_ALIGN         = "align";
    public const string BBGAMLKEY_CENTER        = "center";
    public const string BBGAMLKEY_JUSTIFY       = "justify";
    public const string BBGAMLKEY_LEFT          = "left";
    public const string BBGAMLKEY_TEXT          = "text";
    
	// Script tags
	public const string BBGAMLKEY_ACHIEVEMENT_ID 	= "achievementID";
	public const string BBGAMLKEY_FORCEBREAK = "forcePagebreak"; // forcePagebreak
	public const string BBGAMLKEY_PAGEBREAK		= "pagebreak"; // page break
	
	// Conditions
    public const string BBGAMLKEY_REQUIRED      = "required";
    public const string BBGAMLKEY_PROHIBITED    = "prohibited";
	
	// Generic item types
    public const string BBGAMLKEY_TURNTO = "turnto";
    /// <summary>
    /// Same text as BBGAMLKEY_ROLL and BBITEM_TYPE_ROLL. Changing one of them alone makes it stop
    /// matching the others.
    /// </summary>
    public const string BBGAMLKEY_ROLL_LINK = "roll";
    public const string BBGAMLKEY_CUSTOMROLL_LINK = "customRoll";
    public const string BBGAMLKEY_STATROLL_LINK = "statRoll";
    public const string BBGAMLKEY_SKILL_LINK = "skill";
    public const string BBGAMLKEY_LUCK_LINK = "luck";
    
    // test options
    public const string UNLIMITED_BOOKMARKS = "UnlimitedBookmarks";
    /// <summary>
    /// Same text as BBITEM_TYPE_COMBAT.
    /// </summary>
    public const string BBGAMLKEY_COMBAT_LINK = "combat";
    public const string BBGAMLKEY_TRADE_LINK = "trade";
    

    // definitions used within the game
	public const string BBITEM_TYPE_NAME    = "playerName";
	public const string BBITEM_TYPE_ATTACK 	= "attackStat";
	public const string BBITEM_TYPE_DEFEND 	= "defendStat";
	public const string BBITEM_TYPE_LIFE 	= "lifeStat";
	public const string BBITEM_TYPE_TALENT	= "talentStat";

    public const string BBITEM_TYPE_SHIELD  = "shield";
	public const string BBITEM_TYPE_MISC 	= "misc";
	public const string BBITEM_TYPE_HIDDEN 	= "hidden";
	public const string BBITEM_TYPE_KNOWLEDGE 	= "knowledge";
	public const string BBITEM_TYPE_STAT 	= "stat";
	public const string BBITEM_TYPE_MELEE 	= "melee";
	public const string BBITEM_TYPE_RANGED 	= "ranged";
	public const string BBITEM_TYPE_ARMOUR 	= "armour";
	public const string BBITEM_TYPE_HELMET 	= "helmet";
	public const string BBITEM_TYPE_GLOVES 	= "gloves";
	public const string BBITEM_TYPE_BOOTS 	= "boots";
	public const string BBITEM_TYPE_LEGS 	= "legArmour";
	public const string BBITEM_TYPE_RING 	= "ring";
	public const string BBITEM_TYPE_TRINKET 	= "trinket";
    public const string BBITEM_TYPE_PROXY   = "proxy";
    public const string BBITEM_TYPE_RANGED_ATTACK  = "rangedAttackStat";
	
	public const string BBITEM_TYPE_AWARD	= "award";
    public const string BBITEM_TYPE_SHOWITEM= "showItemName";
    public const string BBITEM_TYPE_SHOWITEMQTY= "showItemQuantity";
	public const string BBITEM_TYPE_ROLL 	= "roll";
	public const string BBITEM_TYPE_EXTRA 	= "extra";
	/// <summary>
	/// Same text as BBGAMLKEY_SECTION.
	/// </summary>
	public const string BBITEM_TYPE_SECTION	= "section";
	public const string BBITEM_TYPE_SKILLCHECK 	= "skillcheck";
	public const string BBITEM_TYPE_COMBAT 	= "combat";
	public const string BBITEM_TYPE_HEALING 	= "healing";
	public const string BBITEM_TYPE_AILMENT 	= "ailment";
	public const string BBITEM_TYPE_PERK 	= "perk";
    public const string BBITEM_TYPE_CASH = "currency";
    public const string BBITEM_TYPE_ENEMY  = "enemy";
	public const string BBITEM_TYPE_BOOKMARK = "bookmark";
	public const string BBITEM_TYPE_ACHIEVEMENT = "achievement";
    public const string BBITEM_TYPE_IMAGE_ACHIEVEMENT = "imageAchievement";
	public const string BBITEM_TYPE_PLACED_BOOKMARK = "placedBookmark";
	
	public const string BBITEM_TYPE_BUFF 	= "buff";
	public const string BBITEM_TYPE_DEBUFF 	= "debuff";
	
	// game IDs for specials that the engine cares about
    public const string BBGAML_ITEM_ID_CHARACTER_CREATED = "CharacterFullyCreated"; // indicates character has been completely created & can start the game
    public const string BBGAML_ITEM_ID_CHARACTER_DEAD 		 = "BBCharacterIsDead";  // indicates the character has died
    public const string BBGAML_ITEM_ID_DIFFICULTY_NOVICE     = "DifficultyLevelNovice";
    public const string BBGAML_ITEM_ID_DIFFICULTY_BOOKWORM   = "DifficultyLevelBookworm";
    public const string BBGAML_ITEM_ID_DIFFICULTY_CLASSIC    = "DifficultyLevelClassic";
	
	// roll info keys for skill checks: Did the player pass the check?
	public const string BBROLL_SKILL_STATUS_KEY				 = "didPassSkillCheck";
	// roll info keys for combat: Did the player win the battle?
	public const string BBROLL_COMBAT_STATUS_KEY			 = "didWinCombat";
    
    // stringindex key of an image that is colourable
    public const string BB_COLORIMG_TAG = "_colour";
    
    /// <summary>
    /// The members have implicit values 0 to 4 in declaration order. Inserting or reordering
    /// members renumbers every member after that point.
    /// </summary>
    public enum BBDICE_COLOR {  
        BBDICE_COLOR_ORANGE,
        BBDICE_COLOR_GREEN,
        BBDICE_COLOR_BLUE,
        BBDICE_COLOR_RED,
        BBDICE_COLOR_BLACK
    }
}
