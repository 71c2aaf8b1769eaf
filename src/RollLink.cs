/*
 * Resolves a story link by rolling dice and turning the result into items, stat values and popup
 * text. One constructor reads a plain dice count plus a comparison item or stat. The other reads
 * named dice groups, outcome tables and base values. RollWithDiceThrower or QuickRoll hands the
 * dice to a BBDiceThrower, and the results come back through RollDidCompleteWithTotal, which
 * totals them, applies matching outcomes, grants the link item and calls ApplyRoll. The popup
 * methods read playerRoll, success and actual_outcome, so they only show the roll once that
 * callback has run; subclasses change the trial rule or the message keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Tin;
using Mercury;

public class RollLink : StoryLink
{
	public string 	gameID = null;
	public string 	comparison_value = null; /* used e.g. in trials and title words */
	public int 		playerRoll = 0;
	/// <summary>
	/// Set by ApplyRoll and read by the subclasses to choose pass or fail texts and buttons.
	/// </summary>
	protected bool 	success = false;

	private List<Hashtable> outcomes = null;
	private Hashtable actual_outcome = null;
	private Hashtable basevalues = null;

	/// <summary>
	/// Maps a dice group name to its number of dice; it stays null unless the custom constructor
	/// finds "dice", and a non-null value switches rolling and totalling into grouped mode.
	/// </summary>
	private Dictionary<string, int> rolls = null;

	public int diceCount = 2;

    public RollLink(Hashtable aRecord) : base(aRecord)
    {
		// JSON numbers arrive as double while text values are parsed, so 3.0 and "3" both give
		// three dice.
		if (record["dice"] != null && record["dice"] as string != string.Empty ) {
			if (record["dice"].GetType() == typeof(double)){
				double d = (double)record["dice"];
				diceCount = (int)d;   // no need to convert it, cuz the json did that.
			}
		    else {
				diceCount = int.Parse(record["dice"] as string);
            }
			
		}
		
		if (record["gameID"] != null) {
			gameID = record["gameID"] as string;
		}
		
		if (record["item"] != null) {
			comparison_value = record["item"] as string;
		}
		
		// Read after "item", so when a record has both keys the stat ID wins.
		if (record["statID"] != null) {
			comparison_value = record["statID"] as string;
		}

    }

	public RollLink(Hashtable aRecord, bool custom) : base(aRecord)
	{
		if (record["dice"] != null) {
			rolls = new Dictionary<string, int>();
			diceCount = 0;
			// A table of groups such as player 2 and enemy 1 gives a diceCount of 3; a single
			// number becomes one "player" group.
			if (record["dice"] is Hashtable) {
				var diceTable = record["dice"] as Hashtable;
				if (diceTable != null) {
					foreach (string key in diceTable.Keys) {
						int value = diceTable[key].ParseInt();
						rolls[key] = value;
						diceCount += value;
					}
				} else {
					Debug.LogError("Error parsing rolls from custom roll link!");
				}
			} else {
				rolls["player"] = record["dice"].ParseInt();
				diceCount = record["dice"].ParseInt();
			}
		}
		
		if (record["gameID"] != null) {
			gameID = record["gameID"] as string;
		}

		var outcomeTable = record["outcomes"] as Hashtable;
		outcomes = new List<Hashtable>();
		if (outcomeTable != null) {
			foreach (string key in outcomeTable.Keys) {
				var outcome = outcomeTable[key].ParseHash();
				// The outcome's key becomes its title, which is copied into the results when the
				// outcome matches.
				outcome["title"] = key;
				outcomes.Add(outcome);
			}
		}
		basevalues = record["basevalues"].ParseHash();
	}

	public override LinkType ActiveLinkType () 
	{
		return linktype ?? LinkType.ROLL;
	}

	public virtual bool IsSimpleRoll ()
	{
		return true;
	}

    public override bool IsActiveFor(Character character)
    {
		//first test is for disabling links that we've already used on a previous pass through a text
		if (character.carryingItem(gameID)){
			return false;
		}
		return true;
    }

	public virtual void RollWithDiceThrower (BBDiceThrower thrower)
	{
	    BBNotificationServer.instance.postNotification("BBDisableNavButtons");
		if (rolls != null) {
			// Only the grouped path sets delegateTarget, which outcome delegates are sent to.
			delegateTarget = thrower.rollDelegate;
			thrower.RollFromDict(rolls);
		}else{
			// The clamp writes back to the field, so the lower count is kept for later rolls.
			if (diceCount > 6) {
				diceCount = 6;
			}
			thrower.throwDice(diceCount);
		}
	}
	
	public virtual void QuickRoll (BBDiceThrower thrower)
	{
		if (diceCount > 6) {
			diceCount = 6;
		}
		
		// Skips the throwing animation and passes six-sided values straight to the thrower's
		// result handler.
		ArrayList rollArray = RandomDiceValues(diceCount);
		thrower.rollAction(rollArray);
	}

	public virtual void RollDidCompleteWithTotal (ArrayList rollarray)
	{
		Hashtable results = new Hashtable();
		playerRoll = 0;

		// Dice are used in group order; with player 2 and enemy 1 and rolls 4, 2, 5, player totals
		// 6, enemy 5, and playerRoll is 6.
		if (this.rolls != null) {
			playerRoll = 0;
			int diceIndex = 0;
			Hashtable rollHash = new Hashtable();
			foreach (string key in this.rolls.Keys) {
				int groupTotal = 0; 
				for(int i=0; i<this.rolls[key]; i++)
				{
					if (diceIndex >= rollarray.Count) {
						Debug.LogError("[Roll Link] Error - requires more dice than are given! Has " + rollarray.Count + ", requires " + diceIndex);
						continue;
					}
					// Only the "player", "default" or empty-named groups count toward playerRoll;
					// other groups are totalled only under their own name.
					if (key == "player" || key == "default" || key == string.Empty) {
						playerRoll += (int)rollarray[diceIndex];
					}
					groupTotal += (int)rollarray[diceIndex];
					diceIndex++;
				}
				rollHash[key] = groupTotal;
			}
			results["rolls"] = rollHash;
		}else{
			playerRoll = 0;
			// Without groups every die counts toward the player, and the total is stored under
			// "player" so outcome conditions can use it.
			foreach (int num in rollarray) {
				playerRoll += num;
			}
			results["rolls"] = new Hashtable();
			(results["rolls"] as Hashtable)["player"] = playerRoll;
		}

		if (outcomes != null) {
			foreach (Hashtable outcome in outcomes) {
				// An outcome without a condition is evaluated as "1"; every matching outcome is
				// applied in turn, and later ones overwrite keys written by earlier ones.
				string condition = outcome["condition"] != null ? outcome["condition"] as string : "1";
				if (condition.evaluateString(results["rolls"] as Hashtable) == 1) {
					results["title"] = outcome["title"];
					// Strings, tables and lists in the outcome have roll placeholders filled from
					// the group totals before they are copied into the results.
					foreach (string key in outcome.Keys) {
						if (outcome[key] is string) {
							results[key] = (outcome[key] as string).ReplaceValues(results["rolls"] as Hashtable);
						}else if (outcome[key] is Hashtable) {
							results[key] = (outcome[key] as Hashtable).ReplaceValues(results["rolls"] as Hashtable);
						}else if (outcome[key] is ArrayList) {
							results[key] = (outcome[key] as ArrayList).ReplaceValues(results["rolls"] as Hashtable);
						}else{
							results[key] = outcome[key];
						}
					}
					if (!(outcome["delegate"] as string).IsNullOrEmpty()) {
						// send a message to the current root game object.
						if (!MercuryMouseActions.doChunk(outcome["delegate"] as string, results.ToDict())) {
							delegateTarget.SendMessage(outcome["delegate"] as string, results, SendMessageOptions.RequireReceiver);
						}
					}else if (!(outcome["gameID"] as string).IsNullOrEmpty()) {
						// The quantity text may refer to roll totals; it defaults to 1 when
						// absent.
						int qty = outcome["qty"] != null ? (outcome["qty"] as string).ReplaceValues(results["rolls"] as Hashtable).ParseInt() : 1;
						BBInventoryItem item = new BBInventoryItem((string)outcome["gameID"], "roll", (string)outcome["gameID"], qty);
						BBGameController.instance.character.pickupItem(item);
					}
				}
			}
		}
		

		
		// The link item gets the roll as its quantity before the trial is graded, and the results
		// are kept for the popup methods.
		this.PickupLinkItem(playerRoll);
		this.ApplyRoll(playerRoll);
		actual_outcome = results;
	}

	/// <summary>
	/// Without the comparison item the roll becomes its quantity; otherwise rolling at or below the
	/// held amount passes, so holding 8 a roll of 7 gives gameID plus "PASS" and a roll of 9 gives
	/// gameID plus "FAIL".
	/// </summary>
	protected virtual void ApplyRoll (int total)
	{
		if (this.comparison_value != null) {	//for item trials, used [as stat name] in stat trials
			//this links to an item ID
			BBInventoryItem item = BBGameController.instance.character.InventoryItem(this.comparison_value);
		   if (item == null)
		   {
			   //us the roll as the item quantity
			   BBGameController.instance.character.pickupItemWithID(comparison_value, total, 0);
			
		   }else{
			   if (total <= item.quantity) 
			   {
				   //passed the trial
				   string pass_id = gameID + "PASS";
				   success = true;
				   
				   BBInventoryItem result_item = new BBInventoryItem(pass_id,"roll",pass_id,1);
				   BBGameController.instance.character.pickupItem(result_item);
			   }
			   else
			   {
				   //failed the trial
				   
				   string fail_id = gameID + "FAIL";
				   success = false;
				   BBInventoryItem result_item = new BBInventoryItem(fail_id,"roll",fail_id,1);
				   BBGameController.instance.character.pickupItem(result_item);
			   }
			}
		}
	}
	
	public void PickupLinkItem (int quantity)
	{
		// Without a gameID no item is given.
		if (gameID.IsNullOrEmpty()) {
			return;
		}
		
		BBInventoryItem linkItem = new BBInventoryItem(gameID, "roll", gameID, quantity);
		BBGameController.instance.character.pickupItem(linkItem);
	}

	public virtual string MultipartRollPopupIntroContent ()
	{
		string output = ConfigManager.instance.stringForKey("roll intro");
		
		return output;
	}

	public virtual string MultipartRollPopupIntroOKButton ()
	{
		return ConfigManager.instance.stringForKey("roll intro ok");
	}

	public string SimpleRollPopupContent ()
	{
		// An outcome message wins over the configured default; every roll placeholder is then
		// filled before outcome values, world values and the comparison value.
		string output = actual_outcome != null ? ConfigMessage(actual_outcome["message"] as string) : ConfigMessage();
		output = output.Replace("<insert>", ""+playerRoll)
			.Replace("<rollValue>", ""+playerRoll)
			.Replace("<roll>", ""+playerRoll)
			.Replace("<skillValue>", ""+playerRoll);
	    output = output.ReplaceValues(actual_outcome);
	    output = MercuryFilter.StringFromWorldValue(output);
	    output = output.Replace("<passValue>", comparison_value);
		return output;
	}

	protected virtual string ConfigMessage (string input = null)
	{
		return input ?? ConfigManager.Get<string>("roll final");
	}
	
	public virtual string SimpleRollPopupOkButton ()
	{
		return ConfigManager.instance.stringForKey("roll finish");
	}
	
	public virtual string FinalSoundName ()
	{
		return null;
	}
	
	public override void Finish ()
	{
		//override this function with any behaviours you want to perform when the user continues from this link
		if (string.Equals(comparison_value, "Luck", System.StringComparison.OrdinalIgnoreCase)) {
			BBGameController.instance.character.dropItemWithID(comparison_value, 1);

		}
	}

	public static ArrayList RandomDiceValues (int diceCount)
	{
		ArrayList values = new ArrayList();
		for (int i=0; i<diceCount; i++) {
			// Unity's integer Random.Range excludes the upper bound, so each die is 1 to 6.
			int roll = Random.Range(1,7);
			values.Add(roll);
		}
		
		return values;
	}


}

