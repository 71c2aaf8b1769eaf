/*
 * Lays out and draws an in-game debug window, centred on the screen, with immediate-mode GUI
 * calls. drawWindow recomputes windowRect, navRect and editorRect on every call, and the other
 * draw methods place their controls relative to those rects, so drawWindow has to run first in a
 * frame. drawNavButtons sets the mode string, which is also the title of the editor box.
 * preloadData copies the game ID list and the character from BBGameController when the editor is
 * opened, and close refreshes that character's stats. The pickup and configuration panels share
 * one scroll offset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BBEditorGUI : MonoBehaviour
{
	public	GUISkin			skin;

	public	Vector2			startPoint;
	
	public float			windowWidth = 800;
	public float			windowHeight = 600;
	
	public float			labelWidth = 100;
	public float			labelHeight = 40;
	/// <summary>
	/// Base spacing unit; most offsets are multiples of it, so changing it moves every panel and
	/// row.
	/// </summary>
	public float			gutter = 20;
	
	/// <summary>
	/// Recomputed from the screen size by drawWindow; navRect and editorRect are derived from it.
	/// </summary>
	Rect					windowRect;
	Rect 					navRect;
	Rect					editorRect;
	
	public bool				windowIsOpen = true;
	/// <summary>
	/// Set by the nav buttons and shown as the editor box's title; it becomes "backButton" after
	/// the back-button setting is toggled.
	/// </summary>
	public string			mode = "Inventory";
	
	/// <summary>
	/// Shared by drawPickup and drawConfig, so switching panels keeps the previous scroll position.
	/// </summary>
	private	Vector2 		scrollViewVector = Vector2.zero;
	
	Character 				theCharacter;
	
	/// <summary>
	/// Filled by preloadData; drawPickup reads each entry as a string and draws one row per ID.
	/// </summary>
	ArrayList 				allGameIDs = new ArrayList();
	
	/// <summary>
	/// Text in the section jump field, parsed as an int when GO! is pressed.
	/// </summary>
	string					sectionText = "1";
	
	string 					searchText = string.Empty;
	/// <summary>
	/// Row count from the previous drawConfig pass, used to size the filtered scroll content; it
	/// starts at 1 for the header row.
	/// </summary>
	int 					searchRowCount = 1;

	// Use this for initialization
	void Start ()
	{
		// Centres the window: an 800-wide window on a 1920-wide screen gives startX = 560. On a
		// screen smaller than the window, the start is negative.
		float startX = (Screen.width - windowWidth)/2;
		float startY = (Screen.height - windowHeight)/2;
		windowRect = new Rect(startX, startY, windowWidth, windowHeight);
	}

	void preloadData()
	{
		// Must run before drawPickup or close, because both use theCharacter.
		allGameIDs = BBGameController.instance.book.AllGameIDs();
		theCharacter = BBGameController.instance.character;
	}
	
	
	void drawWindow()
	{
		float startX = (Screen.width - windowWidth)/2;
		float startY = (Screen.height - windowHeight)/2;
		windowRect = new Rect(startX, startY, windowWidth, windowHeight);
		
		// The nav column starts one gutter in and five gutters down and is 140 wide. With gutter
		// 20 and a window height of 600, its height is 600 - (140 + 40) = 420.
		navRect = windowRect;
		navRect.x += gutter;
		navRect.y += gutter * 5;
		navRect.height -= gutter*7+40;
		navRect.width = 140;
		
		// The editor panel shares the nav column's top and height and fills the rest of the width:
		// 800 - 140 - 60 = 600, starting one gutter to the right of the nav column.
		editorRect = navRect;
		editorRect.x += gutter + navRect.width;
		editorRect.width = windowRect.width - navRect.width - gutter*3;
		
		GUI.Box(windowRect, "Debug Editor");
		
		GUI.Box(navRect, "Options");
		
		GUI.Box(editorRect, mode);
		
	}
	
	void drawNavButtons()
	{
		// Buttons stack down the nav column, starting five gutters below its top; each is
		// labelHeight tall with one gutter between them.
		Rect buttonRect = navRect;
		buttonRect.x += gutter;
		buttonRect.y += gutter * 5;
		buttonRect.width -= gutter * 2;
		buttonRect.height = labelHeight;
		
		if (GUI.Button(buttonRect, "Inventory"))
		{
			mode = "Inventory";
		}
		
		buttonRect.y += gutter + buttonRect.height;
		if (GUI.Button(buttonRect, "Go To Section"))
		{
			mode = "Go To Section";
		}
		buttonRect.y += gutter + buttonRect.height;
		if (GUI.Button(buttonRect, "Achievements"))
		{
			mode = "Achievements";
		}
		buttonRect.y += gutter + buttonRect.height;
		if (GUI.Button(buttonRect, "Configuration"))
		{
			// Clears the config filter so that the full key list shows on entry.
			searchText = string.Empty;
			mode = "Configuration";
		}
		buttonRect.y += gutter + buttonRect.height;
		// The back-button flag is kept in PlayerPrefs (0 means hidden), so the button label
		// follows the stored value and the choice persists between runs.
		if (PlayerPrefs.GetInt("BBShowBackButtons", 0) == 0)
		{
			if (GUI.Button(buttonRect, "Show Back Buttons"))
			{
				PlayerPrefs.SetInt("BBShowBackButtons", 1);
				// Reparses the current section and posts BBUpdateFont so the shown text picks up
				// the new setting.
				BBGameController.instance.section.reparseContent(null, true);
				BBNotificationServer.instance.postNotification("BBUpdateFont");
				mode = "backButton";
			}
		}
		else
		{
			if (GUI.Button(buttonRect, "Hide Back Buttons"))
			{
				PlayerPrefs.SetInt("BBShowBackButtons", 0);
				BBGameController.instance.section.reparseContent(null, true);
				BBNotificationServer.instance.postNotification("BBUpdateFont");
				mode = "backButton";
			}
		}
	}

	void drawOpenEditorButton()
	{
		// Fixed offset from the bottom-right corner of the screen, independent of the window
		// rects.
		Rect buttonRect = new Rect(Screen.width - 280, Screen.height - 40, 55, 23);
		if (GUI.Button(buttonRect, "Editor"))
		{
			windowIsOpen = true;
			// Data is reloaded each time the editor is opened.
			preloadData();
		}
	}
	
	void drawCloseButton()
	{
		Rect buttonRect = new Rect(0,0,150,40);
		
		// Anchored to the window's bottom-right corner, one gutter in from each edge.
		buttonRect.x = windowRect.x + windowRect.width - buttonRect.width - gutter;
		buttonRect.y = windowRect.y + windowRect.height - buttonRect.height - gutter;
		
		if (GUI.Button(buttonRect, "Close"))
		{
			close();
		}
	}
	
	void close()
	{
		windowIsOpen = false;
		// Refreshes stats so pickups and drops made in the editor take effect; theCharacter must
		// already have been set by preloadData.
		theCharacter.refreshStats();
	}


	
	void drawPickup()
	{
		Rect scrollRect = editorRect;
		scrollRect.x += gutter;
		scrollRect.y += gutter*5;
		scrollRect.width = 390;
		scrollRect.height -= gutter*6;
		
		
		Rect scrollContentRect = scrollRect;
		// One row of labelHeight + gutter per game ID; 10 IDs at the default sizes give a content
		// height of 600.
		scrollContentRect.height = allGameIDs.Count * (labelHeight + gutter);
		scrollContentRect.width = 370;
		scrollViewVector = GUI.BeginScrollView(scrollRect, scrollViewVector, scrollContentRect);
		GUI.Box(scrollContentRect, string.Empty);
		
		
		
		Rect buttonRect = scrollRect;
		buttonRect.width = 70;
		buttonRect.height = labelHeight;
		buttonRect.x += gutter + 210;
		buttonRect.y += gutter;
		Rect dropButtonRect = buttonRect;
		dropButtonRect.x += gutter + buttonRect.width;
		Rect nameRect = buttonRect;
		nameRect.width = 200;
		nameRect.x = scrollRect.x + gutter;
		
		for (int i = 0; i < allGameIDs.Count;i++)
		{
			string gameID = allGameIDs[i] as string;
			// Quantity is read on every draw, so the label updates right after a pickup or a drop.
			int quantity = theCharacter.InventoryItemQuantity(gameID);
			
			// trim name to 25 characters max.
			string trimmedValue = gameID;
			// IDs longer than 25 characters show their first 25 characters followed by "...", so a
			// 30-character ID loses its last 5.
			if (trimmedValue.Length > 25)
			{
				trimmedValue = gameID.Substring(0,25) + "...";
			}
			string content = trimmedValue + "(" + quantity + ")";
			GUI.Label(nameRect, content);
			
			
			if (GUI.Button(buttonRect, "pickup"))
			{
				theCharacter.pickupItemWithID(gameID, 1);
			}
			
			if (GUI.Button(dropButtonRect, "drop"))
			{
				// A drop is a pickup with a quantity of -1.
				theCharacter.pickupItemWithID(gameID, -1);
			}
			
			// All three rects move together so that the label and both buttons stay on one row.
			buttonRect.y += gutter + buttonRect.height;
			nameRect.y = buttonRect.y;
			dropButtonRect.y = buttonRect.y;
			
		}
		
		
		GUI.EndScrollView();

		// free choice button

		buttonRect = scrollRect;
		buttonRect.width = 90;
		buttonRect.height = labelHeight;
		buttonRect.x += gutter + 210 ;
		// Placed one row above the scroll area, outside the scroll view, so this button does not
		// scroll with the list.
		buttonRect.y -= gutter + buttonRect.height;
		
		if (GUI.Button(buttonRect, "free choice"))
		{
			mode = "Go To Section";
		}
		
	}
	
	
	
	void drawConfig()
	{
		Rect labelRect = editorRect;
		labelRect.x += 50;
		// The search label and field sit three gutters plus 7 pixels below the top of the editor
		// panel.
		labelRect.y += 7 + gutter*3;
		labelRect.width = 100;
		labelRect.height = labelHeight;
		
		GUI.Label(labelRect, "narrow search:");
		labelRect.x += labelRect.width + gutter;
		labelRect.width = 240;
		
		searchText = GUI.TextArea (labelRect, searchText);
		
		
		Rect scrollRect = editorRect;
		scrollRect.x += gutter;
		scrollRect.y += gutter*10;
		scrollRect.width = 620;
		scrollRect.height -= gutter*11;
		
		
		
		Rect scrollContentRect = scrollRect;
		// When a filter is set, the height uses the previous pass's row count, because the
		// matching rows are only counted in the loop below.
		if (searchText.Length > 0) {
			scrollContentRect.height = searchRowCount * (labelHeight + gutter);
		} else {
			// With no filter, there is one row per configuration key.
			scrollContentRect.height = ConfigManager.instance.configuration.Keys.Count * (labelHeight + gutter);
		}
		
		scrollContentRect.width = 610;
		scrollViewVector = GUI.BeginScrollView(scrollRect, scrollViewVector, scrollContentRect);
		GUI.Box(scrollContentRect, string.Empty);
		
		
		
		Rect valueRect = scrollRect;
		valueRect.width = 310;
		valueRect.height = labelHeight;
		valueRect.x += gutter + 275 ;
		valueRect.y += gutter;
		Rect valueCopyRect = valueRect;
		valueCopyRect.x += gutter + valueRect.width;
		Rect keyRect = valueRect;
		keyRect.width = 265;
		keyRect.x = scrollRect.x + gutter;
		
		
		
		
		// GetStyle returns the skin's Label style object itself, so these alignment changes affect
		// every label drawn with the skin; the method leaves it set to UpperRight at the end.
		GUIStyle myStyle = GUI.skin.GetStyle("Label");
		myStyle.alignment = TextAnchor.UpperLeft;
		
		myStyle.alignment = TextAnchor.UpperRight;
		GUI.Label(keyRect, "KEY");
		
		myStyle.alignment = TextAnchor.UpperLeft;
		GUI.Label(valueRect, "VALUE");
		
		// headers
		valueRect.y += gutter + valueRect.height;
		keyRect.y = valueRect.y;
		valueCopyRect.y = valueRect.y;
		
		// Keys are copied and sorted so that rows appear in sorted order instead of hashtable
		// order.
		List<string> keyStore = new List<string>();
		foreach(string aKey in ConfigManager.instance.configuration.Keys)
		{
			keyStore.Add (aKey);
		}
		keyStore.Sort ();
		
		
		// Reset to 1 for the header row, then raised once for each row drawn.
		searchRowCount = 1;
		foreach(string theKey in keyStore)
		{
			
			// Concatenating with an empty string turns the value into text, including a null
			// value.
			string theValue = string.Empty + ConfigManager.instance.configuration[theKey];
			
			// apply search filter here...
			if (searchText.Length > 0 && (!theValue.ToLower().Contains(searchText.ToLower())) && (!theKey.ToLower().Contains(searchText.ToLower()))) {
				// A row is skipped unless its key or its value contains the search text, compared
				// in lower case; skipped rows do not advance the rects or the count.
				continue;
			}
			
			myStyle.alignment = TextAnchor.UpperRight;
			GUI.Label(keyRect, theKey);
			
			myStyle.alignment = TextAnchor.UpperLeft;
			GUI.Label(valueRect, theValue);
			
			valueRect.y += gutter + valueRect.height;
			keyRect.y = valueRect.y;
			valueCopyRect.y = valueRect.y;
			searchRowCount ++;
		}
		
		GUI.EndScrollView();
		// Leaves the shared label style right-aligned.
		myStyle.alignment = TextAnchor.UpperRight;
		
	}
	
	
	void drawSection()
	{
		Rect labelRect = editorRect;
		labelRect.x += 50;
		labelRect.y += 23 + gutter*5;
		labelRect.width = 100;
		labelRect.height = labelHeight;
		
		GUI.Label(labelRect, "Jump To Section:");
		labelRect.x += labelRect.width + gutter;
		labelRect.width = 40;
		sectionText = GUI.TextArea(labelRect, sectionText);
		
		labelRect.x += labelRect.width + gutter;
		labelRect.width = 80;
		
		if (GUI.Button(labelRect, "GO!"))
		{
			// An empty field does nothing.
			if (sectionText.Length < 1)
			{
				return;
			}
			int sectionID = int.Parse(sectionText);
			
			// Finds the layout object by its masterLayout tag and sends it jumpToSection with the
			// parsed ID; DontRequireReceiver means no error is raised if no component handles the
			// message.
			GameObject layoutController = GameObject.FindWithTag ("masterLayout");
			
			layoutController.SendMessage("jumpToSection", sectionID, SendMessageOptions.DontRequireReceiver);
			
			// Closes the editor after the jump, which also refreshes the character's stats.
			close ();
		}
		
	}

	
	/// <summary>
	/// Draws the note in an area 400 wide and five label heights tall, with the shared label style
	/// left-aligned only for this call.
	/// </summary>
	void drawNote(string note)
	{
		Rect labelRect = editorRect;
		labelRect.x += 50;
		labelRect.y += 23 + gutter*5;
		labelRect.width = 400;
		labelRect.height = labelHeight*5;
		
		GUIStyle myStyle = GUI.skin.GetStyle("Label");
		myStyle.alignment = TextAnchor.UpperLeft;
		
		GUI.Label(labelRect, note, myStyle);
		
		myStyle.alignment = TextAnchor.UpperRight;
	}
	
	
	
}
