/*
 * A roll link whose dice total changes the inventory quantity named by modID. The total is raised
 * to at least the dice count, offset by base and scaled by multiplier, then either picked up as a
 * new item or added to the existing quantity.
 */
using Mercury;
using System.Collections;
using UnityEngine;

public class ModRollLink : RollLink
{
    public int baseValue;

    public string modID;
    public int multiplier;

    int oldStatQuantity;
    int newStatQuantity;

    public ModRollLink(Hashtable aRecord) : base(aRecord)
    {
        if (record["multiplier"] != null)
            multiplier = MercuryFilter.IntFromWorldValue(record["multiplier"]);

        if (record["base"] != null)
            baseValue = MercuryFilter.IntFromWorldValue(record["base"]);

        if (record["modID"] != null)
            modID = record["modID"] as string;
    }
    protected override void ApplyRoll(int total)
    {
        // Example: a total of 5 with base 3 and multiplier -2 becomes -16, so playerRoll shows 16
        // and a held quantity of 10 drops to 0. Without a record entry, multiplier stays 0 and
        // every change is 0.
        if (total < diceCount)
            total = diceCount; //Can't roll lower than the number of dice

        total += baseValue;
        total *= multiplier;

        playerRoll = Mathf.Abs(total);

        // A missing item is picked up with the signed total. An existing one keeps a quantity of
        // zero or above.
        var stat = BBGameController.instance.character.InventoryItem(modID);
        if (stat == null)
        {
            BBGameController.instance.character.pickupItemWithID(modID, total, 0);
        }
        else
        {
            oldStatQuantity = stat.quantity;
            newStatQuantity = oldStatQuantity + total;

            if (newStatQuantity < 0)
                newStatQuantity = 0;

            stat.resetQuantity(newStatQuantity);
        }
    }

    protected override string ConfigMessage(string input = null)
    {
        // Text passed in takes precedence over the configured "modroll final" message.
        return input ?? ConfigManager.Get<string>("modroll final");
    }

    public override string SimpleRollPopupOkButton()
    {
        return ConfigManager.instance.stringForKey("roll finish");
    }
}