/// <summary>
/// Keeps the base trial rule and only picks skill-specific pass or fail text and button labels from
/// success.
/// </summary>
public class SkillLink : RollLink
{
	public string statID = "fitness";
	public int diceResultsTotal=0;

    public SkillLink(Hashtable aRecord) : base(aRecord)
    {
		if (record["statID"] != null){
			statID = record["statID"] as string;
		}
    }

	public override LinkType ActiveLinkType() 
	{
		return linktype ?? LinkType.ROLL;
	}

	protected override string ConfigMessage (string input = null)
	{
        // A message passed in from an outcome is used unchanged; the config key is only needed
        // when there is none.
        if (success == false){
			return input ?? ConfigManager.Get<string>("skill roll fail");
		}else{
			return input ?? ConfigManager.Get<string>("skill roll pass");
		}
	}

	public override string SimpleRollPopupOkButton ()
	{
		if (success) {
			return ConfigManager.instance.stringForKey("skill roll pass finish");
		}else{
			return ConfigManager.instance.stringForKey("skill roll fail finish");
		}
	}
}

/// <summary>
/// Same as the skill variant but with the luck message keys; the Luck drop in the base Finish still
/// applies.
/// </summary>
public class LuckRollLink : RollLink
{
		public string statID = "fitness";
		public int diceResultsTotal=0;
        private int luckStat;
		
