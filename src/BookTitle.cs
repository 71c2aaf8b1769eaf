/*
 * On Awake, shows the current book's logo sprite in the attached Image.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class BookTitle : MonoBehaviour {
	void Awake() {
		GetComponent<UnityEngine.UI.Image>().sprite = BBGameController.instance.book.bookData.Logo;
	}
}
