#region Imports
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
#endregion

/////////////////////////////////////////////////////////////////////////////
//
//  ConfigManager.cs
//
//  This is an attempt to create a more scalable way to load and use configuration info
//  the old config data structure was a PLIST file and it was functionally flat.
//  there are now a number of ways to configure the game. Specific assets, sections, and character property values
//
/////////////////////////////////////////////////////////////////////////////

public class ConfigManager : MonoBehaviour
{
    /// <summary>
    /// Marketplace picks the platform key when the app is neither iOS nor a desktop player; see
    /// platformConfigKey.
    /// </summary>
    public Marketplace market;
    public bool canUseBackButton;
    public bool allowCloudDownload;
    public bool cheatsOn;
    private static ConfigManager sharedInstance = null;
    /// <summary>
    /// Lazy singleton: the first access in play mode finds the scene's ConfigManager and loads the
    /// root config once. Outside play mode, or with no instance in the scene, it returns null, so
    /// static helpers that dereference instance will throw there.
    /// </summary>
    public static ConfigManager instance
    {
        get
        {
            if (sharedInstance == null)
            {
                if (!UnityEngine.Application.isPlaying)
                    return null;

                sharedInstance = UnityEngine.Object.FindObjectOfType(typeof(ConfigManager)) as ConfigManager;
                if (sharedInstance == null)
                {
                    Debug.Log("Could not locate a BBConfigManager object. You have to have exactly one BBConfigManager in the scene.");
                    return null;
                }

                sharedInstance.loadRootConfig();
            }

            return sharedInstance;
        }
    }

    /// <summary>
    /// Three layers: configuration holds root and game config files, bookConfig holds the current
    /// book's entries, and tempConfig mirrors bookConfig plus any temporary overrides. Lookups
    /// check tempConfig first and fall back to configuration.
    /// </summary>
    public Hashtable configuration = new Hashtable();
    public Hashtable tempConfig = new Hashtable();
    public Hashtable bookConfig = new Hashtable();
    /// <summary>
    /// Every key asked for by a lookup is recorded here so writeUsedConfigsToDisk can list which
    /// configs the code actually reads.
    /// </summary>
    public Hashtable usedConfigs = new Hashtable();
    public string externalFileCode = "00";
    bool didLoadRoot;
    public Vector2 inlineImageNativeSize;

    /// <summary>
    /// Defaults written into Tin.Data by InitConfigs only for keys the player has not already set.
    /// BBRandomizeSectionNumbersKey is overwritten from config before seeding.
    /// </summary>
    public Dictionary<string, object> StartupPrefs = new Dictionary<string, object>
    {
        { "enable_search", false },
        { "enable_adventuresheet", true },

        { "Turn Speed", "turnspeed_mid" },
        { "Big Initials", 1 },
        {"BBSkipIntro", 0},
        { "BBRandomizeSectionNumbersKey", 1},

        {"SFX", 1},
        {"SFX_volume", 1.00f },
        {"Music", 1},
        {"Music_volume", 1.00f },

        {"Quick Dice", 0},
        {"Quick Combat", 1},
        {"Cheat Mode", 0},

        { "BBShowBackButtons", 1},
        { "BBSkinMode", 0},
        { "sfx_ambience", "Tavern Tales" },

        { "freeread_back", true },
        { "freeread_choice", true },
        { "freeread_heal", true },

        { "book_read_status", "READ" },

        { "menu", "none" },
        { "splashscreen", "none" },

        { "skin_id", "ffclassic" },


        {"Fullscreen", true}
    };

    #region static methods
    public static bool Contains(string key)
    {
        return instance.configuration.ContainsKey(key);
    }

    /// <summary>
    /// Typed lookup. A tempConfig entry shadows configuration. A missing key gives default(T):
    /// false, 0 or null.
    /// </summary>
    public static T Get<T>(string key)
    {
        instance.usedConfigs[key] = key;

        Hashtable hashTable = instance.configuration;
        if (instance.tempConfig.Contains(key))
        {
            hashTable = instance.tempConfig;
        }

        if (hashTable == null)
        {
            return default(T);
        }

        if (!hashTable.Contains(key))
        {
            return default(T);
        }

        object value = hashTable[key];

        // A bool is true for a stored true, a number 1, or the exact strings "YES" or "true". Any
        // other string is false, so "Yes" or "1" as text reads as false.
        if (typeof(T) == typeof(bool))
        {
            if (value is bool) return (T)value;
            if (value.GetType() == typeof(int) || value.GetType() == typeof(double))
            {
                return (T)(object)(parseInt(value) == 1);
            }
            else return (T)(object)(value as string == "YES" || value as string == "true");
        }
        else if (typeof(T) == typeof(int) || typeof(T) == typeof(uint))
        {
            return (T)Convert.ChangeType(parseInt(value), typeof(T));
        }

        // Other types are cast directly and throw if the stored type differs. JSON numbers are not
        // converted to float or int here.
        return (T)(object)hashTable[key];

    }