		public LuckRollLink(Hashtable aRecord) : base(aRecord)
		{
			if (record["statID"] != null){
				statID = record["statID"] as string;
			}
		}
		
		public override LinkType ActiveLinkType() 
		{
			return linktype ?? LinkType.ROLL;
		}
		
		protected override string ConfigMessage (string input = null)
		{
			if (success == false){
				return input ?? ConfigManager.Get<string>("luck roll fail");
			}else{
				return input ?? ConfigManager.Get<string>("luck roll pass");
			}
		}
		
		public override string SimpleRollPopupOkButton ()
		{
			if (success) {
				return ConfigManager.instance.stringForKey("luck roll pass ok");
			}else{
				return ConfigManager.instance.stringForKey("luck roll fail ok");
			}
		}
		
}

/// <summary>
/// Sets the stat named by comparison_value to the roll plus a fixed base instead of grading a
/// trial.
/// </summary>
public class StatRollLink : RollLink
{
	public int baseValue = 0;
	public string statID = null;
	
	private int newStatQuantity;
	
    public StatRollLink(Hashtable aRecord) : base(aRecord)
    {
		if (record["base"] != null) {
			if (record["base"].GetType() == typeof(double)){
				double d = (double)record["base"];
				baseValue = (int)d;   // no need to convert it, cuz the json did that.
			}
		    else {
				baseValue = int.Parse(record["base"] as string);
            }
			
		}
		
		if (record["statID"] != null){
			statID = record["statID"] as string;
		}
    }

