/*
 * Runs a dice-based combat between the player's adventure sheet and the enemies listed on a
 * CombatLink, then writes the outcome back to the character. StartCombat either hands the link to
 * a DropController when the resolved tag matches, or resets the round counters, adds equipment
 * skill bonuses and starts EnemyEnter. From there the fight, luck and run buttons drive each
 * round: dice results flow through FinishRollRoutine, which fixes the attack totals, runs the
 * item, enemy and link hooks, and applies damage; ShowContinuePopup then advances the round and
 * checks win, lose and draw in that order. Counters, attack totals and linkItemSuffix live in
 * fields shared by callbacks, Invoke timers and coroutines. FinalTap closes every path, restoring
 * the reading UI and calling ApplyResultsToCharacter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Tin;
using Events = Tin.Events;

public class CombatController : MonoBehaviour {

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it points at the most recently awakened controller
    /// and is null after that one is destroyed.
    /// </summary>
    public static CombatController instance;
    /// <summary>
    /// Receives the whole combat when the resolved controller tag equals DROP_CONTROLLER_TAG; after
    /// that hand-off this controller does no further work for that link.
    /// </summary>
    public DropController dropController;

    /// <summary>
    /// Handle of the round coroutine that is running (roll finish, lucky or unlucky). Each starter
    /// stops the previous one first, so two round routines never change stats at the same time.
    /// </summary>
    private Coroutine CombatRoutine;

    public TweeningPanel combatBackgroundTween;
    public Transform playerStatsContainer;
    public Transform enemyStatsContainer;

    public AdventureSheet playerSheet;
    public EnemySheet enemySheet;
    public UIStat luckStat;
    /// <summary>
    /// Attack strengths from the latest roll. FinishRollRoutine copies them from enemySheet's
    /// totals, and special cases may adjust them. ShowContinuePopup, the luck routines and
    /// ShowSlash all branch on which is larger, and equal values mean neither side is hit.
    /// </summary>
    private int playerAttack;
    private int enemyAttack;
    /// <summary>
    /// Set to 1 when AdjustAttackPowerSpecialCases adds the extra point for a held
    /// WeaponSkillEffect.
    /// </summary>
    private int specialCaseSkillPowerAdjustment;

    public BBDiceThrower diceThrower;
    private BBMasterLayout masterLayout;
    private GameObject soundFX;

    List<UIStat> playerStats = new List<UIStat>();
    List<UIStat> enemyStats = new List<UIStat>();

    /// <summary>
    /// Taken from BBGameController at combat start. Its inventory supplies skill items, per-roll
    /// hooks and the final stamina and luck items.
    /// </summary>
    Character character;
    /// <summary>
    /// The link that started this combat. It supplies the enemy ID list, the record-level hooks,
    /// and the item picked up with linkItemSuffix at the end.
    /// </summary>
    CombatLink storyLink;
    /// <summary>
    /// Book record of the current enemy, replaced by SetEnemy. Its "name" fills popup placeholders,
    /// and its hook keys run alongside the item hooks.
    /// </summary>
    Hashtable enemyRecord;
    /// <summary>
    /// Read and then cleared by ShowEnemyHitContinue, so a block note is added to at most one hit
    /// message.
    /// </summary>
    bool emperorShieldDidBlock = false;

    public GameObject playerAttackContainer;
    public GameObject luckyContainer;
    public UnityEngine.UI.Text whipStatus;

    /// <summary>
    /// True when the resolved controller tag equals DEMON_COMBAT_TAG. It is recomputed on every
    /// StartCombat that is not handed to the drop controller.
    /// </summary>
    bool demonCombat = false;

    private const string DEMON_COMBAT_TAG = "HoHDemonCombatController";
    private const string DROP_CONTROLLER_TAG = "dropController";

    /// <summary>
    /// Outcome of the last luck test, set by the lucky and unlucky routines and read by
    /// ShowLuckStep2.
    /// </summary>
    bool playerLucky;
    public BBDieViewer playerDice1;
    public BBDieViewer playerDice2;
    public BBDieViewer enemyDice1;
    public BBDieViewer enemyDice2;

    public BBDieViewer whipDice;

    /// <summary>
    /// Dice totals written only by RollDidFinishWithHelmut; the regular roll path takes its totals
    /// from enemySheet instead.
    /// </summary>
    int playerRollTotal;
    int enemyRollTotal;
    /// <summary>
    /// ID at storyLink.enemies[enemyIndex]. It names the "roll" items picked up on enemy hits and
    /// the saved stamina item for an enemy left alive.
    /// </summary>
    string enemyID;
    public TweenItemColor enemySlash;
    public TweenItemColor playerSlash;
    public TweenItemColor whipSlash;
    /// <summary>
    /// Position in storyLink.enemies. CheckWin advances it until it reaches Count - 1.
    /// </summary>
    int enemyIndex = 0;

    /// <summary>
    /// roundCount drives the round-based config key, the escape-round gate and the max-round draw.
    /// enemyHit counts damage rolls against the enemy and playerHit counts damage rolls against the
    /// player, including hits that get blocked.
    /// </summary>
    int roundCount = 0;
    int enemyHit = 0;
    int playerHit = 0;

    /// <summary>
    /// Streak counters: a hit on one side increments its own counter and zeroes the other.
    /// CheckDraw compares them with drawOnConsecutiveHits and drawOnConsecutiveDamage.
    /// </summary>
    int enemy_consecutivehits = 0;
    int player_consecutivehits = 0;

    /// <summary>
    /// When true, ShowContinuePopup takes the clumsy branch before comparing attacks.
    /// AddClumsyButton sets it, a clumsy check roll of 1 sets it, and ShowClumsyHitContinue clears
    /// it.
    /// </summary>
    bool playerClumsy = false;

    bool playerHasSog = false;

    /// <summary>
    /// True from the end of EnemyEnter until FinalTap.
    /// </summary>
    public bool inCombat = false;
    /// <summary>
    /// When set, UpdateStatValue ignores player stamina changes, and FinishRollRoutine counts every
    /// roll, ties and lost rolls included, as a player win.
    /// </summary>
    public bool playerNeverDie = false;

    public CombatButtonsMenu CombatButtons;

    /// <summary>
    /// Combat_UI is the UI that ShowSlash and the luck routines draw on. SetCombatUI points it at
    /// the portrait variant.
    /// </summary>
    [SerializeField] public CombatUI Combat_UI;
    [SerializeField] public CombatUI CombatUI_Portrait;
    [SerializeField] public CombatUI CombatUI_Landscape;

    public Color luckDieColor = Color.gray;
    public Color playerDieColor = Color.gray;
    public Color enemyDieColor = Color.gray;
    public Color whipDieColor = Color.gray;

    public float diceScaleFactor = 0.5f;

    public Color LuckyColor;
    public Color UnluckyColor;
    public Color WinAttackColor;
    public Color DefaultAttackColor;

    /// <summary>
    /// Chooses which link item ApplyResultsToCharacter picks up: "WIN", "LOSE", "DRAW" or "ESCAPE".
    /// It is not reset in StartCombat, so it keeps its last value until one of the end paths
    /// overwrites it.
    /// </summary>
    string linkItemSuffix = "WIN";
    bool whipDidHit = false;

    public void Awake() {
        instance = this;
    }

    public void OnDestroy() {
        // Clearing the static reference keeps callers from reaching a destroyed component.
        instance = null;
    }

    // Use this for initialization
    public void Start () {
        // The scene lookups in lateLoad are deferred to the notification server's late-load pass
        // instead of being done in Start.
        BBNotificationServer.instance.registerForLateLoad(gameObject);
    }

    public void lateLoad () {

        // Only looks the object up when none is assigned, so a reference set in the inspector is
        // kept.
        if (soundFX == null) {
            soundFX = GameObject.Find("SoundFX");
        }

        // Both references are fetched on every late load; the null checks below only log the
        // missing piece and stop there.
        diceThrower = GameObject.Find("DiceThrower").GetComponent<BBDiceThrower>();
        masterLayout = GameObject.FindGameObjectWithTag("masterLayout").GetComponent<BBMasterLayout>();

        if (diceThrower == null) {
            Debug.Log("CANNOT FIND DiceThrower!!");
            return;
        }

        if (masterLayout == null) {
            Debug.Log("CANNOT FIND masterLayout!!");
            return;
        }
    }

    public void SetCombatUI(DeviceOrientation o) {

        Debug.Log("Setting combat ui to "+o);
        
        // Only portrait orientations do anything here; any other value logs the message and leaves
        // the current UI in place.
        if (o == DeviceOrientation.Portrait || o == DeviceOrientation.PortraitUpsideDown) {
            CombatUI_Landscape.Hide();
            CombatUI_Portrait.Show();
            Combat_UI = CombatUI_Portrait;

            SetupStats();
        }
    }

    public void UpdateLabels () {
    }

    public void ResetDice () {
    }
    void SetupStats () {
        character = BBGameController.instance.character;
        StatConfig[] stats = BBGameController.instance.book.bookData.Stats.combatStats;
    }

    void CreateStat(StatConfig config, Transform container, List<UIStat> list) {
        // A config without a prefab produces no UI stat and is not added to the list.
        if (!config.prefab) {
            return;
        }

        // The instance is parented under the container and then forced to unit local scale, so the
        // prefab's own scale does not carry over into the layout.
        GameObject statObject = GameObject.Instantiate(config.prefab, container);
        statObject.transform.localScale = Vector3.one;
        UIStat stat = statObject.GetComponent<UIStat>();
        stat.Setup(config);
        list.Add(stat);
    }

    void SetupPlayerStats(Character character) {
        foreach(UIStat stat in playerStats) {
            // Each stat's inventoryKey is a config key. The string it maps to is the inventory ID
            // whose quantity becomes the stat's value.
            stat.value = character.InventoryItemQuantity(ConfigManager.instance.stringForKey(stat.inventoryKey));
        }
    }

    public void SetEnemy (int enemyIndex) {
        // The index must be within storyLink.enemies; CheckWin only advances while another enemy
        // remains after the current one.
        enemyID = storyLink.enemies[enemyIndex] as string;
        enemyRecord = BBGameController.instance.book.gameObjectWithID(enemyID);

        enemySheet.Setup(enemyRecord);
    }

    void UpdateStatValue(StatType type, int value, List<UIStat> stats) {

        // stats is compared by reference, so this guard applies only when the player's own list is
        // passed in and playerNeverDie is set.
        if (type == StatType.Stamina && stats == playerStats && playerNeverDie) {
            return;
        }

        // Adds the delta to every stat of the matching type and clamps at zero. For example, a
        // value of 3 with a delta of -5 ends at 0, not -2.
        foreach(UIStat stat in stats) {
            if (stat.statType == type) {
                stat.value = stat.value + value;
                if (stat.value < 0) {
                    stat.value = 0;
                }
            }
        }
    }

    /// <summary>
    /// Overwrites every stat of the matching type with no clamping, unlike UpdateStatValue.
    /// </summary>
    void SetStatValue (StatType type, int value, List<UIStat> stats) {
        foreach(UIStat stat in stats) {
            if (stat.statType == type) {
                stat.value = value;
            }
        }
    }


    public void SetAttackValue(string targ, int num) {
        // Only "player" and "enemy" are recognised; any other target is ignored. The value holds
        // until the next FinishRollRoutine overwrites both totals.
        switch (targ) {
            case "player":
                playerAttack = num;
                break;
            case "enemy":
                enemyAttack = num;
                break;
            default:
                break;
        }
    }

    public void AddAttackValue(string targ, int num) {
        // Adds to the current total instead of replacing it. For example, a playerAttack of 18
        // with num 2 becomes 20; other targets are ignored.
        switch (targ) {
            case "player":
                playerAttack = playerAttack + num;
                break;
            case "enemy":
                enemyAttack = enemyAttack + num;
                break;
            default:
                break;
        }
    }

    public void StartCombat(CombatLink theLink) {

        
        // The crossfade, the scenario switch and the hidden overflow group all happen before the
        // drop-controller check, so they apply to both combat paths.
        BBNotificationServer.instance.postNotification("BBCrossfadeToCombat");
        BBGameController.CurrentScenario = "combat";
        
        playerSheet.OverflowGroup.gameObject.SetActive(false);
        string combatControllerTag = string.Empty;

        // Tag precedence: the link record's "combatControllerTag" overrides the global config, and
        // with neither set the tag stays empty and regular combat runs.
        if (ConfigManager.instance.stringForKey("combatControllerTag") != null) {
            combatControllerTag = ConfigManager.instance.stringForKey("combatControllerTag");
        }

        if (theLink.record["combatControllerTag"] != null) {
        	combatControllerTag = theLink.record["combatControllerTag"] as string;
        }
            
        // The drop-controller path returns before storyLink, character and the counters are
        // touched, so this controller keeps its values from any earlier combat.
        if (combatControllerTag.Equals(DROP_CONTROLLER_TAG)) {
            dropController.StartCombat(theLink);
            return;
        }

        demonCombat = combatControllerTag.Equals(DEMON_COMBAT_TAG);

    	storyLink = theLink;

        character = BBGameController.instance.character;

        BBNotificationServer.instance.postNotification("BBDisableNavButtons");
        BBNotificationServer.instance.postNotification("BBCharacterDidUpdate");

        int playerSkillPoints = 0;
        // "equipment_Combat" is a comma-separated list of slots. For each slot the best Skill item
        // adds either its stats["Skill"] world value or, failing that, its statValue when statID
        // is "Skill". For example, slots giving 2 and 1 add 3 before the two config offsets.
        string[] equipmentItems =ConfigManager.Get<string>("equipment_Combat").Split(',');

        foreach(string equipment in equipmentItems){
            BBInventoryItem equipmentItem = character.bestStatOfType(equipment,"Skill");
            if(equipmentItem != null){
                if (equipmentItem.stats != null && equipmentItem.stats.ContainsKey("Skill")){
                    playerSkillPoints = playerSkillPoints + Mercury.MercuryFilter.IntFromWorldValue(equipmentItem.stats["Skill"]);
                }
                else if (equipmentItem.statID == "Skill"){
                    playerSkillPoints = playerSkillPoints + equipmentItem.statValue;
                }
            }
        }

        playerSkillPoints = playerSkillPoints + ConfigManager.Get<int>("ffplayer skill offset");
        playerSkillPoints = playerSkillPoints + ConfigManager.Get<int>("playerOnAttackMod");

        // This adds to tempstat and does not replace it. FinalTap sets it back to zero, and each
        // round-based config update recomputes it.
        playerSheet["skill"].tempstat += playerSkillPoints;

        // Per-combat counters start from zero so that CheckDraw, CheckLose and the escape gate
        // only see this fight.
        enemyIndex = 0;
        roundCount = 0;
        enemyHit = 0;
        playerHit = 0;

        enemy_consecutivehits = 0;
        player_consecutivehits = 0;

        ResetDice();

		// The adventure sheet stays disabled until FinalTap sets this flag back to true.
		Data.Set("enable_adventuresheet", false);
        StartCoroutine(EnemyEnter());
    }

    IEnumerator EnemyEnter() {
        // Menus stay locked for the whole entry sequence and are unlocked only after the buttons
        // are set up at the end.
        ActionControl.LockMenus = true;

        combatBackgroundTween.visible = true;

		// The adventure sheet is opened through the event dispatcher if it is hidden. Its tweener
		// is then disabled so that the sheet stays put for the fight, and FinalTap re-enables it.
		if (!playerSheet.tweener.visible) {
			Events.EventDispatcher.Post(Events.EventFlag.Book.ViewAdventureSheet);
        }

        playerSheet.tweener.enabled = false;

        // Free-read choice and back navigation are switched off, and UpdateConfigs is posted so
        // that listeners pick up the new flags.
        Data.Set("freeread_choice", false);
		Data.Set("freeread_back", false);
        Events.EventDispatcher.Post(Events.EventFlag.Global.UpdateConfigs);

        // A visible enemy sheet means a previous enemy is on screen (for example when
        // ShowNextEnemy runs), so its die animation finishes before the record is swapped.
        if (enemySheet.tweener.visible) {
        	yield return StartCoroutine(enemySheet.DieAnimation());
        }
        SetEnemy(enemyIndex);
        yield return new WaitForSeconds(FF.ConfigMaster.GameSpeed * 0.5f);
        enemySheet.tweener.visible = true;

        // One frame after the sheet is shown, inCombat is set and the starting buttons appear.
        yield return null;
        inCombat = true;

        ShowStartingPopup();
        enemySheet.ResetButtonUI();
        ActionControl.LockMenus = false;
    }

    public void ShowStartingPopup() {
        string continueText = ConfigManager.instance.stringForKey("ff combat intro");
        enemySheet.Description.text = continueText;

        AddAttackButton();
        // The luck button starts off because there is no roll yet for a luck test to modify.
        AddLuckButton(false);
        AddEscapeButton();
    }

    public void ShowNextEnemy() {
        // The old name is read before the index moves and the new name after SetEnemy, so the
        // next-enemy text can contain both.
        string enemy1Name = enemyRecord["name"] as string;

        enemyIndex++;
        SetEnemy(enemyIndex);
        // EnemyEnter runs SetEnemy again for the same index once any die animation for the old
        // enemy finishes.
        StartCoroutine(EnemyEnter());

        string enemy2Name = enemyRecord["name"] as string;

        string continueText = ConfigManager.instance.stringForKey("ff combat next enemy");

        continueText = continueText.Replace("<name1>", enemy1Name).Replace("<name2>", enemy2Name);

        PopupPanel.PopupSingleButton(continueText, "OK", delegate() {
            PopupPanel.instance.Hide();
        });

        // The luck button is not touched here, so it stays as the last round left it.
        AddAttackButton();
        AddEscapeButton();

        PopupPanel.instance.ShowPopup();
    }

    public void ShowContinuePopup() {
        // Called once per regular roll. It advances the round before anything else, so round-based
        // config and the max-round draw see the new count.
        diceThrower.reset();

        roundCount++;

        CheckForRoundBasedConfigUpdate();

        // Order matters: a win is checked before a loss, so a round that leaves the enemy's
        // stamina at 0 ends as a win or a next-enemy step even if the player's stamina is also 0.
        if (CheckWin()) {
            return;
        }

        if (CheckLose()) {
            return;
        }

        if (CheckDraw()) {
            return;
        }

        // A pending clumsy state outranks the attack comparison. Each hit branch re-enables
        // attack, escape and luck, with luck on only when the luck stat is above 0.
        if (playerClumsy) {
            ShowClumsyHitContinue();
            enemySheet.SetDescription(ConfigManager.Get<string>("ff combat choose action"));
            enemySheet.ResetButtonUI();
        }
        else if (playerAttack > enemyAttack) {
            ShowPlayerHitContinue();
            enemySheet.SetDescription(ConfigManager.Get<string>("ff combat choose action"));
            enemySheet.ResetButtonUI();
        }
        else if (enemyAttack > playerAttack) {
            ShowEnemyHitContinue();
            enemySheet.SetDescription(ConfigManager.Get<string>("ff combat choose action"));
            enemySheet.ResetButtonUI();
        }
        else {
            string continueText = ConfigManager.instance.stringForKey("ff combat miss");
            enemySheet.SetDescription(ConfigManager.Get<string>("ff combat choose action"));
            enemySheet.ResetButtonUI();
            AddAttackButton();
            AddEscapeButton();
        }
    }

    public void CheckForRoundBasedConfigUpdate () {
        // The key is built from the round number; for example, round 3 looks up "ffcombat config
        // update round 3". A missing key leaves the skill bonus from StartCombat and the enemy's
        // skill unchanged.
        string roundConfig = "ffcombat config update round " + roundCount;
        string jsonString = ConfigManager.instance.stringForKey(roundConfig);
        if (jsonString == null) {
            return;
        }

        // The JSON object is added as temporary config entries, so the skill recomputation below
        // reads values that may have changed this round.
        Hashtable hash = (Hashtable)BBJSONParser.JsonDecode(jsonString);
        ConfigManager.instance.addTempConfigEntries(hash);

        int playerSkillPoints = 0;
        string[] equipmentItems =ConfigManager.Get<string>("equipment_Combat").Split(',');

        foreach(string equipment in equipmentItems){
            BBInventoryItem equipmentItem = character.bestStatOfType(equipment,"Skill");
            if(equipmentItem != null){
                if (equipmentItem.stats != null && equipmentItem.stats.ContainsKey("Skill")){
                    playerSkillPoints = playerSkillPoints + Mercury.MercuryFilter.IntFromWorldValue(equipmentItem.stats["Skill"]);
                }
                else if (equipmentItem.statID == "Skill"){
                    playerSkillPoints = playerSkillPoints + equipmentItem.statValue;
                }
            }
        }

        playerSkillPoints = playerSkillPoints + ConfigManager.instance.intForKey("ffplayer skill offset");
        playerSkillPoints = playerSkillPoints + ConfigManager.instance.intForKey("playerOnAttackMod");

        // This replaces the bonus added at the start of combat, as the enemy's below is replaced.
        playerSheet["skill"].tempstat = playerSkillPoints;

        // The enemy's added skill is rebuilt as the record's attackValue plus the "ffenemy skill
        // offset" config value, replacing any earlier value.
        enemySheet["skill"].addedvalue = BBSystemHelper.intFromHashObject(enemyRecord["attackValue"]) + ConfigManager.instance.intForKey("ffenemy skill offset");
    }

    public void CombatEscape() {
        // Escape costs "ffenemy damage" stamina at once, written straight to the sheet. It does
        // not touch playerHit, so a hit-count lose rule does not count it.
        diceThrower.reset();
        enemySheet.SetDescription("Trying to escape!");
        int enemyDamage = ConfigManager.instance.intForKey("ffenemy damage");
        playerSheet["stamina"].stat += -enemyDamage;
        UpdateLabels();

        enemySheet.ShowSlash(false);
        // Invoke finds methods by name, so CombatEscapeStep0 and CombatEscapeStep1 must keep those
        // exact names.
        Invoke("CombatEscapeStep0", 0.45f);
    }

    public void CombatEscapeStep0() {
        int enemyDamage = ConfigManager.instance.intForKey("ffenemy damage");
        string loseString = enemyDamage.ToString();
        string continueText = ConfigManager.instance.stringForKey("ff combat run");
        continueText = continueText.Replace("<insert>", loseString);
        continueText = continueText.Replace("<name>", enemyRecord["name"] as string);

        PopupPanel.instance.SetPopupContents(continueText);
        // The ESCAPE result is set before CheckLose, so an escape that drops stamina to 0 is
        // turned into a LOSE result and its popup.
        linkItemSuffix = "ESCAPE";

        if (CheckLose()) {
            return;
        }
        Invoke ("CombatEscapeStep1", 0.50f);
    }

    public void CombatEscapeStep1() {
        PopupPanel.instance.buttonCount = 1;
        PopupPanel.instance.SetButtonLabel(0, ConfigManager.instance.stringForKey("ff combat run ok"));
        // Escape always ends through FinalTap, which applies the ESCAPE link item.
        PopupPanel.instance.SetButtonAction(0, FinalTap);
        PopupPanel.instance.ShowPopup();
    }

    public bool CheckLose () {

        // There are two lose modes. With the damage rule on, the player loses once playerHit
        // reaches "ffcombat player hit count max"; for example, with a max of 2 and one hit so far
        // the check returns false. A max of 0 or less loses at the first check. With the rule off,
        // the player loses when stamina is 0 or lower.
        if (ConfigManager.instance.boolForKey("ffcombat lose when player is damaged")) {
            int hitCountMax = ConfigManager.instance.intForKey("ffcombat player hit count max");
            if (playerHit < hitCountMax) {
                return false;
            }
        }
        else if (playerSheet["stamina"].stat > 0) {
            return false;
        }

        linkItemSuffix = "LOSE";

        BBNotificationServer.instance.postNotification("BBCrossfadeToBackground");

        string loseText = ConfigManager.instance.stringForKey("ff combat lose");

        string okText = ConfigManager.instance.stringForKey("ff combat lose ok");

        PopupPanel.PopupSingleButton(loseText, okText, FinalTap);

        return true;
    }

    public bool CheckWin () {
        // Any enemy stamina above 0 means no win yet, whatever the player's state.
        if (enemySheet["stamina"].stat > 0) {
            return false;
        }

        linkItemSuffix = "WIN";

        // For example, with three enemies, indexes 0 and 1 move on to the next enemy and index 2
        // goes on to the final result. Returning true stops ShowContinuePopup from also checking
        // lose or draw.
        if (enemyIndex < storyLink.enemies.Count - 1) {
            ShowNextEnemy();
            return true;
        }

        // Even when the last enemy falls, this rule turns the win into a draw if the player has
        // taken at least the configured number of hits; a max of 0 or less switches the rule off
        // here.
        if(ConfigManager.instance.boolForKey("ffcombat draw post combat player is damaged")) {
            int hitCountMax = ConfigManager.instance.intForKey("ffcombat player hit count max");
            if (hitCountMax > 0) {
                if (playerHit >= hitCountMax && enemySheet["stamina"].stat <= 0) {
                    ShowDraw();
                    return true;
                }
            }
        }

        BBNotificationServer.instance.postNotification("BBCrossfadeToNothing");
        BBGameController.instance.SoundFX.QueueMusicCrossfade("victory");

        string winText = ConfigManager.instance.stringForKey("ff combat win");
        string okText = ConfigManager.instance.stringForKey("ff combat win ok");
        
        PopupPanel.PopupSingleButton(winText, okText, FinalTap);

        // The die animation starts alongside the win popup rather than before it.
        StartCoroutine(enemySheet.DieAnimation());

        return true;
    }

    public bool CheckDraw () {

        // Each numeric rule is switched off by a config value of 0 or less, and the first rule
        // that matches ends the combat as a draw.
        int maxRounds = ConfigManager.instance.intForKey("ffcombat max round count");
        if (maxRounds > 0) {
            if (roundCount >= maxRounds) {
                ShowDraw();
                return true;
            }
        }

        int minimumHealthToContinue = ConfigManager.instance.intForKey("ffcombat min enemy life");
        // Draws once the enemy's stamina is at or below the configured floor; for example, a floor
        // of 2 draws when the enemy reaches 2.
        if (minimumHealthToContinue > 0) {
            if (enemySheet["stamina"].stat <= minimumHealthToContinue) {
                ShowDraw();
                return true;
            }
        }

        int minimumPlayerHealthToContinue = ConfigManager.instance.intForKey("ffcombat min player life");
        if (minimumPlayerHealthToContinue > 0) {
            if (playerSheet["stamina"].stat <= minimumPlayerHealthToContinue) {
                ShowDraw();
                return true;
            }
        }

        // drawOnConsecutiveHits is compared with enemy_consecutivehits, the streak of rolls that
        // damaged the enemy; for example, 3 draws on the third such roll in a row.
        int consecutiveEnemyHits = ConfigManager.Get<int>("drawOnConsecutiveHits");
        if (consecutiveEnemyHits > 0) {
            if (consecutiveEnemyHits <= enemy_consecutivehits) {
                ShowDraw();
                return true;
            }
        }

        // drawOnConsecutiveDamage is compared with player_consecutivehits, the streak of rolls
        // that damaged the player.
        int consecutivePlayerHits = ConfigManager.Get<int>("drawOnConsecutiveDamage");
        if (consecutivePlayerHits > 0) {
            if (consecutivePlayerHits <= player_consecutivehits) {
                ShowDraw();
                return true;
            }
        }

        // The two boolean rules below have no positive-max guard, so with a max of 0 they draw as
        // soon as they are enabled.
        if(ConfigManager.instance.boolForKey("ffcombat draw post combat player is damaged")) {
            int hitCountMax = ConfigManager.instance.intForKey("ffcombat player hit count max");
            if (playerHit >= hitCountMax && enemySheet["stamina"].stat <= 0) {
                ShowDraw();
                return true;
            }
        }

        if(ConfigManager.instance.boolForKey("ffcombat draw when player is damaged")) {
            int hitCountMax = ConfigManager.instance.intForKey("ffcombat player hit count max");
            if (playerHit >= hitCountMax) {
                ShowDraw();
                return true;
            }
        }

        if(ConfigManager.instance.boolForKey("ffcombat draw when enemy is damaged")) {
            int hitCountMax = ConfigManager.instance.intForKey("ffcombat enemy hit count max");
            if (enemyHit >= hitCountMax) {
                ShowDraw();
                return true;
            }
        }


        return false;
    }

    public void ShowDraw () {
        // Every draw rule ends here, and FinalTap later picks up the link's DRAW item.
        linkItemSuffix = "DRAW";

        BBNotificationServer.instance.postNotification("BBCrossfadeToBackground");

        string drawText = ConfigManager.instance.stringForKey("ff combat draw");
        string okText = ConfigManager.instance.stringForKey("ff combat draw ok");
        
        PopupPanel.PopupSingleButton(drawText, okText, FinalTap);
    }

    public void ShowPlayerHitContinue () {

        string hitString = "ff combat do damage";

        AddAttackButton();
        AddEscapeButton();
        AddLuckButton();
    }

    /// <summary>
    /// Clearing the flag makes the next ShowContinuePopup go back to comparing attacks.
    /// </summary>
    public void ShowClumsyHitContinue () {
        playerClumsy = false; 

        string hitString = "ff combat take damage";
        string continueText = ConfigManager.instance.stringForKey(hitString).
                        Replace("<insert>", enemyRecord["name"] as string);

        // Picks up one of an item of type "roll" whose ID and name are the enemy ID, the same as
        // ShowEnemyHitContinue does.
        BBInventoryItem rollItem = new BBInventoryItem(enemyID, "roll", enemyID, 1, 0);
        BBGameController.instance.character.pickupItem(rollItem);

        AddAttackButton();
        AddEscapeButton();
        AddLuckButton();
    }



    public void ShowEnemyHitContinue () {

        string hitString = "ff combat take damage";
        string continueText = ConfigManager.instance.stringForKey(hitString).
                        Replace("<insert>", enemyRecord["name"] as string);
        continueText += " (2 dmg)";


        // The shield note is added only once and the flag is cleared straight away.
        if (emperorShieldDidBlock) {
            continueText += " " + ConfigManager.instance.stringForKey("fod emperor shield did block");
        }

        emperorShieldDidBlock = false;

        BBInventoryItem rollItem = new BBInventoryItem(enemyID, "roll", enemyID, 1, 0);

        BBGameController.instance.character.pickupItem(rollItem);

        AddAttackButton();
        AddEscapeButton();
        AddLuckButton();
    }

    

    /// <summary>
    /// These single-button popups reuse button 0 of the shared PopupPanel, replacing both its label
    /// and its action.
    /// </summary>
    public void AddHelmutHitButton () {
        PopupPanel.instance.buttonCount = 1;
        PopupPanel.instance.SetButtonLabel(0, ConfigManager.instance.stringForKey("helmut attack button"));
        PopupPanel.instance.SetButtonAction(0, PlayerHelmutAction);
    }

    public void AddClumsyCheckButton () {
        PopupPanel.instance.buttonCount = 1;
        PopupPanel.instance.SetButtonLabel(0, ConfigManager.instance.stringForKey("clumsy check button"));
        PopupPanel.instance.SetButtonAction(0, PlayerClumsyCheckAction);
    }

    public void AddClumsyButton () {
        // The flag is set before the button is wired up, so ShowContinuePopup takes the clumsy
        // branch after the forced roll.
        playerClumsy = true;
        PopupPanel.instance.buttonCount = 1;
        PopupPanel.instance.SetButtonLabel(0, ConfigManager.instance.stringForKey("clumsy attack button"));
        PopupPanel.instance.SetButtonAction(0, PlayerClumsyAction);
    }

    public void AddAttackButton(bool? active = null) {
        // With no argument the fight button is enabled; an explicit true or false always wins.
        CombatButtons.SetButtonActive("fight", active ?? true);
    }

    public void AddLuckButton(bool? active = null) {
        // With no argument the luck button follows the luck stat, enabled only when it is above 0.
        CombatButtons.SetButtonActive("luck", active ?? playerSheet["luck"].stat > 0);
    }

    public void AddEscapeButton(bool? active = null) {
        // An explicit argument wins in every branch, so AddEscapeButton(false) always disables the
        // button and AddEscapeButton(true) always enables it.
        if(ConfigManager.instance.boolForKey("allowCombatEscape") == false) {
            CombatButtons.SetButtonActive("run", active ?? false);
            return;
        }

        int escapeRound = ConfigManager.instance.intForKey("ffcombat escape round");
        // Escape is gated until the configured round; for example, with an escape round of 3,
        // roundCount 1 keeps the button off and roundCount 3 turns it on. A value of 0 or less
        // removes the gate.
        if (escapeRound > 0 && roundCount < escapeRound) {
            CombatButtons.SetButtonActive("run", active ?? false);
            return;
        }

        CombatButtons.SetButtonActive("run", active ?? true);
    }

    public void CombatLuck () {
        ResetDice();

        enemySheet.ResetAllUI();
        enemySheet.SetDescription("Rolling...");

        // With Quick Dice set to 1 the two values are generated and the finish handler runs at
        // once, without the dice thrower.
        if (Data.Get<int>("Quick Dice", 0) == 1) {
            LuckDidFinishWithValues(RollLink.RandomDiceValues(2));
            return;
        }

        // Otherwise the thrower calls LuckDidFinishWithValues once its two dice come to rest.
        diceThrower.rollDelegate = gameObject;
        diceThrower.rollAction = LuckDidFinishWithValues;
        diceThrower.throwDice(2, luckDieColor);
    }


    public void PlayerClumsyCheckAction () {
        ResetDice();

        playerDice1.setDieColor(luckDieColor);
        playerDice2.setDieColor(luckDieColor);

        // The clumsy check uses a single die; in ClumsyDidFinishWithValues a value of 1 makes the
        // player clumsy.
        if (Data.Get<int>("Quick Dice", 0) == 1) {
            ClumsyDidFinishWithValues(RollLink.RandomDiceValues(1));
            return;
        }

        diceThrower.rollDelegate = gameObject;
        diceThrower.rollAction = ClumsyDidFinishWithValues;
        diceThrower.setDiceColor(luckDieColor, 0);
        diceThrower.throwDice(1);
    }

    public void PlayerHelmutAction () {
        ResetDice();

        diceThrower.setDiceColor(playerDieColor, 0);
        diceThrower.setDiceColor(playerDieColor, 1);

        diceThrower.setDiceColor(enemyDieColor, 2);
        diceThrower.setDiceColor(enemyDieColor, 3);

        // The rolled values are fixed and no dice are thrown: 6 and 6 for the player's slots and 1
        // and 1 for the enemy's, passed straight to RollDidFinishWithHelmut.
        ArrayList rolledValues = new ArrayList();
        rolledValues.Add(6);
        rolledValues.Add(6);

        rolledValues.Add(1);
        rolledValues.Add(1);

        RollDidFinishWithHelmut(rolledValues);
    }

    public void PlayerClumsyAction () {
        ResetDice();

        diceThrower.setDiceColor(playerDieColor, 0);
        diceThrower.setDiceColor(playerDieColor, 1);

        diceThrower.setDiceColor(enemyDieColor, 2);
        diceThrower.setDiceColor(enemyDieColor, 3);

        // The forced clumsy roll gives the player 1 and 1 and the enemy 6 and 6, and goes through
        // the regular FinishRollRoutine path.
        ArrayList rolledValues = new ArrayList();
        rolledValues.Add(1);
        rolledValues.Add(1);

        rolledValues.Add(6);
        rolledValues.Add(6);

        RollDidFinishWithValues(rolledValues);
    }

    public void PlayerAttackAction () {
        // All three buttons are switched off before rolling, so no second action can start while
        // this roll resolves.
        AddAttackButton(false);
        AddLuckButton(false);
        AddEscapeButton(false);

        ResetDice();
        UpdateLabels();

        if (Data.Get<int>("Quick Dice", 0) == 1) {
            RollDidFinishWithValues(RollLink.RandomDiceValues(4));
            return;
        }

        enemySheet.ResetAllUI();
        enemySheet.SetDescription("Rolling...");


        diceThrower.rollDelegate = gameObject;
        diceThrower.rollAction = RollDidFinishWithValues;

        // Dice 0 and 1 carry the player's colour and dice 2 and 3 the enemy's. FinishRollRoutine
        // reads the results in that same order.
        diceThrower.setDiceColor(playerDieColor, 0);
        diceThrower.setDiceColor(playerDieColor, 1);

        diceThrower.setDiceColor(enemyDieColor, 2);
        diceThrower.setDiceColor(enemyDieColor, 3);
        diceThrower.throwDice(4);
    }

    public void LuckDidFinishWithValues (ArrayList rolledResults) {
        diceThrower.reset();

        int totalLuckier = (int)rolledResults[0] + (int)rolledResults[1];

        // CompareRollRoutine receives the results, the "luck" stat name, an a <= b comparison, and
        // Lucky and Unlucky as the two outcomes.
        StartCoroutine(enemySheet.CompareRollRoutine(rolledResults, "luck", delegate(int a, int b) { return a <= b;}, Lucky, Unlucky));
    }

    public void Lucky () {
        // Any round routine still running is stopped, so only this luck resolution changes stats.
        if (CombatRoutine != null) {
            StopCoroutine(CombatRoutine);
        }

        CombatRoutine = StartCoroutine(Lucky_Routine());
    }

    IEnumerator Lucky_Routine () {
        playerLucky = true;

        // Each luck test costs one luck point. Holding BoneCharm raises any result below 7 back to
        // 7; for example, 5 becomes 4 and then 7.
        playerSheet["luck"].stat += -1;

        if (character.InventoryItemQuantity("BoneCharm") > 0  && playerSheet["luck"].stat < 7) {
                playerSheet["luck"].stat = 7;
        }

        string continueText = string.Empty;
        int luckMod = 0;
        string luckModString = string.Empty;

        // When the player won the roll, the extra damage goes through enemySheet.TakeHit. When the
        // enemy won, the player's stamina is restored by the defend offset. On a tie nothing
        // changes and the text stays empty.
        if (playerAttack > enemyAttack) {
            Combat_UI.ShowSlash(true);
            luckMod = ConfigManager.instance.intForKey("fflucky attack offset");
            luckModString = luckMod.ToString();
            enemySheet.TakeHit("enemy", -luckMod);
            continueText = ConfigManager.instance.stringForKey("lucky combat popup enemy hit").Replace("<insert>", luckModString);
            enemySheet.SetDescription(continueText);
        }
        else if (enemyAttack > playerAttack) {
            luckMod = ConfigManager.instance.intForKey("fflucky defend offset");
            luckModString = luckMod.ToString();
            playerSheet["stamina"].stat += luckMod;
            continueText = ConfigManager.instance.stringForKey("lucky combat popup player hit").Replace("<insert>", luckModString);
            enemySheet.SetDescription(continueText);
        }

        if (!Data.Get<bool>("Quick Combat", false)) {
            enemySheet.TapAlert.SetActive(true);
        }
        // Waits for input with the given timeout and then goes through the shared post-luck
        // checks.
        yield return StartCoroutine(Tin.Extensions.WaitForInput(0.65f));
        ShowLuckStep3();
    }

    IEnumerator Unlucky_Routine () {
        playerLucky = false;

        playerSheet["luck"].stat += -1;

        if (character.InventoryItemQuantity("BoneCharm") > 0  && playerSheet["luck"].stat < 7) {
                playerSheet["luck"].stat = 7;
        }

        string continueText = string.Empty;
        int luckMod = 0;
        string luckModString = string.Empty;

        // The reverse of the lucky case: a player win gives the enemy back stamina directly, and
        // an enemy win adds extra damage to the player through playerSheet.TakeHit.
        if (playerAttack > enemyAttack) {
            luckMod = ConfigManager.instance.intForKey("ffunlucky attack offset");
            luckModString = luckMod.ToString();
            enemySheet["stamina"].stat += luckMod;
            continueText = ConfigManager.instance.stringForKey("unlucky combat popup enemy hit").Replace("<insert>", luckModString);
            enemySheet.SetDescription(continueText);
        }
        else if (enemyAttack > playerAttack) {
            Combat_UI.ShowSlash(false);
            luckMod = ConfigManager.instance.intForKey("ffunlucky defend offset");
            luckModString = luckMod.ToString();
            playerSheet.TakeHit(-luckMod);
            continueText = ConfigManager.instance.stringForKey("unlucky combat popup player hit").Replace("<insert>", luckModString);
            enemySheet.SetDescription(continueText);
        }

        if (!Data.Get<bool>("Quick Combat", false)) {
            enemySheet.TapAlert.SetActive(true);
        }
        yield return StartCoroutine(Tin.Extensions.WaitForInput(0.65f));
        ShowLuckStep3();
    }


    public void Unlucky () {
        if (CombatRoutine != null) {
            StopCoroutine(CombatRoutine);
        }
        CombatRoutine = StartCoroutine(Unlucky_Routine());
    }

    public void ShowLuckStep1 () {

    }

    public void ShowLuckStep2 () {
        string continueText = string.Empty;
        int luckMod = 0;
        string luckModString = string.Empty;

        // Applies the same four lucky and unlucky cases from playerLucky. A tie matches none of
        // them and sets an empty description.
        if (playerAttack > enemyAttack && playerLucky == true) {
            Invoke("ShowSlash", 0.1f);
            luckMod = ConfigManager.instance.intForKey("fflucky attack offset");
            luckModString = luckMod.ToString();
            enemySheet["stamina"].stat += -luckMod;
            continueText = ConfigManager.instance.stringForKey("lucky combat popup enemy hit").Replace("<insert>", luckModString);
            enemySheet.SetDescription(continueText);
        }

        if (playerAttack > enemyAttack && playerLucky == false) {
            luckMod = ConfigManager.instance.intForKey("ffunlucky attack offset");
            luckModString = luckMod.ToString();
            enemySheet["stamina"].stat += luckMod;
             continueText = ConfigManager.instance.stringForKey("unlucky combat popup enemy hit").Replace("<insert>", luckModString);
            enemySheet.SetDescription(continueText);
        }

        if (enemyAttack > playerAttack && playerLucky) {
            luckMod = ConfigManager.instance.intForKey("fflucky defend offset");
            luckModString = luckMod.ToString();
            playerSheet["stamina"].stat += luckMod;
            continueText = ConfigManager.instance.stringForKey("lucky combat popup player hit").Replace("<insert>", luckModString);
           enemySheet.SetDescription(continueText);
        }

        if (enemyAttack > playerAttack && playerLucky == false) {
            Invoke("ShowSlash", 0.1f);
            luckMod = ConfigManager.instance.intForKey("ffunlucky defend offset");
            luckModString = luckMod.ToString();
            playerSheet["stamina"].stat += -luckMod;
            continueText = ConfigManager.instance.stringForKey("unlucky combat popup player hit").Replace("<insert>", luckModString);
            enemySheet.SetDescription(continueText);
        }

        enemySheet.SetDescription(continueText);

    }

    public void ShowLuckStep3 () {
        // Unlike ShowContinuePopup, this neither advances the round nor applies round-based
        // config, so a luck test does not count as a round.
        diceThrower.reset();

        if (CheckWin()) {
            return;
        }

        if (CheckLose()) {
            return;
        }

        if (CheckDraw()) {
            return;
        }

        enemySheet.SetDescription(ConfigManager.Get<string>("ff combat choose action"));
        enemySheet.ResetButtonUI();
        AddAttackButton();
        // Luck is turned off after a test, so a round allows at most one luck test.
        AddLuckButton(false);
        AddEscapeButton();
    }

    
    public void ClumsyDidFinishWithValues (ArrayList rolledResults) {
        // The result is shown on the player's first die viewer. Only a 1 makes the player clumsy;
        // any other value clears the flag.
        int clumsyRoll = (int)rolledResults[0];

        SetDieToValue(playerDice1, (int)rolledResults[0]);

        playerClumsy = false;


        if (clumsyRoll == 1) {
            playerClumsy = true;
        }
        // The delay scales with game speed; for example, a GameSpeed of 2 waits 2 seconds.
        Invoke("ShowClumsyStep1", 1f * FF.ConfigMaster.GameSpeed);
    }

    public void ShowClumsyStep1 () {
        diceThrower.reset();

        // The round config update runs with the current round number, before a clumsy result
        // increments it below.
        CheckForRoundBasedConfigUpdate();

        if (CheckWin()) {
            return;
        }

        if (CheckLose()) {
            return;
        }

        if (CheckDraw()) {
            return;
        }

        // A clumsy result counts as a round and offers only the forced clumsy attack. Otherwise
        // the normal attack returns, and escape is re-evaluated either way.
        if (playerClumsy) {
            roundCount++;
            string clumsyText = ConfigManager.instance.stringForKey("clumsy take damage");
            string enemyName = enemyRecord["name"] as string;

            clumsyText = clumsyText.Replace("<insert>", enemyName);

            enemySheet.SetDescription(clumsyText);
            AddClumsyButton();
        }
        else {
            enemySheet.SetDescription(ConfigManager.instance.stringForKey("clumsy avoid damage"));
            AddAttackButton();
        }

        AddEscapeButton();
    }

    public void RollDidFinishWithHelmut (ArrayList rolledResults) {
        // The totals are stored in playerRollTotal and enemyRollTotal, and each die value is shown
        // on its viewer.
        playerRollTotal = (int)rolledResults[0] + (int)rolledResults[1];
        SetDieToValue(playerDice1, (int)rolledResults[0]);
        SetDieToValue(playerDice2, (int)rolledResults[1]);

        enemyRollTotal = (int)rolledResults[2] + (int)rolledResults[3];
        SetDieToValue(enemyDice1, (int)rolledResults[2]);
        SetDieToValue(enemyDice2, (int)rolledResults[3]);

        // Helmut's fixed 6+6 against 1+1 always counts as a hit on the enemy, so it feeds the
        // enemy hit-count draw rule.
        enemyHit++;

        // Player stamina below 0 is clamped to 0 before the sequence goes on.
        if (playerSheet["stamina"].stat < 0) {
            playerSheet["stamina"].stat = 0;
            playerSheet["stamina"].max = character.InventoryItemQuantity(string.Empty);
        }

        // The four steps are staggered by game speed; for example, a GameSpeed of 1 fires them at
        // 0.25, 0.45, 0.65 and 0.85 seconds. ShowSlash needs the parameterless overload because
        // Invoke cannot pass arguments.
        Invoke("ShowAttackPowerStep1", 0.25f * FF.ConfigMaster.GameSpeed);
        Invoke("ShowAttackPowerStep2", 0.45f * FF.ConfigMaster.GameSpeed);
        Invoke("ShowAttackPowerStep3", 0.65f * FF.ConfigMaster.GameSpeed);
        Invoke("ShowSlash", 0.85f * FF.ConfigMaster.GameSpeed);

        // A screenshot pause, or combat without Quick Combat, waits for the next input before
        // continuing; with Quick Combat the continue step runs after a fixed delay.
        if (BBScreenShotController.instance.pauseCombat || !Data.Get<bool>("Quick Combat", false)) {
            enemySheet.TapAlert.SetActive(true);

            BBAnimationHelper.playOnNextInputEvent(() => { Invoke("ShowContinuePopup", 0.05f); });

        }
        else {
            Invoke("ShowContinuePopup", 1.2f);
        }
    }

    public void ShowPostHelmutClumsyPlayer () {
        diceThrower.reset();

        // The round advances before the round config update and the end checks, then the player is
        // asked for the clumsy check.
        roundCount++;
        CheckForRoundBasedConfigUpdate();

        if (CheckWin()) {
            return;
        }

        if (CheckLose()) {
            return;
        }

        if (CheckDraw()) {
            return;
        }

        enemySheet.SetDescription(ConfigManager.instance.stringForKey("clumsy check"));
        AddClumsyCheckButton();
    }

    /// <summary>
    /// Virtual, so a subclass can replace how four-die results are resolved. The default restarts
    /// CombatRoutine with FinishRollRoutine.
    /// </summary>
    public virtual void RollDidFinishWithValues (ArrayList rolledResults) {
        if (CombatRoutine != null) {
            StopCoroutine(CombatRoutine);
        }

        CombatRoutine = StartCoroutine(FinishRollRoutine(rolledResults));
    }

    IEnumerator FinishRollRoutine (ArrayList rolledResults) {
        // Inventory touches are blocked for the whole roll resolution and allowed again just
        // before ShowContinuePopup.
        playerSheet.InvPanel.TouchEvent = false;
        if (!Data.Get<bool>("Quick Combat", false)) {
            enemySheet.TapAlert.SetActive(true);
        }
        if (!Data.Get<bool>("Quick Dice", false)) {
            yield return StartCoroutine(Tin.Extensions.WaitForInput(.45f));
        }
        
        diceThrower.reset();
        // enemySheet shows both pairs and computes the totals. Values 0 and 1 are the player's
        // dice and 2 and 3 the enemy's.
        yield return StartCoroutine(enemySheet.ShowAttackRoutine(new int[]{(int)rolledResults[0],(int)rolledResults[1]},new int[]{(int)rolledResults[2], (int)rolledResults[3]}));

        playerAttack = enemySheet.player_total;
        enemyAttack = enemySheet.enemy_total;

        // Item, enemy and link onCombatRoll hooks may still change the attack totals before the
        // winner is decided.
        yield return StartCoroutine(AdjustAttackPowerSpecialCases());
        

        // The winner is true when the player's attack is higher (or playerNeverDie is set), false
        // when the enemy's is higher, and null on a tie. For example, 20 against 17 uses "ff
        // combat do damage" with "ffplayer damage", and 17 against 17 uses "ff combat miss" with 0
        // damage.
        bool? winner = null;

        if (playerAttack > enemyAttack || playerNeverDie) {
            winner = true;
        }
        else if (enemyAttack > playerAttack) {
            winner = false;
        }

        string key = winner != null ? (winner.Value ? "ff combat do damage" : "ff combat take damage") : "ff combat miss";
        int damage = winner != null ? (winner.Value ? ConfigManager.instance.intForKey("ffplayer damage") : ConfigManager.instance.intForKey("ffenemy damage")) : 0;

        enemySheet.Description.text = ConfigManager.instance.stringForKey(key).Replace("<insert>", enemyRecord["name"] as string).Replace("<damage>", damage + " damage");

        // The damage coroutine runs to completion, including its hook waits, before the round's
        // tap prompt.
        if (playerAttack > enemyAttack || playerNeverDie) {
            yield return StartCoroutine(EnemyDamage());
        } else if (enemyAttack > playerAttack) {
            yield return StartCoroutine(PlayerDamage());
        }

        if (!Data.Get<bool>("Quick Combat", false)) {
            enemySheet.TapAlert.SetActive(true);
        }
        yield return StartCoroutine(Tin.Extensions.WaitForInput(0.65f));
        diceThrower.reset();

        // Per-turn hooks run after damage on every regular roll, even when the roll was a tie.
        yield return StartCoroutine(PerTurn());
        yield return null;

        playerSheet.InvPanel.TouchEvent = true;
        ShowContinuePopup();
    }

    public void ShowAttackPowerStep1 () {
        string continueText = ConfigManager.instance.stringForKey("skill plus roll step 1");
    }

    public void ShowAttackPowerStep2 () {
        string continueText = ConfigManager.instance.stringForKey("skill plus roll step 2");
    }

    public void ShowAttackPowerStep3 () {
        string continueText = ConfigManager.instance.stringForKey("skill plus roll step 3");
    }

    /// <summary>
    /// Runs the onCombatRoll hooks in a fixed order: held items first, then the enemy record, then
    /// the link record. Each hook clears finished, installs an outcome callback that sets it, runs
    /// the chunk, and waits until all dice are asleep and finished is true. Without a configured
    /// "delegate" the hook counts as finished at once. The closing loop waits on the same flag,
    /// which also covers a chunk that did not run.
    /// </summary>
    public IEnumerator AdjustAttackPowerSpecialCases () {

        // A held WeaponSkillEffect adds one attack point on every roll while it is held;
        // CombatFinishedSpecialCases removes one at combat end.
        if (character.InventoryItemQuantity("WeaponSkillEffect") > 0) {
            playerAttack++;
            specialCaseSkillPowerAdjustment = 1;
            yield return null;
        }

        bool finished = true;
        // The keys are copied first because hook effects can add or remove inventory items, and
        // changing a Hashtable while enumerating it throws.
        string[] itemkeys = new string[character.inventory.Count];
        character.inventory.Keys.CopyTo(itemkeys,0);
        foreach(string k in itemkeys) {
            BBInventoryItem item = character.InventoryItem(k);
            if (item.quantity > 0 && item.action != null) {
                Hashtable action = null;

                for (int ai = 0; ai < item.action.Count; ai++)
                {
                    action = item.action[ai] as Hashtable;
                    if (action.ContainsKey("cause") && string.Equals(action["cause"] as string, "onCombatRoll")) {
                        finished = false;
                        enemySheet.SetDescription("Using "+item.name+"...");
                        Hashtable effect = action["effect"] as Hashtable;

                        // MercuryMouseActions.outcome is one shared static slot, so each hook
                        // replaces the previous callback and only the latest closure receives
                        // outcomes.
                        MercuryMouseActions.outcome = (h) => {finished = true;};
                        if (MercuryMouseActions.doChunk(effect)) {
                            if (effect["delegate"] == null) { //assume if this has been configured a delegate will handle progressing things
                                finished = true;
                            }

                            while (!diceThrower.allDiceAreSleeping() || !finished) {
                                yield return null;
                            }

                            // For item hooks, the tap wait happens only when the action has a
                            // "message"; the enemy and link hooks below always wait.
                            if (action["message"] != null) {
                                if (!Data.Get<bool>("Quick Combat", false)) {
                                    enemySheet.TapAlert.SetActive(true);
                                }
                                yield return StartCoroutine(Tin.Extensions.WaitForInput(0.65f));
                            }
                        }
                    }
                }
            }
        }

        if (enemyRecord.ContainsKey("onCombatRoll")) {
            finished = false;
            Hashtable effect = enemyRecord["onCombatRoll"] as Hashtable;
            if(effect["message"]!=null){
                enemySheet.SetDescription(effect["message"] as string);
            }

            MercuryMouseActions.outcome = (h) => {finished = true;};
            if (MercuryMouseActions.doChunk(effect)) {
                if (effect["delegate"] == null) { //assume if this has been configured a delegate will handle progressing things
                    finished = true;
                }
                while(!diceThrower.allDiceAreSleeping() || !finished) {
                    yield return null;
                }
                if (!Data.Get<bool>("Quick Combat", false)) {
                    enemySheet.TapAlert.SetActive(true);
                }
                yield return StartCoroutine(Tin.Extensions.WaitForInput(0.65f));
            }
        }

        if (storyLink.record.ContainsKey("onCombatRoll")) {
            finished = false;
            Hashtable effect = storyLink.record["onCombatRoll"] as Hashtable;
            if(effect["message"]!=null){
                enemySheet.SetDescription(effect["message"] as string);
            }

            MercuryMouseActions.outcome = (h) => {finished = true;};
            if (MercuryMouseActions.doChunk(effect)) {
                if (effect["delegate"] == null) { //assume if this has been configured a delegate will handle progressing things
                    finished = true;
                }
                while(!diceThrower.allDiceAreSleeping() || !finished) {
                    yield return null;
                }
                if (!Data.Get<bool>("Quick Combat", false)) {
                    enemySheet.TapAlert.SetActive(true);
                }
                yield return StartCoroutine(Tin.Extensions.WaitForInput(0.65f));
            }
        }

        while(!finished) {
            yield return null;
        }
    }

    public IEnumerator PlayerDamage () {
        // Damage starts negative; for example, an "ffenemy damage" of 2 gives -2. Each successful
        // hook outcome adds its parsed "damage", so a hook reporting 1 leaves -1 to apply.
        int damage = -ConfigManager.instance.intForKey("ffenemy damage");

        // The counters are updated before the nullifier check, so a blocked hit still counts
        // toward hit-count rules and resets the enemy streak.
        playerHit++;
        player_consecutivehits++;
        enemy_consecutivehits = 0;

        // The config names an item ID. Holding one consumes one and skips both the damage and
        // every onPlayerTakeDamage hook.
        string combatDamageNullifier = ConfigManager.instance.stringForKey("combat damage nullifier gameID");
        if (character.InventoryItemQuantity(combatDamageNullifier) > 0) {
            character.dropItemWithID(combatDamageNullifier, 1);
            enemySheet.SetDescription("Blocked Damage!");
            yield break;
        }

        bool finished = true;

        string[] itemkeys = new string[character.inventory.Count];
        character.inventory.Keys.CopyTo(itemkeys,0);
        foreach(string k in itemkeys) {
            BBInventoryItem item = character.InventoryItem(k);
            if (item.quantity > 0 && item.action != null) {
                Hashtable action = null;

                for (int ai = 0; ai < item.action.Count; ai++)
                {
                    action = item.action[ai] as Hashtable;
                    if (action.ContainsKey("cause") && string.Equals(action["cause"] as string, "onPlayerTakeDamage")) {
                        finished = false;
                        enemySheet.SetDescription("Using "+item.name+"...");
                        Hashtable effect = action["effect"] as Hashtable;

                        MercuryMouseActions.outcome = (h) => {
                            // Only an outcome whose "title" is "success" changes the damage, and
                            // any outcome "message" replaces the description.
                            bool success = h["title"] as string == "success";
                            damage += success ? (Mercury.MercuryFilter.ParseInt(h["damage"])) : 0;
                            if (h["message"] != null) {
                                enemySheet.SetDescription(h["message"] as string);
                            }
                            finished = true;
                        };
                        if (MercuryMouseActions.doChunk(effect)) {
                            if (effect["delegate"] == null) { //assume if this has been configured a delegate will handle progressing things
                                finished = true;
                            }

                            while (!diceThrower.allDiceAreSleeping() || !finished) {
                                yield return null;
                            }

                            
                            if (!Data.Get<bool>("Quick Combat", false)) {
                                enemySheet.TapAlert.SetActive(true);
                            }
                            yield return StartCoroutine(Tin.Extensions.WaitForInput(0.65f));
                        }
                    }
                }
            }
        }

        if (enemyRecord.ContainsKey("onPlayerTakeDamage")) {
            finished = false;
            Hashtable effect = enemyRecord["onPlayerTakeDamage"] as Hashtable;
            if(effect["message"]!=null){
                enemySheet.SetDescription(effect["message"] as string);
            }

            MercuryMouseActions.outcome = (h) => {
                bool success = h["title"] as string == "success";
                damage += success ? (Mercury.MercuryFilter.ParseInt(h["damage"])) : 0;
                if (h["message"] != null) {
                    enemySheet.SetDescription(h["message"] as string);
                }

                finished = true;
            };
            if (MercuryMouseActions.doChunk(effect)) {
                if (effect["delegate"] == null) { //assume if this has been configured a delegate will handle progressing things
                    finished = true;
                }
                while(!diceThrower.allDiceAreSleeping() || !finished) {
                    yield return null;
                }
                if (!Data.Get<bool>("Quick Combat", false)) {
                    enemySheet.TapAlert.SetActive(true);
                }
                yield return StartCoroutine(Tin.Extensions.WaitForInput(0.65f));
            }
        }

        if (storyLink.record.ContainsKey("onPlayerTakeDamage")) {
            finished = false;
            Hashtable effect = storyLink.record["onPlayerTakeDamage"] as Hashtable;
            if(effect["message"]!=null){
                enemySheet.SetDescription(effect["message"] as string);
            }

            MercuryMouseActions.outcome = (h) => {
                bool success = h["title"] as string == "success";
                damage += success ? (Mercury.MercuryFilter.ParseInt(h["damage"])) : 0;
                if (h["message"] != null) {
                    enemySheet.SetDescription(h["message"] as string);
                }

                finished = true;
            };
            if (MercuryMouseActions.doChunk(effect)) {
                if (effect["delegate"] == null) { //assume if this has been configured a delegate will handle progressing things
                    finished = true;
                }
                while(!diceThrower.allDiceAreSleeping() || !finished) {
                    yield return null;
                }
                if (!Data.Get<bool>("Quick Combat", false)) {
                    enemySheet.TapAlert.SetActive(true);
                }
                yield return StartCoroutine(Tin.Extensions.WaitForInput(0.65f));
            }
        }

        // All hooks have to report finished before the accumulated damage is applied through
        // TakeHit.
        while (finished == false) {
            yield return null;
        }

        yield return null;
        enemySheet.TakeHit("player", damage);
        yield return null;
    }

    public IEnumerator EnemyDamage () {
        
        // Works like PlayerDamage but for the enemy: damage starts at minus "ffplayer damage", the
        // enemy's streak grows and the player's resets. There is no nullifier check.
        int damage = -ConfigManager.instance.intForKey("ffplayer damage");
        enemyHit++;
        enemy_consecutivehits++;
        player_consecutivehits = 0;

        bool finished = true;

        string[] itemkeys = new string[character.inventory.Count];
        character.inventory.Keys.CopyTo(itemkeys,0);
        foreach(string k in itemkeys) {
            BBInventoryItem item = character.InventoryItem(k);
            if (item.quantity > 0 && item.action != null) {
                Hashtable action = null;

                for (int ai = 0; ai < item.action.Count; ai++)
                {
                    action = item.action[ai] as Hashtable;
                    if (action.ContainsKey("cause") && string.Equals(action["cause"] as string, "onEnemyTakeDamage")) {
                        finished = false;
                        enemySheet.SetDescription("Using "+item.name+"...");
                        Hashtable effect = action["effect"] as Hashtable;

                        MercuryMouseActions.outcome = (h) => {
                            bool success = h["title"] as string == "success";
                            damage += success ? (Mercury.MercuryFilter.ParseInt(h["damage"])) : 0;
                            if (h["message"] != null) {
                                enemySheet.SetDescription(h["message"] as string);
                            }

                            finished = true;
                        };

                        if (MercuryMouseActions.doChunk(effect)) {
                            if (effect["delegate"] == null) { //assume if this has been configured a delegate will handle progressing things
                                finished = true;
                            }

                            while (!diceThrower.allDiceAreSleeping() || !finished) {
                                yield return null;
                            }

                            
                            if (!Data.Get<bool>("Quick Combat", false)) {
                                enemySheet.TapAlert.SetActive(true);
                            }
                            yield return StartCoroutine(Tin.Extensions.WaitForInput(0.65f));
                        }
                    }
                }
            }
        }

        if (enemyRecord.ContainsKey("onEnemyTakeDamage")) {
            finished = false;
            Hashtable effect = enemyRecord["onEnemyTakeDamage"] as Hashtable;
            if(effect["message"]!=null){
                enemySheet.SetDescription(effect["message"] as string);
            }

            MercuryMouseActions.outcome = (h) => {
                bool success = h["title"] as string == "success";
                damage += success ? (Mercury.MercuryFilter.ParseInt(h["damage"])) : 0;
                if (h["message"] != null) {
                    enemySheet.SetDescription(h["message"] as string);
                }
                finished = true;
            };
            if (MercuryMouseActions.doChunk(effect)) {
                if (effect["delegate"] == null) { //assume if this has been configured a delegate will handle progressing things
                    finished = true;
                }
                while(!diceThrower.allDiceAreSleeping() || !finished) {
                    yield return null;
                }
                if (!Data.Get<bool>("Quick Combat", false)) {
                    enemySheet.TapAlert.SetActive(true);
                }
                yield return StartCoroutine(Tin.Extensions.WaitForInput(0.65f));
            }
        }

        if (storyLink.record.ContainsKey("onEnemyTakeDamage")) {
            finished = false;
            Hashtable effect = storyLink.record["onEnemyTakeDamage"] as Hashtable;
            if(effect["message"]!=null){
                enemySheet.SetDescription(effect["message"] as string);
            }

            MercuryMouseActions.outcome = (h) => {
                bool success = h["title"] as string == "success";
                damage += success ? (Mercury.MercuryFilter.ParseInt(h["damage"])) : 0;
                if (h["message"] != null) {
                    enemySheet.SetDescription(h["message"] as string);
                }
                finished = true;
            };
            if (MercuryMouseActions.doChunk(effect)) {
                if (effect["delegate"] == null) { //assume if this has been configured a delegate will handle progressing things
                    finished = true;
                }
                while(!diceThrower.allDiceAreSleeping() || !finished) {
                    yield return null;
                }
                if (!Data.Get<bool>("Quick Combat", false)) {
                    enemySheet.TapAlert.SetActive(true);
                }
                yield return StartCoroutine(Tin.Extensions.WaitForInput(0.65f));
            }
        }

        while (finished == false) {
            yield return null;
        }

        yield return null;
        // A positive hook total can outweigh the base damage; for example, -2 plus 3 passes +1 to
        // TakeHit.
        enemySheet.TakeHit("enemy", damage);
        yield return null;

    }

    public IEnumerator PerTurn () {
        // Per-turn hooks treat a configured "outcomes" entry the same as a "delegate": either one
        // means the hook waits for the outcome callback instead of finishing at once.
        bool finished = false;

        string[] itemkeys = new string[character.inventory.Count];
        character.inventory.Keys.CopyTo(itemkeys,0);

        // The tap alert left from the damage step is hidden before any per-turn hook runs.
        enemySheet.TapAlert.SetActive(false);
        
        foreach(string k in itemkeys) {
            BBInventoryItem item = character.InventoryItem(k);
            if (item.quantity > 0 && item.action != null) {
                Hashtable action = null;

                for (int ai = 0; ai < item.action.Count; ai++)
                {
                    action = item.action[ai] as Hashtable;
                    if (action.ContainsKey("cause") && string.Equals(action["cause"] as string, "perturn")) {
                        finished = false;
                        enemySheet.SetDescription("Using "+item.name+"...");
                        Hashtable effect = action["effect"] as Hashtable;

                        MercuryMouseActions.outcome = (h) => {
                            finished = true;
                        };
                        if (MercuryMouseActions.doChunk(effect)) {
                            if (effect["delegate"] == null && effect["outcomes"] == null) { //assume if this has been configured a delegate will handle progressing things
                                finished = true;
                            }

                            while (!diceThrower.allDiceAreSleeping() || !finished) {
                                yield return null;
                            }

                            if (!Data.Get<bool>("Quick Combat", false)) {
                                enemySheet.TapAlert.SetActive(true);
                            }
                            yield return StartCoroutine(Tin.Extensions.WaitForInput(0.65f));
                        }
                    }
                }
            }
        }

        if (enemyRecord.ContainsKey("perturn")) {
            finished = false;
            Hashtable effect = enemyRecord["perturn"] as Hashtable;
            if(effect["message"]!=null){
                enemySheet.SetDescription(effect["message"] as string);
            }

            MercuryMouseActions.outcome = (h) => {
                Debug.Log("OUTCOME");
                finished = true;
            };

            if (MercuryMouseActions.doChunk(effect)) {
                if (effect["delegate"] == null && effect["outcomes"] == null) { //assume if this has been configured a delegate will handle progressing things
                    finished = true;
                }
                while(!diceThrower.allDiceAreSleeping() || !finished) {
                    yield return null;
                }
                if (!Data.Get<bool>("Quick Combat", false)) {
                    enemySheet.TapAlert.SetActive(true);
                }
                yield return StartCoroutine(Tin.Extensions.WaitForInput(0.65f));
            }
        }

        if (storyLink.record.ContainsKey("perturn")) {
            finished = false;
            Hashtable effect = storyLink.record["perturn"] as Hashtable;
            if(effect["message"]!=null){
                enemySheet.SetDescription(effect["message"] as string);
            }

            MercuryMouseActions.outcome = (h) => {
                finished = true;
            };
            if (MercuryMouseActions.doChunk(effect)) {
                if (effect["delegate"] == null && effect["outcomes"] == null) { //assume if this has been configured a delegate will handle progressing things
                    finished = true;
                }
                while(!diceThrower.allDiceAreSleeping() || !finished) {
                    yield return null;
                }
                if (!Data.Get<bool>("Quick Combat", false)) {
                    enemySheet.TapAlert.SetActive(true);
                }
                yield return StartCoroutine(Tin.Extensions.WaitForInput(0.65f));
            }
        }

        yield return null;
    }


    /// <summary>
    /// Generic hook runner keyed by a cause name; FinalTap uses it with "onCombatEnd". Item
    /// outcomes show their "message" in a single-button popup, and each hook waits while the popup
    /// is visible.
    /// </summary>
    IEnumerator CheckForMessage(string msg) {
        string[] itemkeys = new string[character.inventory.Count];
        character.inventory.Keys.CopyTo(itemkeys,0);

        foreach(string k in itemkeys) {
            BBInventoryItem item = character.InventoryItem(k);
            if (item.quantity > 0 && item.action != null) {
                Hashtable action = null;

                for (int ai = 0; ai < item.action.Count; ai++)
                {
                    action = item.action[ai] as Hashtable;
                    if (action.ContainsKey("cause") && string.Equals(action["cause"] as string, msg)) {
                        Debug.Log("using item "+item.name+" action "+msg);
                        enemySheet.SetDescription("Using "+item.name+"...");
                        Hashtable effect = action["effect"] as Hashtable;

                        MercuryMouseActions.outcome = (h) => {
                            if (h["message"] != null) {
                                PopupPanel.PopupSingleButton(h["message"] as string, "OK", delegate() {
                                    PopupPanel.instance.Hide();
                                });
                            }
                        };
                        if (MercuryMouseActions.doChunk(effect)) {
                            while(PopupPanel.visible) {
                                yield return null;
                            }
                        }
                    }
                }
            }
        }

        // Here the enemy and link records hold a table whose "effect" entry is run, unlike the
        // other hooks, where the record entry itself is the effect.
        if (enemyRecord.ContainsKey(msg)) {
            Hashtable effect = (enemyRecord[msg] as Hashtable)["effect"] as Hashtable;
            if (MercuryMouseActions.doChunk(effect)) {
                while(PopupPanel.visible) {
                    yield return null;
                }
            }
        }

        if (storyLink.record.ContainsKey(msg)) {
            Hashtable effect = (storyLink.record[msg] as Hashtable)["effect"] as Hashtable;
            if (MercuryMouseActions.doChunk(effect)) {
                while(PopupPanel.visible) {
                    yield return null;
                }
            }
        }
    }

    public void CombatFinishedSpecialCases () {

        // One WeaponSkillEffect is removed each time combat ends, so its per-roll attack point
        // lasts for a single combat per item held.
        if (character.InventoryItemQuantity("WeaponSkillEffect") > 0) {
            character.dropItemWithID("WeaponSkillEffect", 1);
        }
    }

    public void ShowSlash () {
        // This parameterless overload exists so that Invoke("ShowSlash") can reach the slash
        // logic.
        ShowSlash(false);
    }

    public void ShowSlash (bool forcePlayerSlash) {
        UpdateLabels();


        // A forced slash always shows the player being hit. Otherwise the side with the lower
        // attack is shown hit, and a tie shows nothing.
        if (!forcePlayerSlash && playerAttack > enemyAttack) {
            Combat_UI.EnemyHit.Show();
            BBNotificationServer.instance.postNotification("BBPlayCombatHit");
        }
        else if (forcePlayerSlash || enemyAttack > playerAttack) {
            Combat_UI.PlayerHit.Show();
            BBNotificationServer.instance.postNotification("BBPlayCombatHit");
        }
    }

    public void SetDieToValue (BBDieViewer dieViewer, int rollValue) {
        // The viewer is activated before its value is set, so a hidden die becomes visible with
        // the new face.
        dieViewer.gameObject.SetActive(true);
        dieViewer.setDieValue(rollValue);
    }

    public void FinalTap() {

        // Clears the skill bonus added by StartCombat and CheckForRoundBasedConfigUpdate.
        playerSheet["skill"].tempstat = 0;

        playerSheet.tweener.enabled = true;

        diceThrower.reset();
        CombatButtons.gameObject.SetActive(false);
        playerSheet.tweener.visible = false;
        enemySheet.tweener.visible = false;
        combatBackgroundTween.visible = false;

        BBMasterLayout masterLayout = GameObject.FindGameObjectWithTag("masterLayout").GetComponent<BBMasterLayout>();

        // Results go onto the character before masterLayout.rollDidComplete is called.
        ApplyResultsToCharacter();

        masterLayout.rollDidComplete();
        
        // These restore the flags that StartCombat and EnemyEnter cleared, and UpdateConfigs is
        // posted again so listeners see them.
        Data.Set("enable_adventuresheet", true);
        Data.Set("freeread_choice", true);
		Data.Set("freeread_back", true);
        Events.EventDispatcher.Post(Events.EventFlag.Global.UpdateConfigs);
        
        inCombat = false;

        playerSheet.OverflowGroup.gameObject.SetActive(true);

        BBGameController.CurrentScenario = "reading";

        // The onCombatEnd hooks run as a coroutine after the reading scenario is restored.
        StartCoroutine(CheckForMessage("onCombatEnd"));
    }

    public void ApplyResultsToCharacter() {
        // Picks up the link item for the current result suffix, for example "WIN" after a victory
        // or "ESCAPE" after running away.
        storyLink.PickupLinkItem(linkItemSuffix);

        BBInventoryItem staminaItem = character.InventoryItem(ConfigManager.instance.stringForKey("stamina gameID"));
        BBInventoryItem luckItem = character.InventoryItem(ConfigManager.instance.stringForKey("luck gameID"));

        // A negative stamina is clamped to 0 before it is written into the stamina inventory item.
        if (playerSheet["stamina"].stat < 0) {
            playerSheet["stamina"].stat = 0;
        }
        staminaItem.resetQuantity(playerSheet["stamina"].stat);
        luckItem.resetQuantity(playerSheet["luck"].stat);

        // An enemy left alive (after a draw, escape or loss) has its remaining stamina saved as a
        // hidden item. For example, an enemy with ID X left on 4 stamina gives
        // BBPreviousCombatStamina_X with quantity 4. Only the enemy at the current index is
        // recorded.
        if (enemySheet["stamina"].stat > 0) {
            string previousCombatStamina = "BBPreviousCombatStamina_" + enemyID;
            BBInventoryItem previousCombatStaminaItem = new BBInventoryItem(previousCombatStamina, "hidden", previousCombatStamina, enemySheet["stamina"].stat, 0);
            BBGameController.instance.character.pickupItem(previousCombatStaminaItem);
        }
        CombatFinishedSpecialCases();
    }
}
