/*
 * Shows a riddle in the popup, takes one typed guess, and turns that guess into inventory items.
 * The constructor reads guess limits, hint thresholds, the question, the comma-separated answers
 * and two hints from the record, using defaults where a key is missing. DoPopup hides the page
 * buttons and builds the popup through showGuess, whose single button leads to
 * PerformPopupButtonAction. That action stores the guess, awards a reward item for each matching
 * answer, then adds an item with this link's gameID. Once the character carries that item,
 * IsActiveFor turns false.
 */
using System.Collections;
using UnityEngine;

public class BBHouseTortureRiddleLink : PopupLink
{
	public int currentGuess;
	public int maxGuesses;
	public int hintGuessCount;
	public int hint2GuessCount;
	public string riddleQuestion;
	public string riddleAnswers;
	public string hint;
	public string hint2;
	int guessCount;

	public BBHouseTortureRiddleLink( Hashtable aRecord ) : base( aRecord )
	{
		// With these defaults there is one guess, and the hint thresholds of 1000 keep both hints
		// hidden unless the record sets lower counts.
		maxGuesses = 1;
		hintGuessCount = 1000;
		hint2GuessCount = 1000;

		if( record[ "maxGuesses" ] != null )
		{
			maxGuesses = BBSystemHelper.intFromHashObject( record[ "maxGuesses" ] );
		}
		if( record[ "HintGuess#" ] != null )
		{
			hintGuessCount = BBSystemHelper.intFromHashObject( record[ "HintGuess#" ] );
		}
		if( record[ "Hint2Guess#" ] != null )
		{
			hint2GuessCount = BBSystemHelper.intFromHashObject( record[ "Hint2Guess#" ] );
		}
		if( record[ "riddleQuestion" ] != null )
		{
			riddleQuestion = record[ "riddleQuestion" ] as string;
		}
		if( record[ "riddleAnswers" ] != null )
		{
			riddleAnswers = record[ "riddleAnswers" ] as string;
		}
		if( record[ "Hint" ] != null )
		{
			hint = record[ "Hint" ] as string;
		}
		if( record[ "Hint2" ] != null )
		{
			hint2 = record[ "Hint2" ] as string;
		}
		// The record must supply riddleAnswers, because ToLower is called on it unconditionally.
		riddleAnswers = riddleAnswers.ToLower();
	}

	public override bool IsActiveFor( Character character )
	{
		if( character.carryingItem( gameID ) )
		{
			return false;
		}
		return true;
	}

	public override LinkType ActiveLinkType()
	{
		return linktype ?? LinkType.RIDDLE;
	}

	public override void DoPopup()
	{
		BBNotificationServer.instance.postNotification( "BBHidePageButtons" );
		showGuess();
	}

	public override void PerformPopupButtonAction( int actionIndex )
	{
		string guessAttempt = PopupPanel.instance.InputString();

		Debug.Log( "GUESS: " + guessAttempt );
		// Every guess is stored, right or wrong, as a knowledge item. Its ID is tied to the
		// current section, and its name comes from a config template with the guess in place of
		// <insert>.
		string item_name = ConfigManager.instance.stringForKey( "house of hell riddle item name" ).Replace( "<insert>", guessAttempt );
		string database_riddle_gameID = "riddleItemSection_" + BBGameController.instance.section.sectionID;
		BBInventoryItem riddleItem = new BBInventoryItem( database_riddle_gameID, "knowledge", item_name, 1, 0 );
		BBGameController.instance.character.pickupItem( riddleItem );

		// "," [0] is the char ',' used as the separator. For example, "Moon, the moon" splits into
		// "Moon" and " the moon".
		string[] answers = riddleAnswers.Split( "," [ 0 ] );
		// Guess and answers are normalised the same way: trimmed, lowercased and stripped of every
		// space. "The Moon" becomes "themoon" and so matches " the moon".
		string nospace_guessAttempt = guessAttempt.Trim().ToLower().Replace( " ", string.Empty );
		for( int i = 0; i < answers.Length; i++ )
		{
			string answer = answers[ i ];
			string nospace_answer = answer.Trim().ToLower().Replace( " ", string.Empty );
			// The loop does not break, so if two listed answers normalise to the same text, the
			// reward is picked up once for each of them.
			if( nospace_guessAttempt.Equals( nospace_answer ) )
			{
				// The reward ID is built from the normalised guess, so each answer needs its own
				// config-side item ID of that form.
				string rewardItemID = ConfigManager.instance.stringForKey( "house of hell riddle item gameID" ).Replace( "<insert>", nospace_guessAttempt );
				Debug.Log( "GOT IT!!" + nospace_guessAttempt + " " + rewardItemID );
				BBGameController.instance.character.pickupItemWithID( rewardItemID, 1 );
			}
		}

		// This runs after every guess, so IsActiveFor is false from then on.
		pickupLinkItem( 1 );
		FinishPopup();
	}

	public void pickupLinkItem( int quantity )
	{
		BBInventoryItem inventoryItem = new BBInventoryItem( gameID, "roll", gameID, quantity, 0 );
		BBGameController.instance.character.pickupItem( inventoryItem );
	}

	void showGuess()
	{
		string contents = riddleQuestion;
		string riddleHint = ConfigManager.instance.stringForKey( "riddle hint" );

		// A threshold of zero or less disables both hints. Otherwise a hint shows when guessCount
		// + 1 reaches its threshold; for example, HintGuess# = 1 shows the first hint on the first
		// display.
		if( hintGuessCount > 0 )
		{
			if( ( guessCount + 1 ) >= hintGuessCount )
			{
				riddleHint = riddleHint.Replace( "<insert>", hint );
				contents = riddleQuestion + "\n" + riddleHint;
			}
			if( ( guessCount + 1 ) >= hint2GuessCount )
			{
				riddleHint = riddleHint.Replace( "<insert>", hint2 );
				contents = riddleQuestion + "\n" + riddleHint;
			}
		}

		PopupPanel.instance.SetPopupContents( contents );
		// The single button has index 0 and is handled by PerformPopupButtonAction.
		PopupPanel.instance.buttonCount = 1;
		PopupPanel.instance.SetButtonLabel( 0, ConfigManager.instance.stringForKey( "riddle guess" ) ); //GUESS
		PopupPanel.instance.SetInputLabel( "type your guess here" );
		PopupPanel.instance.ShowPopup();

	}
}
