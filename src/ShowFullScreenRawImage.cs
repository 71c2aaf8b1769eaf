using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Tin;

/// <summary>
/// A page's picture from the book's image bundle; a click opens it full screen. Each picture shown
/// is recorded as seen for the gallery.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class ShowFullScreenRawImage : MonoBehaviour, IPointerClickHandler
{
    RawImage image;

    RawImage Image {
        get {
            if (image == null) image = GetComponent<RawImage>();
            return image;
        }
    }

    /// <summary>
    /// Without a loaded image bundle the picture stays empty and nothing is recorded.
    /// </summary>
    public void AssignImage(string imgkey) {
        Book b = BBGameController.instance.book;
        AssetBundleInfo bundle = b.GetImageBundle();
        if (bundle == null || bundle.asset == null) {
            Clear();
            return;
        }

        Image.texture = bundle.asset.LoadAsset<Texture>(imgkey);
        Image.color = (b.GetImageGroup() != null && b.GetImageGroup().Tint != Color.clear) ? b.GetImageGroup().Tint : Color.white;

        if (Image.texture != null) MarkSeen(b.ID, imgkey);
    }

    /// <summary>
    /// Kept by the name the gallery gives the bundle's asset: the last path part without suffixes.
    /// </summary>
    static void MarkSeen(string bookID, string imgkey) {
        string[] split = imgkey.Split('/');
        imgkey = split[split.Length - 1].RemoveImageSuffixes();
        PlayerData player = BBGameController.instance.Player;
        Hashtable data = player.GetBookData(bookID);
        if (data == null) return;

        ArrayList seen = data["gallery"] as ArrayList;
        if (seen == null) {
            seen = new ArrayList();
            data["gallery"] = seen;
        }
        if (seen.Contains(imgkey)) return;
        seen.Add(imgkey);
        player.SaveData();
    }

    public void Clear() {
        Image.texture = null;
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (Image.texture == null || FullScreenImage.activeInstance == null) return;
        FullScreenImage.activeInstance.Show(Image.texture, Image.color);
    }
}
