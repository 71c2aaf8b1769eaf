/*
 * A trade offer built from its record's quantity, description and pickup limit. DoPopup offers
 * accept and cancel; accepting runs ApplyTrade, which grants the item and adds flag items.
 * IsActiveFor counts those flag items to switch the link off once its limits are reached.
 */
using System.Collections;

public class ItemLink : PopupLink
{
    public int quantity;
    public string tradeDescription;

    /// <summary>
    /// Defaults to one trade per item unless the record sets another limit.
    /// </summary>
    public int pickupsAllowed = 1;


    public ItemLink(Hashtable aRecord) : base(aRecord)
    {
        quantity = 1;
        if (record["qty"] != null)
        {
            quantity = BBSystemHelper.intFromHashObject(record["qty"]);
        }

        if (record["description"] != null)
        {
            tradeDescription = record["description"] as string;
        }

        if (record["pickupsAllowed"] != null)
        {
            pickupsAllowed = BBSystemHelper.intFromHashObject(record["pickupsAllowed"]);
        }
    }

    public override LinkType ActiveLinkType()
    {
        return linktype ?? LinkType.ITEM;
    }

    public override bool IsActiveFor(Character character)
    {
        // This replaces PopupLink's check, so holding the item itself does not disable the link.
        // For example, with pickupsAllowed 2 and one per-item flag held, the link stays active; at
        // two flags it turns off.
        string pickupIDStr = "traded" + gameID;

        if (character.InventoryItemQuantity(pickupIDStr) >= pickupsAllowed)
            return false;

        // A value of zero or less means there is no per-section limit, and the shared
        // "tradeWasMade" count is then ignored.
        int maxTrades = ConfigManager.instance.intForKey("maximumTradesPerSection");
        if (maxTrades > 0)
        {
            int madeTrades = character.InventoryItemQuantity("tradeWasMade");
            if (madeTrades >= maxTrades)
                return false;
        }

        return true;
    }

    public void ApplyTrade(Character character)
    {
        // Repeating the check here stops a trade from going through once either limit has been
        // reached.
        if (!IsActiveFor(character))
            return;

        character.pickupItemWithID(gameID, quantity);
        string tradeID = "traded" + gameID;

        // The per-item flag and the section-wide flag are the IDs whose quantities IsActiveFor
        // compares against the limits.
        BBInventoryItem tradeFlag = new BBInventoryItem(tradeID, "trade", tradeID);
        character.pickupItem(tradeFlag);

        BBInventoryItem tradeMadeFlag = new BBInventoryItem("tradeWasMade", "trade", "tradeWasMade");
        character.pickupItem(tradeMadeFlag);
    }

    public override void DoPopup()
    {
        BBNotificationServer.instance.postNotification("BBHidePageButtons");

        string tradeStatement = ConfigManager.instance.stringForKey("item description");
        // The configured text carries an "<insert>" placeholder that is filled with this link's
        // description.
        tradeStatement = tradeStatement.Replace("<insert>", tradeDescription);
        PopupPanel.instance.SetPopupContents(tradeStatement);

        PopupPanel.instance.buttonCount = 2;
        PopupPanel.instance.SetButtonLabel(0, ConfigManager.instance.stringForKey("item accept"));
        PopupPanel.instance.SetButtonAction(0, AcceptTrade);

        PopupPanel.instance.SetButtonLabel(1, ConfigManager.instance.stringForKey("item cancel"));
        PopupPanel.instance.SetButtonAction(1, CancelTrade);

        PopupPanel.instance.ShowPopup();
    }

    public override void PerformPopupButtonAction(int actionIndex)
    {
        // Index 0 accepts; any other index cancels.
        if (actionIndex == 0) AcceptTrade();
        else CancelTrade();
    }

    void AcceptTrade()
    {
        ApplyTrade(BBGameController.instance.character);
        // Stats are refreshed before FinishPopup tells the delegate that the popup is done.
        BBGameController.instance.character.refreshStats();

        FinishPopup();
    }

    void CancelTrade()
    {
        FinishPopup();
    }
}