    /// <summary>
    /// A crossPromoReviewURL, when present, replaces the platform link, for example reviewLink_ios.
    /// With neither present nothing opens.
    /// </summary>
    public static void openReviewLink()
    {
        string prefix = platformConfigKey();

        string reviewLinkString = instance.stringForKey("reviewLink_" + prefix);

        if (instance.stringForKey("crossPromoReviewURL") != null)
        {
            reviewLinkString = instance.stringForKey("crossPromoReviewURL");
        }

        if (reviewLinkString != null)
        {
            UnityEngine.Application.OpenURL(reviewLinkString);
            return;
        }

        //if the book config dictionary  doesn't have a specific link, just punt
        return;
    }

    /// <summary>
    /// Same precedence as openReviewLink: crossPromoURL wins over
    /// moreGamebooksLink_&lt;platform&gt;.
    /// </summary>
    public static void openMoreBooksLink()
    {
        string prefix = platformConfigKey();
        string moreGamebooksLinkString = instance.stringForKey("moreGamebooksLink_" + prefix);

        if (instance.stringForKey("crossPromoURL") != null)
        {
            moreGamebooksLinkString = instance.stringForKey("crossPromoURL");
        }

        if (moreGamebooksLinkString != null)
        {
            UnityEngine.Application.OpenURL(moreGamebooksLinkString);
            return;
        }

        //if the book config dictionary doens't have a specific link, just punt
        return;
    }

    /// <summary>
    /// Windows Store players count as desktop, as does the macOS editor. The Windows editor and
    /// Linux editor are not listed, so they fall through to the marketplace checks.
    /// </summary>
    public static bool isDesktop()
    {
        if (UnityEngine.Application.platform == RuntimePlatform.LinuxPlayer)
        {
            return true;
        }

        if (UnityEngine.Application.platform == RuntimePlatform.WSAPlayerARM)
        {
            return true;
        }

        if (UnityEngine.Application.platform == RuntimePlatform.WSAPlayerX64)
        {
            return true;
        }

        if (UnityEngine.Application.platform == RuntimePlatform.WSAPlayerX86)
        {
            return true;
        }

        if (UnityEngine.Application.platform == RuntimePlatform.OSXPlayer)
        {
            return true;
        }

        if (UnityEngine.Application.platform == RuntimePlatform.OSXEditor)
        {
            return true;
        }

        if (UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return true;
        }


        return false;

    }

    /// <summary>
    /// Order matters: iPhone is checked first, then desktop, and only then does the marketplace
    /// decide. Any unmatched case falls back to "ios".
    /// </summary>
    public static string platformConfigKey()
    {
        if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return "ios";
        }


        if (isDesktop())
        {
            return "desktop";
        }


        if (instance.market == Marketplace.AMAZON)
        {
            return "amazon";
        }

        if (instance.market == Marketplace.GOOGLEPLAY)
        {
            return "android";
        }

        if (instance.market == Marketplace.HUMBLE)
        {
            return "humble";
        }

        if (instance.market == Marketplace.STEAM)
        {
            return "steam";
        }

