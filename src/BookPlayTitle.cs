/*
 * Sets the attached RawImage to the current book's "header" texture asset on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class BookPlayTitle : MonoBehaviour {
	void Awake() {
		GetComponent<RawImage>().texture = BBGameController.instance.book.bookData.GetAsset<Texture2D>("header");
	}
}
