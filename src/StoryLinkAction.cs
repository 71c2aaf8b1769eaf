/*
 * Drives one story-link button on a page. OnClick routes by link kind: roll links go to dice or
 * combat, and popup links open their own popup. Conjure and section links apply item pickups and
 * drops, then hand over to the master layout. Dice results return through RollDidFinishWithValues.
 * Its result popup calls PopupDismissed, which plays the final sound, unlocks menus, finishes the
 * link and autosaves. Several delegate methods below take a Hashtable of link arguments, fill
 * placeholders in a message, show it and change the character's inventory.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Tin;

/// <summary>
/// Awake finds the scene object named DiceThrower and the one tagged masterLayout; the roll and
/// layout calls below use both.
/// </summary>
public class StoryLinkAction : MonoBehaviour, IPointerDownHandler, IPointerUpHandler{
	
	[SerializeField]
	private Button main;
	[SerializeField]
	private Button icon;
	[SerializeField]
	private Image rim;
	
	
	public Vector3 baseSize;
	public BBMasterLayout linkDelegate;
	public StoryLink storyLink;
	public string id;
	
	BBDiceThrower diceThrower;
	BBMasterLayout masterLayout;
	
	/// <summary>
	/// Found by name on the first popup dismissal and cached for later ones.
	/// </summary>
	GameObject soundFX;
	/// <summary>
	/// The link's final sound name from the latest roll; PopupDismissed plays it when it is set.
	/// </summary>
	string soundKey;
	/// <summary>
	/// Set when a simple roll starts; while it is true, OnClick ignores clicks.
	/// </summary>
	bool isRolling;
	
	void Awake()
	{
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
	
	public void OnClick(){
		// Clicks during a roll and clicks on blocked links do nothing; the conjure branch below
		// sets the link's linktype to BLOCK after applying its items.
		if (isRolling) {
			return;
		}
		if(storyLink.IsBlock()){
			return;
		}
        // Shows the icon's highlighted sprite as press feedback before the link is handled.
        icon.image.sprite = icon.spriteState.highlightedSprite;
		// Roll and popup links return here, so they never reach the conjure or section handling.
		if (storyLink is RollLink) {
			DoRoll();
			return;
		}
		
		if (storyLink is PopupLink) {
			BBNotificationServer.instance.postNotification("BBPlayBoxCheck");
			(storyLink as PopupLink).popupDelegate = this.gameObject;
			(storyLink as PopupLink).DoPopup();
			return;
		}
		
		// A conjure link first conjures conjureGameID with the first quantity, or 1 when no
		// quantities are listed. It then walks pickupGameID. A positive quantity is picked up and
		// conjured again with that first quantity; a zero or negative one drops its absolute
		// value. For IDs [a, b] with quantities [2, -3], a is picked up 2 and b loses 3.
		if (storyLink.type_override == "conjure" && storyLink.pickupGameID.Length > 0) {
			int defaultPickupQty = storyLink.pickupQty.Length > 0 ? storyLink.pickupQty[0] : 1;
			BBGameController.Conjure(storyLink.conjureGameID, defaultPickupQty);

			for (int i=0; i < storyLink.pickupGameID.Length; i++)
			{
				// An ID past the end of pickupQty uses the first quantity, so IDs [a, b, c] with
				// quantities [4] give 4 each.
				int pickupQty = storyLink.pickupQty.Length > i ? storyLink.pickupQty[i] : defaultPickupQty;
				Debug.Log("[RemoveThis] Story link pickup id: " + storyLink.pickupGameID[i]);
				Debug.Log("[RemoveThis] Story link pickup qty: " + pickupQty);
				if(pickupQty > 0) {
					BBGameController.instance.character.pickupItemWithID(storyLink.pickupGameID[i], pickupQty);
					if (storyLink.type_override == "conjure") {
						BBGameController.Conjure(storyLink.pickupGameID[i], defaultPickupQty);
					}
				} else {
					BBGameController.instance.character.dropItemWithID(storyLink.pickupGameID[i], Mathf.Abs(pickupQty));
				}
			}

			// After the link is marked BLOCK and the layout is notified, no return follows, so a
			// conjure link whose type is SECTION also runs the section branch below.
			storyLink.linktype = LinkType.BLOCK;
			masterLayout.rollDidComplete();
		}

		// Section links apply the same pickup and drop rules, conjuring again only for the conjure
		// override, then hand the link to masterLayout.LinkAction when a sectionID is set.
		if(storyLink.type == LinkType.SECTION) {
			BBNotificationServer.instance.postNotification("BBPlayBoxCheck");
			if (storyLink.pickupGameID.Length > 0) {
				int defaultPickupQty = storyLink.pickupQty.Length > 0 ? storyLink.pickupQty[0] : 1;
				for (int i=0; i < storyLink.pickupGameID.Length; i++)
				{
					int pickupQty = storyLink.pickupQty.Length > i ? storyLink.pickupQty[i] : defaultPickupQty;
					Debug.Log("[RemoveThis] Story link pickup id: " + storyLink.pickupGameID[i]);
					Debug.Log("[RemoveThis] Story link pickup qty: " + pickupQty);
					if(pickupQty > 0) {
						BBGameController.instance.character.pickupItemWithID(storyLink.pickupGameID[i], pickupQty);
						if (storyLink.type_override == "conjure") {
							BBGameController.Conjure(storyLink.pickupGameID[i], defaultPickupQty);
						}
					} else {
						BBGameController.instance.character.dropItemWithID(storyLink.pickupGameID[i], Mathf.Abs(pickupQty));
					}
				}
			}

			if (storyLink.sectionID != null) {
				masterLayout.LinkAction(storyLink);
			}
		}

	}
	
	public void DoRoll(){
		// The link reports its roll back to this object through delegateTarget.
		storyLink.delegateTarget = this.gameObject;
		
		// DifficultyLink returns before the BBHidePageButtons post below, since StartMultiPartRoll
		// posts it itself. Other roll links roll dice when IsSimpleRoll is true and start combat
		// otherwise.
		if (storyLink is DifficultyLink) {
			StartMultiPartRoll();
			return;
		}
		
		if ((storyLink as RollLink).IsSimpleRoll()) {
			StartSimpleRoll();
		} else {
			StartRollController();
		}
		BBNotificationServer.instance.postNotification ("BBHidePageButtons");
	}
	
	public void StartRollController(){
		// Posts the fight cue, then starts combat on the CombatController singleton; without a
		// controller it only logs.
		BBNotificationServer.instance.postNotification("BBPlayFight");
		if (CombatController.instance == null) {
			Debug.Log("CANNOT FIND COMBAT CONTROLLER");
			return;
		}
		CombatController.instance.StartCombat((storyLink as CombatLink));
	}
	
	public void StartMultiPartRoll(){
        // Shows the link's intro text with one button; pressing that button starts the simple dice
        // roll.
        BBNotificationServer.instance.postNotification ("BBHidePageButtons");
		string msg = (storyLink as RollLink).MultipartRollPopupIntroContent();
        string buttonLabel = (storyLink as RollLink).MultipartRollPopupIntroOKButton();
        PopupPanel.instance.SetPopupContents(msg);
        PopupPanel.instance.buttonCount = 1;
        PopupPanel.instance.SetButtonLabel(0,buttonLabel);
        PopupPanel.instance.SetButtonAction(0, delegate() { StartSimpleRoll(); });
        PopupPanel.instance.ShowPopup();
	}
	
	public void StartSimpleRoll() {
		// isRolling and the menu lock are set before the dice move, and PopupDismissed clears
		// both. The thrower is reset, greyed and given this object and RollDidFinishWithValues as
		// its callback.
		isRolling = true;
		ActionControl.LockMenus = true;
		diceThrower.reset();
		diceThrower.setAllDiceColor(Color.grey);
		diceThrower.rollDelegate = this.gameObject;
		diceThrower.rollAction = RollDidFinishWithValues;
		
        // With the Quick Dice setting at 1, the roll sound plays and the link's QuickRoll replaces
        // the animated throw.
        if (Data.Get<int>("Quick Dice") == 1) {
            BBNotificationServer.instance.postNotification ("BBPlayRoll");
            (storyLink as RollLink).QuickRoll(diceThrower);
        } else {
            (storyLink as RollLink).RollWithDiceThrower(diceThrower);
        }
	}
	
	public void RollDidFinishWithValues(ArrayList rolledResults){
		// Called by the dice thrower with the rolled values. The outcome handler set here clears
		// isRolling and resets the dice when it runs. The link then computes its result, and its
		// final sound name is stored for PopupDismissed.
		MercuryMouseActions.outcome = delegate(Hashtable args) {
            isRolling = false;
			diceThrower.reset();
		};
		(storyLink as RollLink).RollDidCompleteWithTotal(rolledResults);
		soundKey = (storyLink as RollLink).FinalSoundName();
		
		// The result popup is shown only if no popup is already open, so an open popup is not
		// overwritten.
		if (PopupPanel.visible == false) {
			string msg = (storyLink as RollLink).SimpleRollPopupContent();
			string buttonLabel = (storyLink as RollLink).SimpleRollPopupOkButton();
			PopupPanel.instance.SetPopupContents(msg);
			PopupPanel.instance.buttonCount = 1;
			PopupPanel.instance.SetButtonLabel(0,buttonLabel);
			PopupPanel.instance.SetButtonAction(0, PopupDismissed);    
			PopupPanel.instance.ShowPopup();
		}
		
		// rollDidComplete waits until the popup tween stops animating, so the layout update does
		// not run mid-animation.
		Tin.Extensions.DoWhenTrue(this, delegate() {
			return !PopupPanel.instance.tweener._animating;
		}, masterLayout.rollDidComplete);

		// isRolling is cleared here, before the popup is dismissed, while ActionControl.LockMenus
		// stays set until PopupDismissed.
		isRolling = false;
	}
	
	private void PopupRollDidComplete()
	{
		masterLayout.rollDidComplete();
	}
	
	private void PopupDismissed() {
		// OK handler for the roll and delegate popups. The sound is sent with DontRequireReceiver,
		// so a SoundFX object without playSoundWithName raises no error.
		diceThrower.reset();
		
		if(soundFX == null)
		{
			soundFX = GameObject.Find("SoundFX");
		}

		if (soundKey != null) {
			soundFX.SendMessage("playSoundWithName", soundKey, SendMessageOptions.DontRequireReceiver);
		}
		
		isRolling = false;
		ActionControl.LockMenus = false;
		// Finish runs after the menus are unlocked, and the autosave after it, so the back step
		// keeps what Finish took.
		storyLink.Finish();
		BBGameController.instance.autoSave();
	}

	private void StartCombatMusic() {
		// Both combat music methods do nothing while the config flag force combat music off is
		// true; otherwise each posts its crossfade notification.
		if (ConfigManager.instance.boolForKey("force combat music off")) {
			return;
		}
		BBNotificationServer.instance.postNotification("BBCrossfadeToCombat");
	}
	
	private void StopCombatMusic() {
		if (ConfigManager.instance.boolForKey("force combat music off")) {
			return;
		}
		BBNotificationServer.instance.postNotification("BBCrossfadeToBackground");
	}
	
	public void SetActiveState(bool isActive){
		// Only the backing button's interactability changes; the icon keeps its own.
		main.interactable = isActive;
	}

	public void ScaleButton(float newScale) {
	}

	public void SetSprite(StoryLink link) {
        // The last lookup wins: an icon entry in the record overrides linkImage, which overrides
        // the layout for the active link type. A null result leaves the sprites as they were.
        ButtonLayout buttonLayout = ResourceMaster.GetButtonLayout(link.ActiveLinkType());
		if (link.record.ContainsKey ("linkImage")) {
			buttonLayout = ResourceMaster.GetButtonLayout(link.record["linkImage"] as string);
		}
				
		if (link.record.ContainsKey ("icon")) {
			buttonLayout = ResourceMaster.GetButtonLayout(link.record["icon"] as string);
		}

		if(buttonLayout != null) {
			icon.spriteState = new SpriteState {
				highlightedSprite = buttonLayout.Active,
				pressedSprite = buttonLayout.Highlighted,
				disabledSprite = buttonLayout.Disabled
            };
			
            icon.image.sprite = buttonLayout.Active;
						
			main.spriteState = new SpriteState {
				highlightedSprite = buttonLayout.ActiveBacking,
				pressedSprite = buttonLayout.HighlightedBacking,
				disabledSprite = buttonLayout.DisabledBacking
            };
						
            main.image.sprite = buttonLayout.ActiveBacking;
			// Blocked links are not interactive and take the disabled backing colour and rim; the
			// icon tint is reset to white in either case.
			icon.interactable = !link.IsBlock();
			main.interactable = !link.IsBlock();
			
			main.image.color = link.IsBlock() ? buttonLayout.DisabledColor : buttonLayout.BackingColor;
			icon.image.color = Color.white;
			rim.color = link.IsBlock() ? buttonLayout.DisabledRim : buttonLayout.BackingRim;
		}
	}
	
	public void OnPointerUp(PointerEventData data){
		// Pointer up sets the icon to 0.75 scale and pointer down to 0.65, independent of
		// baseSize.
		icon.transform.localScale = Vector3.one * 0.75f;
	}

	public void OnPointerDown(PointerEventData data){
		icon.transform.localScale = Vector3.one * 0.65f;
	}

	// LINK DELEGATE METHODS
	public void multiplyItem(Hashtable args) {
		// Converts the whole stack of item in. With 4 held and multiplier 3, 12 of item out are
		// picked up, all 4 of item in are dropped, and args value becomes 12 for the message.
		string itemIn = args["item in"] as string;
		if (itemIn != null) {
			int quantity = BBGameController.instance.character.InventoryItemQuantity(itemIn);
			int newQuantity = quantity * Mercury.MercuryFilter.ParseInt(args["multiplier"]);
			Debug.Log(quantity+"+"+args["multiplier"]+":"+newQuantity);
			BBGameController.instance.character.pickupItemWithID(args["item out"] as string, newQuantity);
			BBGameController.instance.character.dropItemWithID(itemIn, quantity);
			args["value"] = newQuantity;
		}
		string message = args["message"] as string;
		string replaceKey = string.Empty;
		// Each <key> in the message is replaced by its value; a nested Hashtable contributes its
		// own keys instead, one level deep.
		foreach (var key in args.Keys) {
			if (args[key] is Hashtable) {
				Hashtable subtable = args[key] as Hashtable;
				foreach (var subkey in subtable.Keys) {
					replaceKey = "<"+subkey+">";
					message = message.Replace(replaceKey, subtable[subkey].ToString());
				}
			} else {
				replaceKey = "<"+key+">";
				message = message.Replace(replaceKey, args[key].ToString());
			}
		}
		
		PopupPanel.instance.SetPopupContents(message);
		PopupPanel.instance.buttonCount = 1;
		PopupPanel.instance.SetButtonLabel(0, "OK");
		PopupPanel.instance.SetButtonAction(0, PopupDismissed);    
		PopupPanel.instance.ShowPopup();
		
		// rollDidComplete runs right after the popup is shown, not when it is dismissed.
		masterLayout.rollDidComplete();
	}
	
	public void rollOutcome(Hashtable args) {
		// Unlike the other delegates, keys are matched without angle brackets. The message is
		// split on < and >, every key is substituted into every piece, and a piece that evaluates
		// to a nonzero number is replaced by that number. With roll = 3, "Gain <roll*2> gold"
		// splits into "Gain ", "roll*2" and " gold". The middle piece becomes "3*2" before
		// evaluation.
		string message = args["message"] as string;
		if (message != null) {
            string replaceKey = string.Empty;
                
            string[] msgSections = message.Split(new char[]{'<','>'});
            for (int i=0; i<msgSections.Length; i++) {
           		foreach(string key in args.Keys) {
					if (args[key] is Hashtable) {
						Hashtable subtable = args[key] as Hashtable;
						foreach (var subkey in subtable.Keys) {
							msgSections[i] = msgSections[i].Replace(subkey as string, subtable[subkey].ToString());
						}
					} else {
						// Because every piece is substituted, a key name that appears in plain
						// text is replaced too.
						msgSections[i] = msgSections[i].Replace(key, args[key].ToString());
					}
				}

                if (Mercury.MercuryFilter.evaluateString(msgSections[i]) != 0) {
                    msgSections[i] = Mercury.MercuryFilter.evaluateString(msgSections[i]).ToString();
                }
            }
            
            // Joining the pieces drops the < and > delimiters.
            message = string.Empty;
            for (int i=0; i<msgSections.Length; i++) {
                message += msgSections[i];
            }

			PopupPanel.instance.SetPopupContents(message);
			PopupPanel.instance.buttonCount = 1;
			PopupPanel.instance.SetButtonLabel(0, "OK");
			PopupPanel.instance.SetButtonAction(0, PopupDismissed);
			PopupPanel.instance.ShowPopup();
		}

		masterLayout.rollDidComplete();
		
		// Without item in, only the popup and rollDidComplete happen. Otherwise item qty, with
		// args values filled in, is evaluated as the quantity (1 when absent). The item is added
		// with source roll, and a given gameID is picked up once.
		if (args["item in"] == null) {
			return;
		}
		
		int qty = 1;
		if (args["item qty"] != null) {
			string qtyString = Mercury.MercuryFilter.ReplaceValues(args["item qty"] as string, args);
			qty = Mercury.MercuryFilter.evaluateString(qtyString);
		}
		
		BBInventoryItem item = new BBInventoryItem(args["item in"] as string, "roll", args["item in"] as string, qty, 0);
		BBGameController.instance.character.pickupItem(item);
		if (args["gameID"] != null) {
			BBGameController.instance.character.pickupItemWithID(args["gameID"] as string, 1);
		}
	}
	
	public void pickupItem(Hashtable args) {
		// Same flow as rollOutcome, but with <key> placeholders, a plain integer quantity and
		// source extra.
		string message = args["message"] as string;
		if (message != null) {
			string replaceKey = string.Empty;
			foreach (string key in args.Keys) {
				if (args[key] is Hashtable) {
					Hashtable subtable = args[key] as Hashtable;
					foreach (var subkey in subtable.Keys) {
						replaceKey = "<"+subkey+">";
						message = message.Replace(replaceKey, subtable[subkey].ToString());
					}
				} else {
					replaceKey = "<"+key+">";
					message = message.Replace(replaceKey, args[key].ToString());
				}
			}
			 
			PopupPanel.instance.SetPopupContents(message);
			PopupPanel.instance.buttonCount = 1;
			PopupPanel.instance.SetButtonLabel(0, "OK");
			PopupPanel.instance.SetButtonAction(0, PopupDismissed);
			PopupPanel.instance.ShowPopup();
		}
		
		masterLayout.rollDidComplete();
		
		if (args["item in"] == null) {
			return;
		}
		
		int qty = args["item qty"] != null ? Mercury.MercuryFilter.ParseInt(args["item qty"]) : 1;
		BBInventoryItem item = new BBInventoryItem(args["item in"] as string, "extra", args["item in"] as string, qty, 0);
		BBGameController.instance.character.pickupItem(item);
		if (args["gameID"] != null) {
			BBGameController.instance.character.pickupItemWithID(args["gameID"] as string, 1);
		}
	}
	
	public void rollFail(Hashtable args) {
		// rollFail, rollSuccess and rollDraw each add outcomeItem as a roll item, with quantity 0
		// for a fail and 1 for a success or draw.
		Debug.Log("FAIL " + args);
		BBInventoryItem item = new BBInventoryItem(args["outcomeItem"] as string, "roll", args["outcomeItem"] as string, 0, 0);
		BBGameController.instance.character.pickupItem(item);
	}
	
	public void rollSuccess(Hashtable args) {
		Debug.Log("SUCCESS " + args);
		BBInventoryItem item = new BBInventoryItem(args["outcomeItem"] as string, "roll", args["outcomeItem"] as string, 1, 0);
		BBGameController.instance.character.pickupItem(item);
	}
	
	public void rollDraw(Hashtable args) {
		Debug.Log("SUCCESS " + args);
		BBInventoryItem item = new BBInventoryItem(args["outcomeItem"] as string, "roll", args["outcomeItem"] as string, 1, 0);
		BBGameController.instance.character.pickupItem(item);
	}
		
}
