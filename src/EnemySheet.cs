/*
 * Drives the enemy's half of the combat screen. Setup fills named stat widgets from an enemy
 * record, and two coroutines share the same dice images and labels: one animates an attack
 * exchange, the other tests a roll against a player stat. Each coroutine first calls
 * ResetAttackUI, then shuffles random dice faces for a few short waits before showing the values
 * it was given and the resulting totals. TakeHit changes this sheet's stamina or the player sheet
 * held by CombatController, then plays the matching slash. Player skill and stat totals come from
 * CombatController.instance.playerSheet, so that sheet must exist before any roll is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tin;
using UnityEngine.UI;
using Tin.Dictionaries;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Mercury;
using TMPro;
using FF;

public class EnemySheet : MonoBehaviour
{
    /// <summary>
    /// Maps stat names to GameObjects that carry an AdventureSheetStat; the indexer below reads and
    /// writes it by name.
    /// </summary>
    [SerializeField] UnityObjectSet Stats;
    /// <summary>
    /// Reading returns null for an unknown name or a missing set. Writing creates the set on first
    /// use and stores the component's GameObject, not the component itself.
    /// </summary>
    public AdventureSheetStat this[string s]
    {
        get
        {
            if (Stats != null && Stats.ContainsKey(s))
            {
                return (Stats[s] as GameObject).GetComponent<AdventureSheetStat>();
            }
            return null;
        }

        set
        {
            if (Stats == null)
            {
                Stats = new UnityObjectSet();
            }
            Stats[s] = value.gameObject;
        }
    }


    [SerializeField] TweenItemColor PlayerHit;
    [SerializeField] TweenItemColor EnemyHit;
    public TweeningPanel tweener;
    public GameObject AttackParent;
    public GameObject ButtonParent;
    public TextMeshProUGUI Description;
    public TextMeshProUGUI PlayerAttackValue;
    public TextMeshProUGUI EnemyAttackValue;
    public TextMeshProUGUI PlayerName;
    public TextMeshProUGUI EnemyName;
    public GameObject TapAlert;
    public Image[] PlayerDice;
    public Image[] EnemyDice;
    public GameObject vs_icon;

    Hashtable _enemy;
    /// <summary>
    /// Enemy attack value plus the configured offset, set by Setup and added to the enemy's dice in
    /// ShowAttackRoutine.
    /// </summary>
    int enemy_skill;
    int[] player_roll;
    int[] enemy_roll;
    /// <summary>
    /// These hold the totals last shown, so other code can read the outcome once ShowAttackRoutine
    /// has finished.
    /// </summary>
    public int player_total;
    public int enemy_total;

    public void Setup(Hashtable enemy)
    {
        _enemy = enemy;
        // Setup needs "stamina", "skill" and "title" entries in Stats, because the indexer returns
        // null for missing names. Stamina gets lifeValue as both its number and its displayed
        // text.
        this["stamina"].Setup(null, MercuryFilter.IntFromWorldValue(enemy["lifeValue"]), MercuryFilter.IntFromWorldValue(enemy["lifeValue"]).ToString());

        // For example, an attackValue of 7 with an offset of 2 gives an enemy skill of 9.
        enemy_skill = MercuryFilter.IntFromWorldValue(enemy["attackValue"]) + ConfigManager.instance.intForKey("ffenemy skill offset");        
        this["skill"].Setup(null, enemy_skill);
        this["title"].Setup(null, (enemy["name"] as string));

    }
    public void SetDescription(string s)
    {
        Description.text = s;
    }
    public void TakeHit(string target, int damage)
    {
        if (target == "enemy")
        {
            // Damage is added as given and the result is kept at zero or above, so stamina 3 with
            // damage -5 ends at 0. Any target other than "enemy" is passed to the player sheet.
            this["stamina"].stat += damage;
            if (this["stamina"].stat < 0)
            {
                this["stamina"].stat = 0;
            }
            this["stamina"].Value.ColorPulse(Color.red, 0.6f);
            this["stamina"].Value.SizePulse(Vector3.one* 2.8f, 0.6f);
        }
        else
        {
            CombatController.instance.playerSheet.TakeHit(damage);
        }
        // This is true for every target except "player", so the enemy slash plays for "enemy" and
        // for any other string.
        ShowSlash(target != "player");
    }
    public void ResetAllUI()
    {
        ButtonParent.SetActive(false);
        AttackParent.SetActive(false);
        TapAlert.SetActive(false);
    }
    public void ResetButtonUI()
    {
        ButtonParent.SetActive(true);
        AttackParent.SetActive(false);
        TapAlert.SetActive(false);
    }
    public void ResetAttackUI()
    {
        TapAlert.SetActive(false);
        Description.text = string.Empty;
        AttackParent.SetActive(true);
        ButtonParent.SetActive(false);
        PlayerAttackValue.text = string.Empty;
        EnemyAttackValue.text = string.Empty;
        PlayerName.text = "YOU";
        EnemyName.text = "ENEMY";
        vs_icon.SetActive(false);
        // EnemyDice is indexed with PlayerDice's length, so it needs at least as many images.
        for (int i = 0; i < PlayerDice.Length; i++)
        {
            PlayerDice[i].enabled = false;
            EnemyDice[i].enabled = false;
        }
    }

    public void AttackRoutine(int[] player_dice, int[] enemy_dice)
    {
        StartCoroutine(ShowAttackRoutine(player_dice,enemy_dice));
    }

    public IEnumerator ShowAttackRoutine(int[] player_dice, int[] enemy_dice)
    {
        ResetAttackUI();
        yield return null;
        player_roll = new int[2];
        enemy_roll = new int[2];


        int player_roll_total = 0;
        int enemy_roll_total = 0;
        // The player's faces shuffle for eight steps. The enemy's faces shuffle for four more
        // steps after the player's result is shown.
        int player_rollshuffle = 8;
        int enemy_rollshuffle = 4;
        while (player_rollshuffle > 0)
        {

            // The dice arrays passed in must not be longer than the image arrays. Enemy faces
            // shuffle alongside only for indices that enemy_dice reaches.
            for (int i = 0; i < player_dice.Length; i++)
            {
                PlayerDice[i].enabled = true;
                // With integer bounds the upper bound is excluded, so faces run from 1 to 6 and
                // match the sprites "dice/1" to "dice/6".
                int px = UnityEngine.Random.Range(1, 7);
                PlayerDice[i].sprite = ResourceMaster.GetSprite("dice/" + (px));
                if (enemy_dice.Length > i)
                {
                    int ex = UnityEngine.Random.Range(1, 7);
                    EnemyDice[i].enabled = true;
                    EnemyDice[i].sprite = ResourceMaster.GetSprite("dice/" + (ex));
                }

            }
            player_rollshuffle -= 1;
            // Each shuffle step waits about two frames at the current frame time.
            yield return new WaitForSeconds(Time.deltaTime * 2);
        }

        for (int i = 0; i < player_dice.Length; i++)
        {
            player_roll_total += player_dice[i];
            PlayerDice[i].sprite = ResourceMaster.GetSprite("dice/" + (player_dice[i]));
            PlayerDice[i].enabled = true;
        }
        // For example, a player skill total of 10 with dice 3 and 5 shows 18.
        player_total = CombatController.instance.playerSheet["skill"].total + player_roll_total;
        PlayerAttackValue.text = player_total.ToString();
        vs_icon.SetActive(true);

        while (enemy_rollshuffle > 0)
        {
            for (int i = 0; i < enemy_dice.Length; i++)
            {
                EnemyDice[i].enabled = true;
                int ex = UnityEngine.Random.Range(1, 7);
                EnemyDice[i].sprite = ResourceMaster.GetSprite("dice/" + (ex));
            }
            enemy_rollshuffle -= 1;
            yield return new WaitForSeconds(Time.deltaTime * 2);
        }

        for (int i = 0; i < enemy_dice.Length; i++)
        {
            EnemyDice[i].sprite = ResourceMaster.GetSprite("dice/" + (enemy_dice[i]));
            EnemyDice[i].enabled = true;
            enemy_roll_total += enemy_dice[i];
        }
        // For example, an enemy skill of 9 with dice 6 and 1 shows 16.
        enemy_total = enemy_skill + enemy_roll_total;
        EnemyAttackValue.text = enemy_total.ToString();
        // These pauses grow or shrink with ConfigMaster.GameSpeed.
        yield return new WaitForSeconds(0.35f * ConfigMaster.GameSpeed);
        // This is true when the player's total is higher, false when it is lower, and stays null
        // on a tie.
        bool? winner = null;
        if(player_total>enemy_total)
        {
            winner = true;
        }else if(player_total<enemy_total)
        {
            winner = false;
        }
        yield return new WaitForSeconds(0.35f * ConfigMaster.GameSpeed);

        yield return null;
    }
    public void CompareRollToStat(ArrayList rolls, string stat, Func<int,int,bool> comparison, Action success, Action failure = null)
    {
        StartCoroutine(CompareRollRoutine(rolls,stat, comparison, success,failure));
    }

    /// <summary>
    /// Shows the player's dice against a player stat, with the stat's total in the enemy slot, then
    /// calls success or failure from the comparison.
    /// </summary>
    public IEnumerator CompareRollRoutine(ArrayList rolls, string stat, Func<int, int, bool> comparison, Action success, Action failure = null)
    {
        ResetAttackUI();
        // The enemy name label is reused to show which stat is being tested.
        EnemyName.text = stat.ToUpper();
        int value = CombatController.instance.playerSheet[stat].total;
        int total = 0;
        int roll_shuffle = 8;
        while (roll_shuffle > 0)
        {
            for (int i = 0; i < rolls.Count; i++)
            {
                PlayerDice[i].enabled = true;
                int px = UnityEngine.Random.Range(1, 7);
                PlayerDice[i].sprite = ResourceMaster.GetSprite("dice/" + (px));
            }
            roll_shuffle -= 1;
            yield return new WaitForSeconds(Time.deltaTime * 2);
        }
        for (int i = 0; i < rolls.Count; i++)
        {
            // Each element of rolls must be a boxed int, or this cast throws.
            total += (int)rolls[i];
            PlayerDice[i].sprite = ResourceMaster.GetSprite("dice/" + (rolls[i]));
            PlayerDice[i].enabled = true;
        }
        vs_icon.SetActive(true);
        PlayerAttackValue.text = total.ToString();
        yield return new WaitForSeconds(0.2f * ConfigMaster.GameSpeed);
        EnemyAttackValue.text = value.ToString();
        yield return new WaitForSeconds(0.35f * ConfigMaster.GameSpeed);
        // The comparison receives the roll total first and the stat second. For example, rolls 4
        // and 2 give 6; against a stat of 8, a less-or-equal comparison calls success. Failure
        // runs only when one was supplied.
        if(comparison(total, value))
        {
            success();
        }
        else if (failure != null)
        {
            failure();
        }
        yield return null;
    }
    public void ShowSlash(bool enemy)
    {
        // Passing true picks EnemyHit. If the chosen tween is missing, neither the hit sound
        // notification nor the slash is sent.
        TweenItemColor SlashTween = enemy ? EnemyHit : PlayerHit;
        if (SlashTween != null)
        {
            BBNotificationServer.instance.postNotification("BBPlayCombatHit");
            SlashTween.Show();
        }
    }
    public IEnumerator DieAnimation()
    {
        float deathtime = 0;
        Vector3 init = transform.position;
        // Runs for half a second of accumulated frame time. Because v restarts from init every
        // frame, x jitters up to ten units around the start rather than drifting, while y moves
        // steadily toward the exit target.
        while ((deathtime += Time.deltaTime) <= 0.5f)
        {
            Vector3 v = init;
            v.x += UnityEngine.Random.Range(-10f, 10f);
            v.y = Vector3.Lerp(init, tweener.Exit.MovementTarget.position, deathtime / 0.5f).y;
            transform.position = v;
            yield return null;
        }
        // The panel is hidden only after the shake and drop finish.
        tweener.visible = false;
    }
}
