/*
 * Holds link sprites and a colour set, exposed statically through the most recently awakened
 * instance; ExecuteInEditMode lets Awake set that instance in the editor as well.
 */
using System.Collections.Generic;
using Tin;
using Tin.Dictionaries;
using UnityEngine;

[ExecuteInEditMode]
public class ImageManager : MonoBehaviour
{

	public static ImageManager activeInstance;

	/// <summary>
	/// Reading Colors before any Awake, or after OnDestroy clears the reference, throws
	/// NullReferenceException.
	/// </summary>
	public static ColorSet Colors { get { return activeInstance._Colors; } }

    private void Awake()
    {
        activeInstance = this;
    }

    public List<LinkImage> linkImages;
	public Sprite DisabledSprite;
	public ColorSet _Colors;
	
	public LinkImage GetLinkImage(string key) {
		// Linear search returning the first match; later entries with the same key are never
		// returned.
		for (int i=0; i<linkImages.Count; i++) {
			if (linkImages[i].linkKey == key) {
				return linkImages[i];
			}
		}
		return null;
	}

	public LinkImage GetLinkImage(LinkType linkType) {
		for (int i=0; i<linkImages.Count; i++) {
			if (linkImages[i].linkType == linkType) {
				return linkImages[i];
			}
		}
		return null;
	}

    void OnDestroy()
    {
        // Clears the static reference so no destroyed instance is used; a newer manager stays.
        if (activeInstance == this) activeInstance = null;
    }
}

[System.Serializable]
public class LinkImage {
	public string linkKey;
	public LinkType linkType;
	
	public Sprite onSprite;
	public Sprite offSprite;

}
