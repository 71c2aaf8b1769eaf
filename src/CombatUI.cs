/*
 * Presents a combat exchange on screen. Two StatValueGroup objects map stat names to UIStat
 * widgets for each side; they are filled from a Character or from an enemy Hashtable.
 * AttackRoutine and CompareRollToStat start coroutines that reset the widgets, show dice sprites
 * and pause for spans scaled by ConfigMaster.GameSpeed. They then either write an outcome text
 * with a slash effect or call success and failure callbacks. Totals and comparisons read values
 * back from the widgets, so the stat updates must run before a roll. ShowAttackRoutine also reads
 * the enemy name stored by UpdateEnemyStats.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using Mercury;
using Tin;
using TMPro;
using System.Collections.Generic;
using Tin.Dictionaries;
using Tin.Editor;
using FF;

public class CombatUI : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy.
	/// </summary>
	static CombatUI instance;
	
	RectTransform _rtransform;
	TweenAnchoredItem _tweenanchor;

	public StatValueGroup Player;
	public StatValueGroup Enemy;

	public Text PlayerName;
	public Text EnemyName;
	
	public TextMeshProUGUI Description;

	public Image[] PlayerDice;
	public Image[] EnemyDice;
	public CombatButtonsMenu CombatButtons;
	public StatConfig[] PlayerStats;
	public StatConfig[] EnemyStats;

	public TweenItemColor PlayerHit;
	public TweenItemColor EnemyHit;
	
	public void Show(){
		_tweenanchor.Show();
	}

	public void Hide(){
		_tweenanchor.Hide();
	}

	void Awake(){
		instance = this;
	}

	// Use this for initialization
	void Start () {
		_rtransform = GetComponent<RectTransform>();
		_tweenanchor = GetComponent<TweenAnchoredItem>();

		// Public field s keeps this button, and its action starts CombatController's luck test.
		s = new QuickButton("Test Attack", o=>{
			CombatController.instance.CombatLuck();
			
		}); 
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnDestroy(){
		instance = null;
	}

	/// <summary>
	/// Matching ignores case. "enemy" selects Enemy, and any other text, unknown names included,
	/// falls back to Player. A null argument throws.
	/// </summary>
	public StatValueGroup GetStats(string s) {
		switch (s.ToLower()) {
			case "player":
				return Player;
			case "enemy":
				return Enemy;
			default:
				return Player;
		}
	}

	public void InitPlayerStats(StatConfig[] stats) {
					
		// make sure that the Player contains all the stats we need configured. 
		for (int i = 0; i < stats.Length; i++) {
			// The stat name is the config key with every "gameID" substring removed. A missing
			// stat is only logged and never added to the group.
			if (!Player.Stats.ContainsKey(stats[i].inventoryKey.Replace("gameID", string.Empty))) {
				Debug.Log("need to add " +stats[i].inventoryKey.Replace("gameID", string.Empty));
			}
		}

	}

	public void InitEnemyStats(StatConfig[] stats) {
		
					
		// make sure that the Enemy contains all the stats we need configured. 
		for (int i = 0; i < stats.Length; i++) {
			if (!Enemy.Stats.ContainsKey(stats[i].inventoryKey.Replace("gameID", string.Empty))) {
				Debug.Log("need to add " +stats[i].inventoryKey.Replace("gameID", string.Empty));
			}
		}
	}

	public void UpdatePlayerStats(Character c){

		foreach (string key in Player.Stats.Keys) {
			// Each stat key maps to two config strings, "inventory <key>" and "inventory max<key>"
			// with no space after max. Those strings name inventory items whose quantities become
			// the current and maximum values. For key "stamina" the lookups are "inventory
			// stamina" and "inventory maxstamina".
			Player[key].SetValue(c.InventoryItemQuantity(ConfigManager.instance.stringForKey("inventory "+key)), c.InventoryItemQuantity(ConfigManager.instance.stringForKey("inventory max"+key)));
		}

		PlayerName.text = c.name();

	}

	System.Collections.Hashtable _enemy;
	int[] player_roll;
	int[] enemy_roll;
	public int player_total;
	public int enemy_total;

	public void UpdateEnemyStats(System.Collections.Hashtable enemy) {
		_enemy = enemy;

		// Current stamina is lifeValue and the second value is "/" plus lifeValue, so the enemy is
		// shown at full life.
		Enemy["stamina"].SetValue(MercuryFilter.IntFromWorldValue(enemy["lifeValue"]), "/" + MercuryFilter.IntFromWorldValue(enemy["lifeValue"]));
		// Shown skill is attackValue plus the configured offset; attackValue 7 with offset 1 shows
		// 8.
		Enemy["skill"].SetValue( MercuryFilter.IntFromWorldValue(enemy["attackValue"]) + ConfigManager.instance.intForKey("ffenemy skill offset")  );

		EnemyName.text = enemy["name"] as string;
	}

	/// <summary>
	/// Enemy luck is not hidden here; only the widgets listed are switched off.
	/// </summary>
	public void ResetUI() {
		Player["dice"].SetActive(false);
		Enemy["dice"].SetActive(false);
		Player["total"].SetActive(false);
		Enemy["total"].SetActive(false);
		Player["skill"].SetActive(false);
		Enemy["skill"].SetActive(false);
		Player["luck"].SetActive(false);
		
		Description.text= string.Empty;
	}

	public void AttackRoutine(int[] player_dice, int[] enemy_dice) {
		StartCoroutine(ShowAttackRoutine(player_dice, enemy_dice));
	}

	public IEnumerator ShowAttackRoutine(int[] player_dice, int[] enemy_dice) {
		
		ResetUI();

		Player["skill"].SetActive(true);
		Enemy["skill"].SetActive(true);

		Player["dice"].SetActive(true);
		Enemy["dice"].SetActive(true);

		Player["dice"].SetValue("?");
		Enemy["dice"].SetValue("?");

		
		
		// Yields one frame so the "?" placeholders render before any dice sprite changes.
		yield return null;

		player_roll = new int[2];
		enemy_roll = new int[2];

		int player_roll_total = 0;
		int enemy_roll_total = 0;

		// The loop runs over player_dice but uses the same index for enemy_dice and both Image
		// arrays, so all of them need at least that many entries.
		for (int i = 0 ;i < player_dice.Length; i++) {
			player_roll_total += player_dice[i];
			// Sprite paths are "dice/" plus the face value; a roll of 4 loads "dice/4".
			PlayerDice[i].sprite = ResourceMaster.GetSprite("dice/"+player_dice[i]);
			EnemyDice[i].sprite = ResourceMaster.GetSprite("dice/"+enemy_dice[i]);

			enemy_roll_total += enemy_dice[i];
		}

		yield return new WaitForSeconds(0.4f * ConfigMaster.GameSpeed);

		Player["dice"].SetValue(player_roll_total);
		Enemy["dice"].SetValue(enemy_roll_total);

		Player["total"].SetActive(true);
		Enemy["total"].SetActive(true);

		// Totals read the skill and dice values from the stat widgets, not from the roll arrays.
		player_total = Player["skill"].ValueAsInt() + Player["dice"].ValueAsInt();
		enemy_total = Enemy["skill"].ValueAsInt() + Enemy["dice"].ValueAsInt();

		Player["total"].SetValue(player_total);
		Enemy["total"].SetValue(enemy_total);
		
		

		yield return new WaitForSeconds(0.3f * ConfigMaster.GameSpeed);

		// Example: player skill 9 plus dice 7 gives 16, enemy 8 plus 10 gives 18, so winner is
		// false and the player takes damage. Equal totals leave winner null, which is a miss with
		// 0 damage.
		bool? winner = null;

		if (player_total  > enemy_total)
			winner = true;
		else if (player_total  < enemy_total)
			winner = false;
		else 
			winner = null;
		
		
		yield return new WaitForSeconds(0.3f * ConfigMaster.GameSpeed);

		string key = winner.HasValue ? (winner.Value ? "ff combat do damage" : "ff combat take damage") : "ff combat miss";

		int damage = winner.HasValue ? (winner.Value ? ConfigManager.instance.intForKey("ffplayer damage") : ConfigManager.instance.intForKey("ffenemy damage")) : 0;

		// Fills "<insert>" with the enemy name and "<damage>" with, for example, "2 damage". This
		// throws if UpdateEnemyStats has not stored an enemy first.
		Description.text =  ConfigManager.instance.stringForKey(key).Replace("<insert>", _enemy["name"] as string).Replace("<damage>",damage+" damage" );

		if (winner.HasValue) {
			// A player win passes true, which plays EnemyHit; a loss plays PlayerHit.
			ShowSlash(winner.Value);
			
			// This pause is not scaled by GameSpeed.
			yield return new WaitForSeconds(0.2f);
		}
		yield return null;
	}

	/// <summary>
	/// comparison receives the dice total first and the stat value second. success must be
	/// non-null, while failure is optional.
	/// </summary>
	public void CompareRollToStat(ArrayList rolls, string stat, Func<int, int, bool> comparison, Action success, Action failure = null) {
		StartCoroutine(CompareRollRoutine(rolls, stat, comparison, success, failure));
	}

	public IEnumerator CompareRollRoutine(ArrayList rolls, string stat, Func<int, int, bool> comparison, Action success, Action failure = null) {
		
		ResetUI();

		
		Player[stat].SetActive(true);
		Player["dice"].SetActive(true);
		
		Player["dice"].SetValue("?");

		int value = Player[stat].ValueAsInt();

		int total = 0;
		for (int i = 0 ;i < rolls.Count; i++) {
			// Each roll must be a boxed int or the cast throws, and PlayerDice needs at least
			// rolls.Count images.
			total += (int)rolls[i];
			PlayerDice[i].sprite = ResourceMaster.GetSprite("dice/"+rolls[i]);
		}
		
		yield return new WaitForSeconds(0.35f * ConfigMaster.GameSpeed);
		
		Player["dice"].SetValue(total);
	
		yield return new WaitForSeconds(0.35f * ConfigMaster.GameSpeed);
	

		// Example: with comparison (t, v) => t <= v, rolls 3 and 4 give 7 against a stat of 8, so
		// success runs.
		if (comparison(total, value)) {
			success();
		} else if (failure != null) {
			failure();
		}

		yield return null;
	}

	public QuickButton s;

	/// <summary>
	/// When the chosen tween is unassigned, neither the hit sound notification nor the effect
	/// happens.
	/// </summary>
	public void ShowSlash(bool enemy) {
		TweenItemColor hit = enemy ? EnemyHit : PlayerHit;
		if (hit != null) {
			
			BBNotificationServer.instance.postNotification("BBPlayCombatHit");
			hit.Show();
		}
	}

	public void SetDescription(string text) {
		Description.text = text;
	}

	/// <summary>
	/// The target name goes through GetStats, so an unknown name hits the player. Stamina below
	/// zero after the update is clamped back to 0.
	/// </summary>
	public void TakeHit(string target, int damage){
		var group = GetStats(target);

		group["stamina"].UpdateValueAsInt(damage); 
		if (group["stamina"].ValueAsInt() < 0) {
			group["stamina"].SetValue(0);
		}

	}



	
}

/// <summary>
/// The indexer returns null when Stats is unset or lacks the key, so calls such as
/// Player["dice"].SetActive throw when a widget is not configured. The setter creates the set
/// lazily and overwrites an existing key; a null value throws.
/// </summary>
[Serializable]
public class StatValueGroup {
	public UnityObjectSet Stats;

	public UIStat this[string s] {
		get {
			if (Stats != null && Stats.ContainsKey(s)) {
				return (Stats[s] as GameObject).GetComponent<UIStat>();
			}
			return null;
		} set {
			if (Stats == null) {
				Stats = new UnityObjectSet();
			}
			Stats[s] = value.gameObject;
		}
	}
}
