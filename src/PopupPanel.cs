/*
 * Drives one shared modal popup with a title, contents text, an optional input field, up to
 * buttons.Length buttons and two trade panels. Static helpers and setup methods fill these parts,
 * and ShowPopup then makes the tweener visible and locks menus. Each button's click listener goes
 * through ButtonWasPressed, which runs the stored action and then hides and clears the popup
 * unless the action kept it open. Init must run before the static helpers, since it sets instance
 * and sizes the action arrays to match the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using TMPro;
using Tin;

public class PopupPanel : MonoBehaviour
{

	//- Components
	public static bool visible { get { return instance.tweener.visible; } }
	public GameObject TitleObject;
	public TextMeshProUGUI contentsTitle;
	public TextMeshProUGUI contentsLabel;
	public Button[] buttons;
	public TMP_InputField inputField;
    public TweeningPanel tweener;
    public TweeningPanel SplashTweener;

    //- Runtime
    public int buttonCount = 1;
	public float inputHeight = 65;
	public float showTime = 0.5f, hideTime = 0.1f;
	
	#region SetupTrade - for the store
	public TradePopup Trader;
	public TradePopup Better;
	#endregion



	/// <summary>
	/// Per-button callbacks, matched to buttons by index; SetButtonAction ignores an index past the
	/// end.
	/// </summary>
	System.Action[] buttonActions;
	PopupLink[] linkButtonTargets;
	/// <summary>
	/// Selects whether presses go through PerformActionOnStoryLink, which also needs a
	/// linkButtonTargets entry; SetButtonAction resets it to false.
	/// </summary>
	bool targetsAreNotGameobjects;
	/// <summary>
	/// Counts ShowPopup calls; ButtonWasPressed compares it before and after an action to detect a
	/// popup shown by that action.
	/// </summary>
	int shown;
	
	public bool debug=false;
    /// <summary>
    /// Set by a button action to keep the popup open after the press; ShowPopup, Hide and
    /// ClearButtons all reset it.
    /// </summary>
    public static bool IgnoreHide;

	//- API
	public static PopupPanel instance = null;


    public static void PopupSingleButton(string content, string buttonLabel, System.Action callback = null)
    {

        // Removes buttons left from a popup still on screen, so only this popup's button shows.
        if (instance.tweener.visible)
        {
            instance.ClearButtons();
        }

        // Null hides the title row.
        instance.SetPopupTitle(null);

        instance.SetPopupContents(content);
        instance.buttonCount = 1;
        instance.SetButtonLabel(0, buttonLabel);
        instance.SetButtonAction(0, callback);
        instance.ShowPopup();
        IgnoreHide = false;


    }

    public static void PopupButtons(string content, Dictionary<string, System.Action> choices)
    {
        if (instance.tweener.visible)
        {
            instance.ClearButtons();
        }


        instance.SetPopupTitle(null);

        instance.SetPopupContents(content);
        instance.buttonCount = choices.Count;
        
        int i = 0;
        foreach(KeyValuePair<string, System.Action> kvp in choices)
        {
            // Choices beyond the available buttons are dropped; the rest are placed in the
            // dictionary's enumeration order.
            if (i >= instance.buttons.Length)
            {

                if (instance.debug)
                    Debug.LogError("[PopupPanel] Too many choices, can't create enough buttons!");

                break;
            }
            instance.SetButtonLabel(i, kvp.Key);
            instance.SetButtonAction(i, kvp.Value);
            i++;
        }
        instance.ShowPopup();
        IgnoreHide = false;


    }

    //- Init
    void Init()
	{
		BBGameController.instance.PanelInstance = this;
		
		PopupPanel.instance = this;
		
		// Both arrays match buttons by index; SetButtonAction and PerformAction rely on that.
		buttonActions = new System.Action[buttons.Length];
		linkButtonTargets = new PopupLink[buttons.Length];
		
		for (int i = 0; i < buttons.Length; i++)
		{
			buttonActions[i] = null;
			linkButtonTargets[i] = null;
		}
		
		inputField.gameObject.SetActive(false);

        ClearButtons();
	}
	
	

    //- TEST
    public void TestAction()
	{
		print( "this works!" );
	}
	

	
	//- API
	public void ButtonWasPressed( int index )
	{
		// The action runs before Hide, so input text is still readable. An action keeps the popup
		// open by setting IgnoreHide after any ShowPopup call, which clears the flag, or by showing
		// a popup itself.
		int shownBefore = shown;
		PerformAction( index );
        if(!IgnoreHide && shown == shownBefore)
        {

		    Hide();
		    // Hide has already cleared the buttons; this delayed call clears them again after 0.1
		    // s.
		    Invoke( "ClearButtons", 0.1f );

        }
	}
	
	public void PerformAction( int actionIndex )
	{
		// The flag decides the route: each of these two methods hands over to the other only when
		// the flag points there, so either entry point ends in the same place.
		if( targetsAreNotGameobjects )
		{
			if (instance.debug) Debug.Log("targetsAreNotGameobjects" + actionIndex);
			PerformActionOnStoryLink( actionIndex );
			return;
		}
		
		if ( buttonActions[actionIndex] != null )
		{
			buttonActions[actionIndex]();
		}
	}
	
	public void PerformActionOnStoryLink( int actionIndex )
	{
		if( !targetsAreNotGameobjects )
		{
			PerformAction( actionIndex );
			return;
		}
		
		// Story-link presses need both an action and a link target at that index.
		if ( buttonActions[actionIndex] != null && linkButtonTargets[actionIndex] != null )
		{
			buttonActions[actionIndex]();
		}
	}

	public void SetButtonAction( int buttonIndex, System.Action completion )
	{
        if ( buttonIndex >= buttonActions.Length )
            return;
		
		buttonActions[buttonIndex] = completion;
		
		targetsAreNotGameobjects = false;
	}

	public void YieldForInput(System.Action<string> onInput, string title="", string desc="", string button = "OK")
	{
		SetPopupTitle(title);
        SetInputLabel(desc);
        // The action reads the field while it is still active. Hide deactivates it after the
        // action runs, and InputString then returns null.
        SetButton(0, button, ()=> { onInput.Invoke(InputString()); });



        ShowPopup();
	}

	public void SetInputLabel( string label )
	{
		inputField.gameObject.SetActive( true );
        SetPopupContents(label);
	}

	public string InputString()
	{
		// Returns null rather than old text when no input was requested.
		if ( inputField.gameObject.activeSelf )
		{
			return inputField.text;
		}

		return null;
	}

    public void SetButton(int index, string label, System.Action a)
    {
        SetButtonLabel(index, label);
        SetButtonAction(index, a);
    }

	public void SetButtonLabel( int buttonIndex, string label )
	{
        if (buttonIndex >= buttons.Length)
            return;
        
        Button b = buttons[buttonIndex];

        // Writes the label to every direct child that has a TextMeshProUGUI, and activates the
        // button even if no such child exists.
        foreach (Transform t in b.gameObject.transform)
        {
            TextMeshProUGUI txt = t.gameObject.GetComponent<TextMeshProUGUI>();

            if ( txt != null )
            {
                txt.text = label;
            }
        }
	
		if (instance.debug)
			Debug.Log("[RemoveThis] Set button acvtive: " + label);

		b.gameObject.SetActive(true);


        // Replacing the listeners keeps one press from firing an earlier popup's handler; the
        // lambda captures this call's index.
        b.onClick.RemoveAllListeners();

        b.onClick.AddListener( () => ButtonWasPressed(buttonIndex) );
	}

    public void Test()
    {
        PopupSingleButton("Some button content, ya know?","A BUTTON", null);
    }

	public void AppendPopupContents( string newContents )
	{
		contentsLabel.text +=  newContents;
	}

	public void SetPopupTitle(string title)
	{
		// Hides the title row for null or empty titles.
		TitleObject.SetActive(!title.IsNullOrEmpty());
        contentsTitle.text = title;
    }

    public void SetPopupContents( string newContents )
	{
		contentsLabel.gameObject.SetActive(!newContents.IsNullOrEmpty());
		contentsLabel.text = newContents;

        // Contents are drawn 10 points larger than the global font size.
        contentsLabel.fontSize =  FontController.GetFontSize() + 10;
	}
	
	public void ShowPopup()
	{

        // Menus stay locked until Hide.
        ActionControl.LockMenus = true;
        tweener.visible = true;
        IgnoreHide = false;
        shown++;
        ActionControl.CheckFadeback();
	}
	
	public void ClearButtons()
	{

		if (instance.debug)
			Debug.Log("[RemoveThis] Clear buttons");



        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].onClick.RemoveAllListeners();
            buttons[i].gameObject.SetActive(false);
        }
        // Trade and bet panels are hidden along with the buttons; SetupTrade and SetupBet turn
        // theirs back on.
        Trader.gameObject.SetActive(false);
        Better.gameObject.SetActive(false);
        TitleObject.SetActive(false);
        IgnoreHide = false;

    }



	public void Hide()
	{
        inputField.gameObject.SetActive(false);
        tweener.visible = false;
        ActionControl.LockMenus = false;
        ActionControl.CheckFadeback();
        IgnoreHide = false;
        ClearButtons();

    }
    public void SetupTrade(BBInventoryItem item_in, int inMax, System.Func<int, int> getTradeOutMax, BBInventoryItem tradeOut, int itemCountOut, System.Func<int, int> tradeOutMax, System.Action acceptAction, System.Action cancelAction)
    {
		Better.gameObject.SetActive(false);
        Trader.SetupTradeIn(item_in, inMax, getTradeOutMax);
        Trader.SetupTradeOut(tradeOut, itemCountOut, tradeOutMax);
		
        // The trade title's placeholders are replaced with both items' names and quantities.
        SetPopupContents(ConfigManager.Get<string>("trade title").
            Replace("<item in>", item_in.name).Replace("<item in qty>", item_in.quantity.ToString()).
            Replace("<item out>", tradeOut.name).Replace("<item out qty>", tradeOut.quantity.ToString()));


		Trader.gameObject.SetActive(true);
        // Buttons are set after ShowPopup; SetButton touches neither visibility nor IgnoreHide, so
        // this order does not change them.
        ShowPopup();

        SetButton(0, ConfigManager.Get<string>("trade accept"), acceptAction);
        SetButton(1, ConfigManager.Get<string>("trade cancel"), cancelAction);
    }


	public void SetupBet(BBInventoryItem item_in, int inMax, System.Func<int, int> getTradeOutMax, BBInventoryItem tradeOut, int itemCountOut, System.Func<int, int> tradeOutMax, System.Action acceptAction, System.Action cancelAction)
    {
		Trader.gameObject.SetActive(false);
        Better.SetupTradeIn(item_in, inMax, getTradeOutMax);
        Better.SetupTradeOut(tradeOut, itemCountOut, tradeOutMax);
		
        SetPopupContents(ConfigManager.Get<string>("bet title"));


		Better.gameObject.SetActive(true);
        ShowPopup();

        SetButton(0, ConfigManager.Get<string>("bet accept"), acceptAction);
        SetButton(1, ConfigManager.Get<string>("bet cancel"), cancelAction);
    }


    /// <summary>
    /// Minor is 1 and Fatal is 2; the number appears in the error title.
    /// </summary>
    public enum Severity { Minor = 1, Fatal }

    public static void PopupError(Severity severity, string content) { PopupError((int)severity, content); }

    public static void PopupError(int num, string content)
    {
        TIN.LogError(num, ": ", content);

        PopupSingleButton(content, ConfigManager.Get<string>("popup_ok"),null);

        // Set after PopupSingleButton, which clears the title.
        instance.SetPopupTitle("Error " + num);
    }
}