	public override LinkType ActiveLinkType() 
	{
		return linktype ?? LinkType.STAT;
	}
	
	protected override void ApplyRoll (int total)
	{
		// Raises the total to at least the number of dice; with 2 dice, base 4 and a roll of 7 the
		// stat becomes 11.
		if (total < diceCount) {
			total = diceCount;
		}
		
		if (total < diceCount) {
			total = diceCount;
		}
		
		// playerRoll is overwritten here, so the popup shows the clamped roll.
		playerRoll = total;
		total += baseValue;
		
		newStatQuantity = total;
		
		BBGameController.instance.character.pickupItemWithID(comparison_value, newStatQuantity, 0);
	}
	
	protected override string ConfigMessage (string input = null)
	{
		string output = input ?? ConfigManager.Get<string>("stat roll final");
		output = output.Replace ("<insert>", ""+playerRoll);
		output = output.Replace ("<base>", ""+baseValue);
		output = output.Replace ("<total>", ""+newStatQuantity);
		
		// The <name> placeholder stays in the text when no game object has this stat ID.
		Hashtable displayItem = BBGameController.instance.book.gameObjectWithID(statID);
		if (displayItem == null)
		{
			Debug.Log("CANNOT FIND GAME ID: " + statID + ", this could be bad");
		}else{
			string displayName = displayItem["name"] as string;
			output = output.Replace ("<name>", displayName);
		}
		
		
		return output;
	}

	/// <summary>
	/// Empty so that stat rolls do not use up Luck on continue.
	/// </summary>
	public override void Finish ()
	{
		
	}
}
