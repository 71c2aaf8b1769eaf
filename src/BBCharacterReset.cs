/*
 * Start loads the main book with a null argument, resets the character and gives it one
 * CharacterFullyCreated item. It then moves to the book's starting section.
 */
using UnityEngine;

public class BBCharacterReset : MonoBehaviour {

	// Use this for initialization
	void Start () {
        BBGameController.loadMainBook(null);
        BBGameController.instance.resetCharacter();
        BBGameController.instance.character.pickupItemWithID("CharacterFullyCreated", 1);
        BBGameController.instance.changeSection(BBGameController.instance.book.bookData.StartingSection);

	}
	
}
