/*
 * Handles the scripted commands a book section can trigger: Awake registers each handler under a
 * command name in extraCommands, and each handler reads its settings from a dictionary of
 * arguments. Handlers work on the shared BBGameController character inventory, on the
 * CombatController while a fight runs, and on the dice thrower. Most handlers end by showing a
 * PopupPanel message or by calling MercuryMouseActions.outcomeAction, so that the section flow
 * continues. The remaining public methods serve UI fields and console commands for jumping to a
 * section, adjusting an item by a typed ID, reloading the section and unlocking loaded books.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Tin;
using Mercury;
using Mercury.Book;

public class FFHubGenericActions : MercuryMouseActions
{
    /// <summary>
    /// Supplies the item ID for Pickup(int); the text is used exactly as typed.
    /// </summary>
    public UnityEngine.UI.InputField pickupfield;
    /// <summary>
    /// Its text is parsed as a section number by JumpToQuick.
    /// </summary>
    public UnityEngine.UI.InputField jumptofield;

    /// <summary>
    /// Item types or gameIDs that DropAll keeps unless the command's force drop list names them;
    /// they include stat-like entries such as Stamina and max_Luck.
    /// </summary>
    private List<string> default_ignores = new List<string>() { "hidden", "perk", "knowledge", "ailment",  "extra",
                                                                "Stamina", "Skill", "Luck", "max_Stamina", "max_Skill", "max_Luck",
                                                                "characterName", "section", "roll", "extra", "enemy", "achievement",
                                                                "stat", "defendStat", "lifeStat", "attackStat", "talentStat"};

    void Awake()
    {
        // Each entry maps a command name to its handler. The outcomeAction entry copies the
        // argument dictionary into a Hashtable because that shared handler takes a Hashtable; the
        // other entries point straight at methods below.
        extraCommands["outcomeAction"] = (Dictionary<string, object> a) => MercuryMouseActions.outcomeAction(new Hashtable(a));

        extraCommands["customRoll"] = customRoll;
        extraCommands["combatHit"] = CombatEffect;
        extraCommands["replaceitem"] = ReplaceItems;
        extraCommands["dropall"] = DropAll;
        extraCommands["compareConditions"] = CompareConditions;
        extraCommands["pickupItem"] = Pickup;
        extraCommands["DealDamage"] = DealDamage;
        extraCommands["analyticsEvent"] = AnalyticsEvent;
        extraCommands["SendMessage"] = SendMessage;
        extraCommands["SetAttack"] = SetAttack;
        extraCommands["multiplyItem"] = Multiply;
        extraCommands["rating"] = RatingCheck;
        extraCommands["achievement"] = UnlockAchievement;
    }

    /// <summary>
    /// Builds one outcome table per key of value's outcomes table, titled by that key and stamped
    /// with the caller's gameID, then hands them with the dice counts to BBDiceThrower. Outcomes
    /// come from a Hashtable, so their order follows its enumeration order, not the order written.
    /// </summary>
    public void customRoll(Dictionary<string, object> hash)
    {
        Hashtable value = Mercury.MercuryFilter.ParseHash(hash["value"]);

        List<Hashtable> outcomes = new List<Hashtable>();

        if (value["outcomes"] as Hashtable != null)
        {
            foreach (string k in (value["outcomes"] as Hashtable).Keys)
            {
                Hashtable o = Mercury.MercuryFilter.ParseHash((value["outcomes"] as Hashtable)[k]);
                o["title"] = k;
                if (hash.ContainsKey("gameID")) o["gameID"] = hash["gameID"];
                outcomes.Add(o);
            }
        }

        Dictionary<string,int> dice = new Dictionary<string,int>();

        // dice is either a table of side name to dice count or a single number, which becomes the
        // player's count; for example dice 2 gives {player: 2}.
        if (value["dice"] is Hashtable)
        {
            Hashtable diceTable = value["dice"] as Hashtable;

            foreach (string k in diceTable.Keys)
            {
                dice[k] = Mercury.MercuryFilter.ParseInt(diceTable[k]);
            }
        }
        else
        {
            dice["player"] = Mercury.MercuryFilter.ParseInt(value["dice"]);
        }

        // The thrower is a shared instance, so it is reset and given this GameObject as
        // rollDelegate before each roll.
        BBDiceThrower.instance.reset();
        BBDiceThrower.instance.rollDelegate = this.gameObject;
        BBDiceThrower.instance.RollAndCompareOutcomes(outcomes, dice);
    }

    public void CombatEffect(Dictionary<string, object> hash)
    {
        // Does nothing outside combat. The defaults are target Player, stat Stamina and qty 1. qty
        // is passed to the named stat's UpdateValueAsInt, and a Stamina change also plays the
        // slash effect, with the flag true when the target is not the player.
        if (!CombatController.instance.inCombat) return;

        string target = (hash.ContainsKey("target")) ? hash["target"] as string : "Player";

        string stat = (hash.ContainsKey("stat")) ? hash["stat"] as string : "Stamina";

        int qty = (hash.ContainsKey("qty")) ? hash["qty"].ParseInt() : 1;

        CombatController.instance.Combat_UI.GetStats(target)[stat].UpdateValueAsInt(qty);

        if (stat.ToLower() == "stamina") CombatController.instance.Combat_UI.ShowSlash(target.ToLower() != "player");
    }

    /// <summary>
    /// Drops the full quantity of each inventory entry, applying two filters in order. Anything
    /// whose type or gameID is in ignore drop is always kept; then anything in default_ignores is
    /// kept unless force drop names its type or gameID. For example, Stamina with force drop
    /// [Stamina] is dropped, but not if ignore drop also lists it.
    /// </summary>
    public void DropAll(Dictionary<string, object> hash)
    {
        Hashtable value = Mercury.MercuryFilter.ParseHash(hash["value"]);

        ArrayList forceDrop = (value.ContainsKey("force drop")) ? Mercury.MercuryFilter.ParseArray(value["force drop"]) : null;
        ArrayList ignore = (value.ContainsKey("ignore drop")) ? Mercury.MercuryFilter.ParseArray(value["ignore drop"]) : null;

        Character c = BBGameController.instance.character;

        foreach (string k in c.inventory.Keys)
        {
            BBInventoryItem item = c.InventoryItem(k);

            if (ignore != null && (ignore.Contains(item.type) || ignore.Contains(item.gameID)))
            {
                continue;
            }

            if (default_ignores.Contains(item.type) || default_ignores.Contains(item.gameID))
            {
                if (forceDrop == null || (!forceDrop.Contains(item.type) && !forceDrop.Contains(item.gameID)))
                {
                    continue;
                }
            }

            c.dropItemWithID(item.gameID, item.quantity);
        }
    }

    /// <summary>
    /// Strips the suffix given as value from item names. Each entry whose name ends with the suffix
    /// and is longer than it is dropped, and the shortened name is picked up with the same
    /// quantity, so with suffix _wet, 2 rope_wet become 2 rope. Names no longer than the suffix are
    /// skipped, so a name equal to the suffix never turns into an empty ID.
    /// </summary>
    public void ReplaceItems(Dictionary<string, object> hash)
    {
        if (!hash.ContainsKey("value"))
            return;

        string suffix = hash["value"] as string;

        Character c = BBGameController.instance.character;

        Hashtable inventory = c.inventory;

        if (inventory == null)
            return;

        // Enumerates a copy of the keys so that dropping and picking up items inside the loop does
        // not change the collection being enumerated.
        foreach (string k in new ArrayList(inventory.Keys))
        {
            BBInventoryItem i = c.InventoryItem(k);
            if (i == null || i.name.IsNullOrEmpty()) continue;
            if (i.name.Length <= suffix.Length) continue;
            if (string.Equals(i.name.Substring(i.name.Length - suffix.Length), suffix))
            {
                string newItem = i.name.Substring(0, i.name.Length - suffix.Length);
                int qty = i.quantity;

                c.dropItem(i);
                c.pickupItemWithID(newItem, qty);
            }
        }
    }

    public void UnlockAchievement(Dictionary<string, object> chunk)
    {
        if (chunk == null) return;

        if (chunk.ContainsKey("value"))
        {

        }
    }

    /// <summary>
    /// Defers the rating check: RateAutoCheck is registered as a temporary receiver of the
    /// BookLoaded event rather than run now.
    /// </summary>
    public void RatingCheck(Dictionary<string, object> hash)
    {
        Tin.Events.EventDispatcher.AddTempReceiver(Tin.Events.EventFlag.Book.BookLoaded, OptionsMenu.instance.RateAutoCheck);
    }

    /// <summary>
    /// Runs the first outcome whose condition evaluates true and that names a delegate, passing the
    /// delegate as the chunk type and its args to doChunk. The search stops at that outcome whether
    /// or not doChunk succeeds, and the optional message shows only on success. Which matching
    /// outcome comes first follows Hashtable enumeration order.
    /// </summary>
    public void CompareConditions(Dictionary<string, object> hash)
    {
        List<Hashtable> outcomes = new List<Hashtable>();
        Hashtable h = hash["outcomes"] as Hashtable;

        if (h != null)
        {
            foreach (string k in h.Keys)
            {
                Hashtable o = Mercury.MercuryFilter.ParseHash(h[k]);
                o["title"] = k;
                if (hash.ContainsKey("gameID")) o["gameID"] = hash["gameID"];
                outcomes.Add(o);
            }
        }

        foreach (Hashtable outcome in outcomes)
        {
            if (MercuryFilter.evaluate(outcome["condition"] as string) && outcome.ContainsKey("delegate"))
            {
                if (doChunk(new Hashtable() { { "type", outcome["delegate"] }, { "args", outcome["args"] } }))
                {
                    if (outcome.ContainsKey("message"))
                    {
                        // Dismissing the message continues the flow through outcomeAction.
                        PopupPanel.PopupSingleButton(outcome["message"] as string, "OK", () => MercuryMouseActions.outcomeAction(null));
                    }

                    Debug.Log("completed outcome " + outcome["condition"]);
                }
                break;
            }
        }
    }

    /// <summary>
    /// args may be a table of item ID to quantity, or a list whose entries are either an ID, picked
    /// up once, or such a table; for example [sword, {gold: 5}] adds 1 sword and 5 gold.
    /// </summary>
    public void Pickup(Dictionary<string, object> args)
    {
        Debug.Log("Picking up objects");
        if (args.ContainsKey("args"))
        {
            if (args["args"] is Hashtable)
            {
                Hashtable items = args["args"] as Hashtable;

                foreach (string k in items.Keys)
                    BBGameController.instance.character.pickupItemWithID(k, items[k].MercuryParseInt());
            }
            else if (args["args"] is ArrayList)
            {
                ArrayList items = args["args"] as ArrayList;
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i] is string)
                        BBGameController.instance.character.pickupItemWithID(items[i] as string, 1);
                    else if (items[i] is Hashtable)
                        foreach (string k in (items[i] as Hashtable).Keys)
                            BBGameController.instance.character.pickupItemWithID(k, (items[i] as Hashtable)[k].MercuryParseInt());
                }
            }
        }

        if (args.ContainsKey("message"))
        {
            string m = args["message"] as string;
            // With a message, the flow continues only after OK, which hides the panel and all UI,
            // requests a book reload and then calls outcomeAction; without a message the flow
            // continues at once.
            PopupPanel.PopupSingleButton(m, "OK",
                () =>
                {
                    PopupPanel.instance.Hide();
                    Tin.Events.EventDispatcher.Post(Tin.Events.EventFlag.UI.HideAll);
                    Tin.Events.EventDispatcher.Post(Tin.Events.EventFlag.Global.ReloadBook);
                    MercuryMouseActions.outcomeAction(null);
                }
            );
        }
        else
            MercuryMouseActions.outcomeAction(null);
    }

    /// <summary>
    /// damage and target are each read from the top-level arguments first and from the nested args
    /// table otherwise; a missing one is only logged. In combat the damage goes to the enemy
    /// sheet's TakeHit for the named target. Outside combat only target player counts: damage 3
    /// with target player drops 3 Stamina.
    /// </summary>
    public void DealDamage(Dictionary<string, object> args)
    {
        Hashtable act = (args.ContainsKey("args")) ? args["args"] as Hashtable : null;

        object oDamage;
        if (!args.TryGetValue("damage", out oDamage))
        {
            if (act == null || act["damage"] == null)
                Debug.Log("Could not find damage value for DealDamage call!");
            else
                oDamage = act["damage"];
        }

        object oTarget;
        if (!args.TryGetValue("target", out oTarget))
        {
            if (act == null || act["target"] == null)
                Debug.Log("Could not find target value for DealDamage call!");
            else
                oTarget = act["target"];
        }

        if (BBGameController.CurrentScenario == "combat")
        {
            CombatController.instance.enemySheet.TakeHit(oTarget as string, oDamage.ParseInt());
        }
        else if (string.Equals(oTarget as string, "player"))
        {
            BBGameController.instance.character.dropItemWithID("Stamina", oDamage.ParseInt());
        }

        if (args.ContainsKey("message"))
        {
            PopupPanel.PopupSingleButton(args["message"] as string, "OK",
            () =>
            {
                MercuryMouseActions.outcomeAction(null);
            }
            );
        }
        else
            MercuryMouseActions.outcomeAction(null);
    }

    /// <summary>
    /// Only valid during combat. target, roll and skill use the same lookup as DealDamage, top
    /// level before the nested args. The roll is given to SetAttackValue before the skill goes to
    /// AddAttackValue, and each is skipped when missing; both are converted with IntFromWorldValue.
    /// </summary>
    public void SetAttack(Dictionary<string, object> args)
    {
        if (BBGameController.CurrentScenario != "combat")
        {
            Debug.Log("Cant use SetAttack function outside of combat!");
            return;
        }

        Hashtable act = (args.ContainsKey("args")) ? args["args"] as Hashtable : null;

        object oTarget = null;
        if (!args.TryGetValue("target", out oTarget))
        {
            if (act == null || act["target"] == null)
                Debug.Log("Could not find target value for SetAttack call!");
            else
                oTarget = act["target"];
        }

        object roll;
        if (!args.TryGetValue("roll", out roll))
        {
            if (act == null || act["roll"] == null)
                Debug.Log("Could not find roll value for SetAttack call!");
            else
                roll = act["roll"];
        }

        if (roll != null)
            CombatController.instance.SetAttackValue(oTarget as string, MercuryFilter.IntFromWorldValue(roll));

        object skill;
        if (!args.TryGetValue("skill", out skill))
        {
            if (act == null || act["skill"] == null)
                Debug.Log("Could not find skill value for SetAttack call!");
            else
                skill = act["skill"];
        }

        if (skill != null)
            CombatController.instance.AddAttackValue(oTarget as string, MercuryFilter.IntFromWorldValue(skill));

        Debug.Log("Set attack value for " + oTarget + " to " + roll);

        if (args.ContainsKey("message"))
        {
            PopupPanel.PopupSingleButton(args["message"] as string, "OK",
                () =>
                {
                    MercuryMouseActions.outcomeAction(null);
                }
            );
        }
        else
            MercuryMouseActions.outcomeAction(null);
    }

    /// <summary>
    /// Requires an event name, then copies each optional argument it finds into a parameters
    /// dictionary under an fb_ key, converting number to an int; absent keys are left out.
    /// </summary>
    public void AnalyticsEvent(Dictionary<string, object> args)
    {
        if (!args.ContainsKey("event"))
        {
            Debug.LogError("Analytics Event doesnt have an event name tied to it!");
            return;
        }

        string eventName = args["event"] as string;

        Dictionary<string, object> parameters = new Dictionary<string, object>();

        if (args.ContainsKey("ID"))
        {
            parameters["fb_content_id"] = args["ID"];
        }

        if (args.ContainsKey("description"))
        {
            parameters["fb_description"] = args["description"];
        }

        if (args.ContainsKey("level"))
        {
            parameters["fb_level"] = args["level"];
        }

        if (args.ContainsKey("success"))
        {
            parameters["fb_success"] = args["success"];
        }

        if (args.ContainsKey("content"))
        {
            parameters["fb_content_type"] = args["content"];
        }

        if (args.ContainsKey("number"))
        {
            parameters["fb_num_items"] = MercuryFilter.IntFromWorldValue(args["number"]);
        }
    }

    /// <summary>
    /// Shows message on a one-button popup labelled OK, or labelled by label, and continues the
    /// flow through outcomeAction when dismissed. With no message it logs an error and returns, so
    /// the flow does not continue.
    /// </summary>
    public void SendMessage(Dictionary<string, object> args)
    {
        string message = string.Empty;

        if (!args.ContainsKey("message"))
        {
            Debug.LogError("FFHubGenericActions.SendMessage: Event doesn't have a message to show");
            return;
        }
        else
        {
            message = args["message"] as string;
        }

        string label = "OK";
        if (args.ContainsKey("label"))
        {
            label = args["label"] as string;
        }

        Debug.Log("sending message: " + message);

        PopupPanel.PopupSingleButton(message, label, () => { MercuryMouseActions.outcomeAction(null); });
    }

    /// <summary>
    /// Converts all of item in into item out at multiplier per unit, with a default of 1, and
    /// stores the result in args value. For example, 4 silver with multiplier 3 gives 12 of item
    /// out and removes the 4 silver. Message placeholders are filled from args, value included, and
    /// OK passes args on to outcomeAction. rollDidComplete runs whether or not there is a message.
    /// </summary>
    public void Multiply(Dictionary<string, object> args)
    {
        object multiplier = args.ContainsKey("multiplier") ? args["multiplier"] : 1;

        if (args.ContainsKey("item in"))
        {
            int inQty = BBGameController.instance.character.InventoryItemQuantity(args["item in"] as string);
            int outQty = inQty * MercuryFilter.IntFromWorldValue(multiplier);
            BBGameController.instance.character.pickupItemWithID(args["item out"] as string, outQty);
            BBGameController.instance.character.dropItemWithID(args["item in"] as string, inQty);
            args["value"] = outQty;
        }

        Debug.Log(args["value"]);

        if (args.ContainsKey("message"))
        {
            string message = args["message"] as string;
            message = MercuryFilter.ReplaceValues(message, new Hashtable(args));
            PopupPanel.PopupSingleButton(message, "OK", () => { MercuryMouseActions.outcomeAction(new Hashtable(args)); });
        }

        BBMasterLayout.instance.rollDidComplete();
    }

    /// <summary>
    /// Finds the first action on an item held in positive quantity whose cause equals message, and
    /// returns true with that action in the out parameter. When nothing matches, the item has no
    /// actions or its quantity is zero, action is null and false is returned.
    /// </summary>
    public static bool CheckItemAction(BBInventoryItem item, string message, out Hashtable action)
    {
        action = null;
        if (item.quantity > 0 && item.action != null)
        {
            for (int i = 0; i < item.action.Count; i++)
            {
                action = item.action[i] as Hashtable;

                if (action.ContainsKey("cause") && string.Equals(action["cause"] as string, message))
                {
                    return true;
                }
            }
        }
        // Resets action because the loop leaves the last inspected table in it.
        action = null;
        return false;
    }

    public void JumpToQuick()
    {
        // Parses the field text as a section number and jumps there.
        int dest = Mercury.MercuryFilter.ParseInt(jumptofield.text);
        BBMasterLayout.instance.jumpToSection(dest);
    }

    public void JumpToQuick_EndEdit(string s)
    {
    }

    /// <summary>
    /// Adjusts the item named in pickupfield by num: a positive value picks up num, a negative one
    /// drops -num, and zero does nothing; for example -3 drops 3. Each change logs the resulting
    /// quantity.
    /// </summary>
    public void Pickup(int num)
    {
        if (num > 0)
        {
            BBGameController.instance.character.pickupItemWithID(pickupfield.text, num);
            TIN.Log("Picking up " + num + " " + pickupfield.text + ", inventory at " + BBGameController.instance.character.InventoryItemQuantity(pickupfield.text));
        }
        else if (num < 0)
        {
            BBGameController.instance.character.dropItemWithID(pickupfield.text, -num);
            TIN.Log("Dropping " + -num + " " + pickupfield.text + ", inventory at " + BBGameController.instance.character.InventoryItemQuantity(pickupfield.text));
        }
    }

    /// <summary>
    /// Console command; it and ReloadBook both reparse the current section through ActionControl.
    /// </summary>
    [ConsoleCommand("reloadbook", "Reloads the current book, reparsing the current section", "debug")]
    public static void ReloadBookStatic(params string[] args)
    {
        ActionControl.ReloadSection();
    }

    public void ReloadBook()
    {
        ActionControl.ReloadSection();
    }

    /// <summary>
    /// Console command that marks every loaded book as purchased by completing its purchase through
    /// the active IAPManager.
    /// </summary>
    [ConsoleCommand("unlockall", "Unlocks all books", "debug")]
    public static void UnlockAllBooks(params string[] args)
    {
        foreach (Book book in BBGameController.LoadedBooks.Values)
        {
            IAPManager.activeInstance.CompletePurchase(book.bookData);
        }
    }
}
