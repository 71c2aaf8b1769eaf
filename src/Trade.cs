/*
 * Defines a trade link read from a record: IDs and quantities to give and to get, optional caps, a
 * description and one of four presentation styles. IsActiveFor decides whether the character may
 * trade, and applyTrade drops the required items and picks up the purchased ones. DoPopup builds
 * the dialog for the chosen style. The CUSTOM and BET dialogs rewrite the current amounts through
 * their callback, so the amounts applyTrade moves can differ from the record; AUTO and OLD keep
 * the record values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Set from the record's style string: auto, custom or bet; any other value, or none, gives OLD.
/// </summary>
public enum TradeStyle {
	OLD,
	AUTO,
	BET,
	CUSTOM
}

public class TradeLink : PopupLink {

	//[doc='many of the traded items have both a gameId and an ID in the inventory, may not be important anymore']
	//[required=true]
	public string requiredID;
	//[doc='how many you need to make the trade']
	//[required=true]
	public int 	  requiredQuantity;
	/// <summary>
	/// This cap, purchasedMaximum and maximumAllowed apply only when greater than zero; see
	/// IsActiveFor.
	/// </summary>
	public int 	  requiredMaximum;
	/// <summary>
	/// Starts equal to requiredQuantity; the CUSTOM and BET dialog callbacks overwrite it, and
	/// applyTrade drops this amount.
	/// </summary>
	int requiredQuantityCurrent;
	
	//[required=true]
	public string purchasedID;
	//[doc='how many you get from the trade']
	public int    purchasedQuantity;
	public int    purchasedMaximum;
	/// <summary>
	/// The purchased-side counterpart: starts at purchasedQuantity, is rewritten by the dialogs,
	/// and applyTrade picks up this amount.
	/// </summary>
	int purchasedQuantityCurrent;
	/// <summary>
	/// Upper limit for BET amounts; zero leaves the chosen amount unclamped.
	/// </summary>
	int betMaximum;
	
	public string tradeDescription;
	
	//[doc='how many of are none of these allowed during the game']
	public int    maximumAllowed;
	public TradeStyle Style = TradeStyle.OLD;
	bool hideTitles;
	bool hideDescription;
	/// <summary>
	/// Entries from the record's hide list; DoPopup checks item in, item out, description and
	/// title.
	/// </summary>
	List<string> hidingValues = new List<string>();

	public TradeLink(Hashtable aRecord):base(aRecord)
	{
		// Both quantities default to 1 when the record omits them.
		requiredQuantity = 1;
		purchasedQuantity = 1;
		
		if (record["requiredID"] != null) {
			requiredID = record["requiredID"] as string;
		}
		if (record["requiredQty"] != null) {
			// A double from the record is truncated to int; any other value is read as a string
			// through IntFromWorldValue.
			if (record["requiredQty"].GetType() == typeof(double)) {
				double num = (double)record["requiredQty"];
				requiredQuantity = (int)num;
			} else {
				requiredQuantity = Mercury.MercuryFilter.IntFromWorldValue(record["requiredQty"] as string);
			}
		}
		
		if (record["purchasedID"] != null) {
			purchasedID = record["purchasedID"] as string;
		}
		if (record["purchasedQty"] != null) {
			if (record["purchasedQty"].GetType() == typeof(double)) {
				double num = (double)record["purchasedQty"];
				purchasedQuantity = (int)num;
			} else {
				purchasedQuantity = Mercury.MercuryFilter.IntFromWorldValue(record["purchasedQty"] as string);
			}
		}
		
		if (record["description"] != null) {
			tradeDescription = record["description"] as string;
		}

		if (record["maxAllowed"] != null) {
			if (record["maxAllowed"].GetType() == typeof(double)) {
				double num = (double)record["maxAllowed"];
				maximumAllowed = (int)num;
			} else {
				maximumAllowed = Mercury.MercuryFilter.IntFromWorldValue(record["maxAllowed"] as string);
			}
		} else {
			// Without maxAllowed the cap comes from config, and a value of zero or less there
			// turns the cap off.
			maximumAllowed = ConfigManager.instance.intForKey("trade link max allowed default");
		}
		
		if (record["maxRequired"] != null) {
			requiredMaximum = Mercury.MercuryFilter.IntFromWorldValue(record["maxRequired"] as string);
		}

		if (record["maxPurchased"] != null) {
			purchasedMaximum = Mercury.MercuryFilter.IntFromWorldValue(record["maxPurchased"] as string);
		}
		
		if (record["maxBet"] != null) {
			betMaximum = Mercury.MercuryFilter.IntFromWorldValue(record["maxBet"]);
		}
		
		if (record["style"] != null) {
			switch (record["style"] as string) {
				case "auto":
					Style = TradeStyle.AUTO;
					break;
				case "custom":
					Style = TradeStyle.CUSTOM;
					break;
				case "bet":
					Style = TradeStyle.BET;
					break;
				default:
					Style = TradeStyle.OLD;
					break; 
			}
		} else {
			Style = TradeStyle.OLD;
		}

		if (record["hide"] != null) {
			foreach (var hideValue in Mercury.MercuryFilter.ParseArray(record["hide"])) {
				hidingValues.Add(hideValue as string);
			}
		}

		// Copies taken after parsing, so the dialogs can change the traded amounts without
		// touching the record quantities.
		requiredQuantityCurrent = requiredQuantity;
		purchasedQuantityCurrent = purchasedQuantity;
	}
	
	public override LinkType ActiveLinkType()
	{
		// A linktype set on the link takes priority; otherwise the link uses the TRADE type.
		return linktype ?? LinkType.TRADE;
	}

	public override bool IsActiveFor(Character character)
	{
		// Caps come first: holding maximumAllowed of gameID, purchasedMaximum of purchasedID or
		// requiredMaximum of requiredID makes the link inactive. After that it is active when
		// enough required items are held, or when no requiredID is set and requiredQuantity is
		// positive. With requiredQuantity 3 and 2 held, it is inactive unless requiredID is empty.
		if (maximumAllowed > 0 && !Extensions.IsNullOrEmpty(gameID) && character.InventoryItemQuantity(gameID) >= maximumAllowed) {
			return false;
		}
		
		if (purchasedMaximum > 0 && character.InventoryItemQuantity(purchasedID) >= purchasedMaximum) {
			return false;
		}
		
		if (requiredMaximum > 0 && character.InventoryItemQuantity(requiredID) >= requiredMaximum) {
			return false;
		}
		
		if (character.InventoryItemQuantity(requiredID) >= requiredQuantity) {
			return true;
		}
		
		if (character.InventoryItemQuantity(requiredID) > 0 && requiredQuantity == 0) {
			return true;
		}
		
		if(Extensions.IsNullOrEmpty(requiredID) && requiredQuantity > 0){
			return true;
		}
		
		return false;
	}
	
	public void applyTrade(Character character)
	{
		// Re-checks IsActiveFor so the trade runs only while the link is active, then moves the
		// current amounts rather than the record quantities.
		if(IsActiveFor(character) == false){
			return;
		}
		
		character.dropItemWithID(requiredID,requiredQuantityCurrent);
		character.pickupItemWithID(purchasedID,purchasedQuantityCurrent);
		
		// A non-empty gameID is also added as a roll item; the maximumAllowed check in IsActiveFor
		// is made against holdings of gameID.
		if(Extensions.IsNullOrEmpty(gameID))
		{
			return;
		}
		
		BBInventoryItem item = new BBInventoryItem(gameID, "roll", gameID);
		character.pickupItem(item);
	}

	public override void DoPopup(){
		string message = string.Empty;
		// Page buttons are hidden before any style builds its dialog.
		BBNotificationServer.instance.postNotification ("BBHidePageButtons");
		
		switch (Style) {
			case TradeStyle.CUSTOM:
				// A side is null, and so not shown, when its ID is empty or it is listed in hide.
				// The trade-out callback sets both current amounts to the chosen value, making the
				// trade one for one: choosing 5 drops 5 required and gives 5 purchased.
				BBInventoryItem tradeIn = Extensions.IsNullOrEmpty(requiredID) || hidingValues.Contains("item in") ? null : BBGameController.instance.character.InventoryItem(requiredID);
				BBInventoryItem tradeOut = Extensions.IsNullOrEmpty(purchasedID) || hidingValues.Contains("item out") ? null :  ItemWithID(purchasedID, purchasedQuantity);
				PopupPanel.instance.SetupTrade(tradeIn, inMax:0,
				                               getTradeOutMax: delegate(int i) {
														purchasedQuantityCurrent = i;
														requiredQuantityCurrent = i;
														if (tradeOut != null) {
															tradeOut.quantity = i;
														}
														PopupPanel.instance.Trader.ChangeTradeOut(i);
														return i;
				                               },
				                               tradeOut: tradeOut,
				                               itemCountOut: 0,
				                               tradeOutMax: null,
				                               acceptAction: AcceptTrade,
				                               cancelAction: CancelTrade);
				PopupPanel.instance.Trader.SetTradeInButtons(requiredQuantity > 0);
				PopupPanel.instance.Trader.SetTradeOutButtons(purchasedQuantity > 0);
				break;
			case TradeStyle.BET:
				tradeIn = Extensions.IsNullOrEmpty(requiredID) || hidingValues.Contains("item in") ? null : BBGameController.instance.character.InventoryItem(requiredID);
				tradeOut = Extensions.IsNullOrEmpty(purchasedID) || hidingValues.Contains("item out") ? null : ItemWithID(purchasedID, purchasedQuantity);
				PopupPanel.instance.SetupBet(tradeIn, inMax:0,
				                               getTradeOutMax: delegate(int i) {
														// A nonzero betMaximum clamps the bet between
														// requiredQuantity and betMaximum. With
														// requiredQuantity 2 and maxBet 10, a choice of 15
														// becomes 10 and a choice of 1 becomes 2. Both
														// current amounts then take the clamped value.
														if (betMaximum != 0) {
															i = Mathf.Clamp(i, requiredQuantity, betMaximum);
														}

														purchasedQuantityCurrent = i;
														requiredQuantityCurrent = i;
														if (tradeOut != null) {
															tradeOut.quantity = i;
														}
														return i;
				                               },
				                               tradeOut: tradeOut,
				                               itemCountOut: 0,
				                               tradeOutMax: null,
				                               acceptAction: AcceptTrade,
				                               cancelAction: CancelTrade);
				PopupPanel.instance.Better.SetTradeInButtons(requiredQuantity > 0);
				// tradeDescription is overwritten with the filled text, so a later DoPopup works
				// on text whose values are already filled in.
				if (!hidingValues.Contains("description")) {
					Hashtable values = new Hashtable();
					values[requiredID] = requiredQuantity;
					values[purchasedID] = purchasedQuantity;
					tradeDescription = Mercury.MercuryFilter.ReplaceValues(tradeDescription, values);
					message += tradeDescription;
				}
				// The popup text is set only when there is a description to show.
				if (!Extensions.IsNullOrEmpty(message)) {
					PopupPanel.instance.SetPopupContents(message);
				}

				break;
			case TradeStyle.AUTO:
				// One OK button accepts the trade; with the description hidden, the popup shows
				// empty text.
				if (!hidingValues.Contains("description")) {
					Hashtable values = new Hashtable();
					values[requiredID] = requiredQuantity;
					values[purchasedID] = purchasedQuantity;
					tradeDescription = Mercury.MercuryFilter.ReplaceValues(tradeDescription, values);
					message = tradeDescription;
				}
			    PopupPanel.instance.SetPopupContents(message);
				PopupPanel.instance.buttonCount = 1;
				PopupPanel.instance.SetButtonLabel(0,"OK");
			    PopupPanel.instance.SetButtonAction(0, AcceptTrade);
				PopupPanel.instance.ShowPopup();
				break;
			case TradeStyle.OLD:
				// The title comes from the trade title config string, with <item in>, <item in
				// qty>, <item out> and <item out qty> filled from the record quantities, not the
				// current amounts.
				if (!hidingValues.Contains("title")) {
    		        tradeIn = ItemWithID(requiredID, requiredQuantity);
    		        tradeOut = ItemWithID(purchasedID, purchasedQuantity);
    		        string newTitle = ConfigManager.Get<string>("trade title").Replace("<item in>", tradeIn.name).Replace("<item in qty>", tradeIn.quantity.ToString()).Replace("<item out>", tradeOut.name).Replace("<item out qty>", tradeOut.quantity.ToString());
    		        message += newTitle + "\n\n";
				}

				if (!hidingValues.Contains("description")) {
					Hashtable values = new Hashtable();
					values[requiredID] = requiredQuantity;
					values[purchasedID] = purchasedQuantity;
					tradeDescription = Mercury.MercuryFilter.ReplaceValues(tradeDescription, values);
					message += tradeDescription;
				}
				
			    PopupPanel.instance.SetPopupContents(message);
				// Button 0 accepts and button 1 cancels, matching PerformPopupButtonAction.
				PopupPanel.instance.buttonCount = 2;
				PopupPanel.instance.SetButtonLabel(0,ConfigManager.instance.stringForKey("trade accept"));
			    PopupPanel.instance.SetButtonAction(0, AcceptTrade);
				PopupPanel.instance.SetButtonLabel(1,ConfigManager.instance.stringForKey("trade cancel"));
			    PopupPanel.instance.SetButtonAction(1, CancelTrade);
				PopupPanel.instance.ShowPopup();
				break;
		}		
	}

	public override void PerformPopupButtonAction(int actionIndex){
		// Index 0 accepts; any other index cancels.
		if (actionIndex == 0) {
			AcceptTrade();
		} else {
			CancelTrade();
		}
	}
	
	void AcceptTrade()
	{
		// Stats are refreshed after the inventory changes, and the section is marked for reflow
		// once the popup has finished.
		applyTrade(BBGameController.instance.character);
		BBGameController.instance.character.refreshStats();
		BBNotificationServer.instance.postNotification ("BBPlayTradeSound");
		BBNotificationServer.instance.postNotification("ItemTraded");
		FinishPopup();
		BBMasterLayout.instance.setSectionNeedsReflow();
	}
	
	void CancelTrade()
	{
		// Cancelling changes no inventory and does not call FinishPopup.
		return;
	}
}
