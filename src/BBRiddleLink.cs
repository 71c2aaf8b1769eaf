/*
 * Runs a riddle popup for a story link. The player types guesses, each guess is recorded as a
 * hidden inventory item, and the result is stored as roll items before the layout refreshes.
 * showGuess shows the question with any due hint and passes the input to guessRiddle, which picks
 * the correct, retry or final-failure message. guessRiddle instead completes at once when the
 * record's tags include "hide answer". passRiddle and failRiddle add a PASS or FAIL item and then
 * call completeRiddle, which adds the link's own roll item and calls rollDidComplete.
 */
using System;
using System.Collections;
using UnityEngine;

public class BBRiddleLink : PopupLink {

	public int currentGuess;
	public int maxGuesses;
	public int hintGuessCount;
	public int hint2GuessCount;
	public string riddleQuestion;
	public string riddleAnswers;

	public string hint;
	public string hint2;

    private bool confirm_answer;
    private int guessCount;

    /// <summary>
    /// Hint thresholds default to 1000, so hints stay hidden unless the record sets them, and
    /// maxGuesses defaults to 1.
    /// </summary>
    public BBRiddleLink (Hashtable aRecord) : base(aRecord){

		maxGuesses = 1;
		hintGuessCount = 1000;
		hint2GuessCount = 1000;
        confirm_answer = true;

		if (record ["maxGuesses"] != null) {
			maxGuesses = BBSystemHelper.intFromHashObject(record ["maxGuesses"]);
		}

		if (record ["HintGuess#"] != null) {
			hintGuessCount = BBSystemHelper.intFromHashObject(record ["HintGuess#"]);
		}
		if (record ["Hint2Guess#"] != null) {
			hint2GuessCount = BBSystemHelper.intFromHashObject(record ["Hint2Guess#"]);
		}

		if (record ["riddleQuestion"] != null) {
			riddleQuestion = record ["riddleQuestion"] as string;
		}
		if (record ["riddleAnswers"] != null) {
			riddleAnswers = record ["riddleAnswers"] as string;
		}
		// Answers are lowercased here and guesses in guessRiddle, so matching ignores case.
		riddleAnswers = riddleAnswers.ToLower ();

		if (record ["Hint"] != null) {
			hint = record ["Hint"] as string;
		}
		if (record ["Hint2"] != null) {
			hint2 = record ["Hint2"] as string;
		}

        if(record["tags"] != null) {
            ArrayList tags = Mercury.MercuryFilter.ParseArray(record["tags"]);
            if (tags.Contains("hide answer")) {
                confirm_answer = false;
            }
        }

	}

	public override LinkType ActiveLinkType ()
	{
		return LinkType.RIDDLE;
	}

	public override void DoPopup ()
	{
		BBNotificationServer.instance.postNotification("BBHidePageButtons");
		showGuess ();
	}


	public override void PerformPopupButtonAction (int actionIndex)
	{
		Debug.Log ("guessRiddle");
	}

	void showGuess()
	{
		string question = riddleQuestion;
		string hintTemplate = ConfigManager.instance.stringForKey ("riddle hint");
		string hintSubString = hintTemplate;

		// A hint appears once the attempt number, guessCount plus 1, reaches its threshold, and
		// hint2 replaces hint rather than adding to it. Example: with thresholds 2 and 3, attempt
		// one shows no hint, attempt two shows hint and attempt three shows only hint2. A
		// hintGuessCount of 0 or less also suppresses hint2.
		if(hintGuessCount > 0)
		{
			if(guessCount + 1 >= hintGuessCount){
				hintSubString = hintTemplate.Replace ("<insert>", hint);
				question = riddleQuestion + "\n" + hintSubString;
			}
			
			if(guessCount + 1 >= hint2GuessCount){
				hintSubString = hintTemplate.Replace ("<insert>", hint2);
				question = riddleQuestion + "\n" + hintSubString;
			}
		}

		PopupPanel.instance.SetPopupContents(question);
		PopupPanel.instance.YieldForInput(delegate(string inputString) {
			guessRiddle(inputString);
			if (confirm_answer) PopupPanel.IgnoreHide = true;

		} , question, ConfigManager.instance.stringForKey("riddle question"), ConfigManager.instance.stringForKey("riddle guess"));
		PopupPanel.instance.ShowPopup();
		// Set after showing so the popup stays up while the riddle is in progress.
		PopupPanel.IgnoreHide = true;
	}

	void guessRiddle( string inputString) {

		bool isCorrect = false;
		guessCount ++;

		string answerString = riddleAnswers;
		string playerString = inputString.ToLower();

		// Splits on commas without trimming, so "cat, dog" accepts "cat" and " dog" with its
		// leading space.
		string[] answers = answerString.Split(new [] {","[0]});
		foreach (string answer in answers) {
			if (playerString == answer) {
				isCorrect = true;
				break;
			}
		}

		// lets record the guess (hidden item use guessCount as the "item quantity" and game id as the user guess) this allows us to validate later on.
		BBInventoryItem itemToAdd = new BBInventoryItem("guessed_"+playerString, "hidden", playerString, guessCount, 0);
		BBGameController.instance.character.pickupItem(itemToAdd);

        // With hidden answers the riddle completes on the first guess, right or wrong, and adds no
        // PASS or FAIL item.
        if (!confirm_answer) {
            //quietly complete riddle
            completeRiddle();
            PopupPanel.instance.Hide();
        } else {
            if (isCorrect) {
                showCorrect();
            } else if (guessCount >= maxGuesses) {
                showWrong();
            } else {
                showFail();
            }
        }
	}

	void showCorrect() {
		string correctMessage = ConfigManager.instance.stringForKey("riddle correct");
		string buttonMessage = ConfigManager.instance.stringForKey("riddle continue pass");

		PopupPanel.PopupSingleButton(correctMessage, buttonMessage, passRiddle);
	}

	void showFail() {
		string failMessage = ConfigManager.instance.stringForKey("riddle wrong guess");
		string buttonMessage = ConfigManager.instance.stringForKey("riddle continue fail");

		PopupPanel.PopupSingleButton(failMessage, buttonMessage, delegate {
			PopupPanel.IgnoreHide = false;
		});
	}

	void showWrong() {
		string finalMessage = ConfigManager.instance.stringForKey("riddle wrong final");
		string buttonMessage = ConfigManager.instance.stringForKey("riddle continue fail");
		
		PopupPanel.PopupSingleButton(finalMessage, buttonMessage, failRiddle);
	}

	/// <summary>
	/// Adds the link's roll item with quantity 1, releases the popup hold, and triggers the save
	/// and reflow.
	/// </summary>
	void completeRiddle() {

		string rollName = gameID;
		BBInventoryItem itemToAdd = new BBInventoryItem(rollName, "roll", gameID, 1, 0);
		BBGameController.instance.character.pickupItem(itemToAdd);
		PopupPanel.IgnoreHide = false;

		BBMasterLayout.instance.rollDidComplete();
	}

	void passRiddle() {
		string rollName = gameID+"PASS";
		// Quantity records how many guesses were needed; for example, solving on the second try
		// stores 2.
		BBInventoryItem itemToAdd = new BBInventoryItem(rollName, "roll", rollName, guessCount, 0);
		BBGameController.instance.character.pickupItem(itemToAdd);

		completeRiddle();
	}

	void failRiddle() {
		string rollName = gameID+"FAIL";
		BBInventoryItem itemToAdd = new BBInventoryItem(rollName, "roll", rollName, guessCount, 0);
		BBGameController.instance.character.pickupItem(itemToAdd);

		completeRiddle();
	}
}
