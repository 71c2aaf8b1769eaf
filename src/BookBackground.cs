using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class BookBackground : MonoBehaviour {

	void Awake() {
		// Shows the current book's cover.
		GetComponent<RawImage>().texture = BBGameController.instance.book.bookData.Cover;
	}
}
