using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class BookBackground : MonoBehaviour {

	void Awake() {
		// Cover is cast to Texture for the RawImage; it must be a texture asset.
		GetComponent<RawImage>().texture = (Texture)BBGameController.instance.book.bookData.Cover;
	}
}