        return "ios";
    }

    /// <summary>
    /// Must run after configs are loaded, since it reads forceRandomSectionsOff and
    /// default_font_size_1 or default_font_size_2.
    /// </summary>
    public void InitConfigs()
    {
        StartupPrefs["BBRandomizeSectionNumbersKey"] = instance.boolForKey("forceRandomSectionsOff") ? 0 : 1 ;


        foreach (var item in StartupPrefs.Keys)
        {
            if (Tin.Data.HasKey(item)) continue;

            Tin.Data.Set(item, StartupPrefs[item]);

        }


        Mercury.MercuryCloud.SetLanguage(PlayerPrefs.GetString("au.com.privivel.language", "en"));

        // The adventure sheet is forced on every launch, overriding any stored player choice.
        Tin.Data.Set("enable_adventuresheet", true);

        //font size based on screen size
        if (!Tin.Data.HasKey("Font Size"))
        {
            // Screens wider than 1080 px use default_font_size_1, all others use
            // default_font_size_2. For example, a width of 1440 gives scale 1.33 and size 1, while
            // a width of 1080 gives scale 1.0 and size 2.
            float scale = Screen.width / 1080f;   
            Tin.Data.Set("Font Size", Get<int>("default_font_size_" + (scale > 1f ? 1 : 2)));
        }
    }

    public void changeLanguage(string languageKey)
    {
        PlayerPrefs.SetString("au.com.privivel.language", languageKey);
        Mercury.MercuryCloud.SetLanguage(languageKey);
    }

    #endregion


    /// <summary>
    /// Posts BBConfigDidUpdate only if something was actually removed, so clearing an empty book
    /// layer notifies no one.
    /// </summary>
    public void resetBookConfig()
    {
        bool hadItems = false;
        if (bookConfig.Count > 0)
        {
            hadItems = true;
        }

        bookConfig.Clear();

        if (hadItems)
        {
            if (BBNotificationServer.instance != null)
            {
                BBNotificationServer.instance.postNotification("BBConfigDidUpdate");
            }
        }

    }

    /// <summary>
    /// Clears overrides and then reapplies bookConfig, so book entries survive a temp reset. When
    /// there were items but the book layer is empty, it notifies and returns early. When tempConfig
    /// was already empty, addTempConfigEntries still runs and posts its own notification.
    /// </summary>
    public void resetTempConfig()
    {
        bool hadItems = false;
        if (tempConfig.Count > 0)
        {
            hadItems = true;
        }

        tempConfig.Clear();

        if (hadItems)
        {
            if (bookConfig.Count == 0)
            {
                if (BBNotificationServer.instance != null)
                {
                    BBNotificationServer.instance.postNotification("BBConfigDidUpdate");
                }

                return;
            }
        }

        addTempConfigEntries(bookConfig);

    }

    /// <summary>
    ///  this method is a debugging/content creator's tool. In the Builder UI a content creator can compare what configs
    /// they may already have set in the unityConfig points being used in the "config" section 
    /// and what the code might be seeking from the assets. They can then moderate their unity config documents to remove unused entries
    /// </summary>
    public void writeUsedConfigsToDisk()
    {
        string outputPath = BBSystemHelper.documentsDirectory() + "configsThatWereUsed.txt";
        BBSystemHelper.saveStringToFile(BBJSONParser.JsonEncode(usedConfigs, false), outputPath);
    }


    #region dictionary data solving methods

    /// <summary>
    /// This is called at initial book load; it adds the settings from the game-specific config.txt to the config data
    /// </summary>
    public void addGameConfigEntries(Hashtable newEntries)
    {
        // Later files overwrite earlier keys. Values are stored as decoded, with no type
        // conversion.
        foreach (string key in newEntries.Keys)
        {
            configuration[key] = newEntries[key];
        }

        if (BBNotificationServer.instance != null)
        {
            BBNotificationServer.instance.postNotification("BBConfigDidUpdate");
        }

    }

    public void addBookConfigEntry(string key, string configValue)
    {
        // Written to both layers so lookups see it at once and resetTempConfig can restore it.
        bookConfig[key] = configValue;
        tempConfig[key] = configValue;

        if (BBNotificationServer.instance != null)
        {
            BBNotificationServer.instance.postNotification("BBConfigDidUpdate");
        }

    }

    /// <summary>
    /// This adds a batch of settings from the BookConfigData (the config settings in the BuilderLite document's "config" area.
    /// </summary>
    public void addBookConfigEntries(Hashtable newEntries)
    {

        foreach (string key in newEntries.Keys)
        {
            bookConfig[key] = newEntries[key];
            tempConfig[key] = newEntries[key];
        }
        if (BBNotificationServer.instance != null)
        {
            BBNotificationServer.instance.postNotification("BBConfigDidUpdate");
        }
    }

    public void addTempConfigEntries(Hashtable newEntries)
    {

        foreach (string key in newEntries.Keys)
        {
            tempConfig[key] = newEntries[key];
        }
        if (BBNotificationServer.instance != null)
        {
            BBNotificationServer.instance.postNotification("BBConfigDidUpdate");
        }
    }

    public bool containsKey(string key)
    {
        if (configuration.Contains(key))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Splits on the first character of ",\"", which is a comma. A non-string value makes rawValue
    /// null and Split throws.
    /// </summary>
    public string[] stringArrayForKey(string key)
    {
        usedConfigs[key] = key;
        Hashtable hashTable = configuration;

        if (tempConfig.Contains(key))
        {
            hashTable = tempConfig;
        }

        if (hashTable == null)
        {
            return null;
        }

        if (!hashTable.Contains(key))
        {
            return null;
        }

        string rawValue = hashTable[key] as string;
        return rawValue.Split(",\""[0]);

    }

    public ArrayList arrayListForKey(string key)
    {
        usedConfigs[key] = key;
        Hashtable hashTable = configuration;

        if (tempConfig.Contains(key))
        {
            hashTable = tempConfig;
        }

        if (hashTable == null)
        {
            return null;
        }

        if (!hashTable.Contains(key))
        {
            return null;
        }

        // A value that is not an ArrayList returns null, the same as a missing key.
        return hashTable[key] as ArrayList;

    }

    public string stringForKey(string key)
    {
        usedConfigs[key] = key;
        Hashtable hashTable = configuration;

        if (tempConfig.Contains(key))
        {
            hashTable = tempConfig;
        }

        if (hashTable == null)
        {
            return null;
        }

        if (!hashTable.Contains(key))
        {
            return null;
        }

        // Non-string values, such as JSON numbers, come back as null.
        return hashTable[key] as string;
    }

    /// <summary>
    /// This method is specifically for the Atlas folder of control textures. You may have a file named vscrollbar_vheight.png
    /// but when this method is called with vscrollbar_vheight.png this will strip it down to "vscrollbar_vheight"
    /// </summary>
    public string atlasKeyForKey(string key)
    {
        usedConfigs[key] = key;
        string s = stringForKey(key);

        if (s == null)
        {
            return s;
        }

        //strip out the file extension
        int dotPosition = s.LastIndexOf('.');
        if (dotPosition < 0)
        {
            return s;
        }

        // Only the last extension is removed, so "a.b.png" becomes "a.b".
        return s.Substring(0, dotPosition);

    }

    public int intForKey(string key)
    {
        usedConfigs[key] = key;
        Hashtable hashTable = configuration;

        if (tempConfig.Contains(key))
        {
            hashTable = tempConfig;
        }

        if (hashTable == null)
        {
            return 0;
        }

        if (!hashTable.Contains(key))
        {
            return 0;
        }

        // JSON numbers decode as double and are truncated toward zero, so 2.9 becomes 2. String
        // values are parsed with the invariant culture, and anything unparsable gives 0.
        if (hashTable[key].GetType() == typeof(double))
        {
            double s = (double)hashTable[key];
            return (int)s;
        }

        return parseInt(hashTable[key] as string);

    }

    /// <summary>
    /// Accepts strings and boxed numbers; anything else yields 0. The invariant culture means "1.5"
    /// parses as 1.5 in every locale.
    /// </summary>
    public static float parseFloat(object raw)
    {
        float output = 0f;

        if (float.TryParse(Convert.ToString(raw, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out output))
        {
            return output;
        }

        return 0f;
    }

    /// <summary>
    /// Strings and boxed numbers parse. NumberStyles.Any rejects fractional values such as "2.5",
    /// which give 0.
    /// </summary>
    public static int parseInt(object raw)
    {
        int output = 0;

        if (int.TryParse(Convert.ToString(raw, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out output))
        {
            return output;
        }

        return 0;
    }

    public object objectForKey(string key)
    {
        usedConfigs[key] = key;
        Hashtable hashTable = configuration;

        if (tempConfig.Contains(key))
        {
            hashTable = tempConfig;
        }

        if (hashTable == null)
        {
            return null;
        }

        if (!hashTable.Contains(key))
        {
            return null;
        }

        return hashTable[key];
    }

    public float floatForKey(string key)
    {
        usedConfigs[key] = key;
        Hashtable hashTable = configuration;

        if (tempConfig.Contains(key))
        {
            hashTable = tempConfig;
        }

        if (hashTable == null)
        {
            return 0f;
        }

        if (!hashTable.Contains(key))
        {
            return 0f;
        }

        return parseFloat(hashTable[key]);

    }

    public Vector3 vector3ForKey(string key)
    {
        usedConfigs[key] = key;
        Hashtable hashTable = configuration;

        if (tempConfig.Contains(key))
        {
            hashTable = tempConfig;
        }

        if (hashTable == null)
        {
            return Vector3.zero;
        }

        // Expects "x,y,z". Fewer than three components throws an IndexOutOfRangeException.
        Vector3 componentVector = Vector3.zero;
        string s = hashTable[key] as string;
        if (s == null) return Vector3.zero;

        string[] components = s.Split(',');
        componentVector.x = parseFloat(components[0]);
        componentVector.y = parseFloat(components[1]);
        componentVector.z = parseFloat(components[2]);


        return componentVector;
    }

    /// <summary>
    /// Returns a Vector3 holding the Vector2 with z set to 0. Braces are stripped first, so "{3,4}"
    /// gives (3,4,0).
    /// </summary>
    public Vector3 vector2ForKey(string key)
    {
        usedConfigs[key] = key;
        Hashtable hashTable = configuration;

        if (tempConfig.Contains(key))
        {
            hashTable = tempConfig;
        }

        if (hashTable == null)
        {
            return Vector3.zero;
        }

        Vector2 componentVector = Vector2.zero;
        string s = hashTable[key] as string;
        if (s == null) return Vector3.zero;

        s = s.Trim('{', '}');
        string[] components = s.Split(',');
        componentVector.x = parseFloat(components[0]);
        componentVector.y = parseFloat(components[1]);

        return componentVector;
    }

    /// <summary>
    /// No null check: a null raw throws, and fewer than two components throws.
    /// </summary>
    public static Vector2 vector2FromString(string raw)
    {
        raw = raw.Trim('{', '}');
        string[] components = raw.Split(',');

        return new Vector2(parseFloat(components[0]), parseFloat(components[1]));
    }

    /// <summary>
    /// Values can be "fff,fff,fff" in acronym notation or 0.0 decimal notation.
    /// </summary>
    public Color colorForKey(string key)
    {
        usedConfigs[key] = key;
        Hashtable hashTable = configuration;

        if (tempConfig.Contains(key))
        {
            hashTable = tempConfig;
        }

        Color returnColor = Color.white;

        if (hashTable == null)
        {
            return returnColor;
        }

        string s = hashTable[key] as string;
        if (s == null) return returnColor;

        // At least three components are required or indexing throws.
        string[] components = s.Split(',');
        if (parseFloat(components[0]) > 1f)
        {
            returnColor.r = parseFloat(components[0]) / 255f;
        }
        else
        {
            returnColor.r = parseFloat(components[0]);
        }

        if (parseFloat(components[1]) > 1f)
        {
            returnColor.g = parseFloat(components[1]) / 255f;
        }
        else
        {
            returnColor.g = parseFloat(components[1]);
        }

        if (parseFloat(components[2]) > 1f)
        {
            returnColor.b = parseFloat(components[2]) / 255f;
        }
        else
        {
            returnColor.b = parseFloat(components[2]);
        }

        if (components.Length > 3)
        {
            if (parseFloat(components[3]) > 1f)
            {
                returnColor.a = parseFloat(components[3]) / 255f;
            }
            else
            {
                returnColor.a = parseFloat(components[3]);
            }
        }
        else
        {
            returnColor.a = 1f;
        }

        return returnColor;
    }

    /// <summary>
    /// True only for the exact string "YES", unlike Get&lt;bool&gt;, which also accepts "true" and
    /// int 1.
    /// </summary>
    public bool boolForKey(string key)
    {
        usedConfigs[key] = key;

        Hashtable hashTable = configuration;

        if (tempConfig.Contains(key))
        {
            hashTable = tempConfig;
        }

        if (hashTable == null)
        {
            return false;
        }

        string s = hashTable[key] as string;

        if (s == "YES")
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// create this method, and put a remove breakpoint here, if you need to trace a piece of config data you aren't able to trace from external callers
    /// </summary>
    public void dumpConfig()
    {
        foreach (string tempKeys in tempConfig.Keys)
        {
            print("TEMP:" + tempKeys + " -> " + tempConfig[tempKeys]);
        }

        foreach (string bookKeys in bookConfig.Keys)
        {
            print("BOOK:" + bookKeys + " -> " + bookConfig[bookKeys]);
        }

        foreach (string keys in configuration.Keys)
        {
            print(keys + " -> " + configuration[keys]);
        }

    }

    #endregion



    /// <summary>
    /// Merges a file into configuration; keys already present are overwritten.
    /// </summary>
    public void loadConfig(UnityEngine.TextAsset configFile)
    {
        Hashtable configData = (Hashtable)BBJSONParser.JsonDecode(configFile.text);
        if (configData == null) return;

        //loop through the array and add the configs from the txt asset
        foreach (string key in configData.Keys)
        {
            configuration[key] = configData[key];
        }
    }

    /// <summary>
    /// The didLoadRoot guard makes this run once. The flag is set before loading so a failure is
    /// not retried. Files named in unityConfigFiles load in order, and later files win on duplicate
    /// keys.
    /// </summary>
    public void loadRootConfig()
    {
        if (didLoadRoot)
        {
            return;
        }

        didLoadRoot = true;
        //load the core bundle based on the core config
        UnityEngine.TextAsset configFile = UnityEngine.Resources.Load("Config/UnityConfig") as UnityEngine.TextAsset;
        // This replaces the whole configuration table, discarding anything added before the root
        // load.
        configuration = (Hashtable)BBJSONParser.JsonDecode(configFile.text);

        //now loop through that document and load every single config document in its unityConfigFiles array
        ArrayList configsToLoad = configuration["unityConfigFiles"] as ArrayList;
        foreach (string configName in configsToLoad)
        {
            loadConfigWithName(configName);
        }
    }
    
    public void loadConfigWithName(string configName)
    {
        //load the root config but we have a couple of different sources for these text assets
        UnityEngine.TextAsset config = UnityEngine.Resources.Load("Config/" + configName) as UnityEngine.TextAsset;
        // A missing resource makes config null and this line throws.
        config.name = configName;
        loadConfigFromTextAsset(config);
    }
    
    public void loadConfigFromTextAsset(UnityEngine.TextAsset config)
    {
        //decode into a temporary hashtable
        Hashtable fileContentsAsHash = (Hashtable)BBJSONParser.JsonDecode(config.text);
        // A parse failure is logged and the file is skipped.
        if (fileContentsAsHash == null)
        {
            UnityEngine.Debug.Log(@"CANNOT PARSE JSON CONFIG " + config.name);
            return;
        }

        //merge that hash with the rest
        foreach (string key in fileContentsAsHash.Keys)
        {
            configuration[key] = fileContentsAsHash[key];
        }

    }

    /// <summary>
    /// Returns true when the record should be hidden. "title:2" hides unless the character has at
    /// least 2 of "title". "!title:2" hides when it has 2 or more. "none" never hides.
    /// </summary>
    public static bool checkFilter(Hashtable record)
    {
        UnityEngine.Debug.Log("USING OLD FILTERS");

        //the string i want to examine
        string sourceFilter = record["value"] as string;
        if (sourceFilter == "none")
        {
            return false;
        }

        //look for the negation token
        bool inverseCheck = false;

        if (sourceFilter.StartsWith("!"))
        {
            inverseCheck = true;
            // Removes every "!" in the string, not just the leading one.
            sourceFilter = sourceFilter.Replace("!", string.Empty);
        }

        string[] filterPieces = sourceFilter.Split(":"[0]);

        //default value if it was only a string like "title", you just want to know if you have this item at all
        int filterCheckValue = 1;

        //there are 2 pieces in a filter. filterPieces[0] is a string, filterPieces[1] is an integer. 
        if (filterPieces.Length > 1)
        {
            // A non-numeric threshold parses as 0, so "title:x" always passes the plain check.
            filterCheckValue = parseInt(filterPieces[1]);
        }

        //now in our mind, we have the inventory name (ie., "title") and a threshhold quantity (ie., 2). How many of "title" does the user have?
        int filterDynamicValue = BBGameController.instance.character.InventoryItemQuantity(filterPieces[0]);

        //print message window log with user comparison results
        UnityEngine.Debug.Log(sourceFilter + ": has " + filterDynamicValue + " against " + filterCheckValue);

        //compare the filter string's static value against the user's dynamic value
        if (inverseCheck)
        {
            if (filterDynamicValue < filterCheckValue)
            {
                //because a string was like  'title' or 'title:2'
                //in other words "don't show this actionline if the check returns true"
                return false;
            }

            return true;
        }

        //in other words, there is no negation token and you'll display the actionline if the game knows the user has that many
        else
        {
            if (filterDynamicValue >= filterCheckValue)
            {
                //because a string was like  'title' or 'title:2'
                //in other words "don't show this actionline if the check returns false"
                return false;
            }

            return true;
        }

    }
}
