/*
 * Hands out BBInlineImage objects by image name: imageWithName strips file extensions, returns the
 * cached image for that name if there is one, and otherwise takes one from nextImage, gives it the
 * size stored by the book and loads its texture. nextImage instantiates from the masked or
 * unmasked prefab, and clearCache destroys every created image and resets the map, list and index
 * together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BBLayoutImageManager : MonoBehaviour
{

    /// <summary>
    /// Maps stripped image names to the BBInlineImage already made for them.
    /// </summary>
    Hashtable imageMap = new Hashtable();
    List<BBInlineImage> allImages = new List<BBInlineImage>();
    /// <summary>
    /// Next slot of allImages that nextImage returns; only clearCache sets it back to 0.
    /// </summary>
    int imageIndex = 0;

    public GameObject maskedImagePrefab;
    public GameObject nonMaskedImagePrefab;

    public Hashtable imageMeta;

    public float maxImageWidth;
    public float maxImageHeight;

    public float defaultImageWidth = 768;
    public float defaultImageHeight = 1024;
    /// <summary>
    /// Read in Start, so images made before Start use the non-masked prefab.
    /// </summary>
    bool doMaskImages;
    Dictionary<string, string> imageDictionary = new Dictionary<string, string>();

    void Awake()
    {
        LoadImages();
    }

    void Start()
    {
        maxImageWidth = ConfigManager.instance.floatForKey("unityInlineImageMaxWidth");
        maxImageHeight = ConfigManager.instance.floatForKey("unityInlineImageMaxHeight");
        doMaskImages = ConfigManager.instance.boolForKey("maskImages");
    }

    void LoadImages()
    {

    }

    public void placeSpacerImage(Vector3 position)
    {
    }

    public Sprite SpriteWithName(string imageName)
    {
        // Each Replace removes every match anywhere in the name, not just a trailing extension.
        string fixedImageName = imageName.Replace(".png", string.Empty).Replace(".jpg", string.Empty).Replace(".jpeg", string.Empty);
        if (!imageDictionary.ContainsKey(fixedImageName))
        {
            Debug.LogError("Does not contain: " + imageName);
            return null;
        }
        return Resources.Load<Sprite>(imageDictionary[fixedImageName]);
    }

    public Texture TextureWithName(string imageName)
    {
        string fixedImageName = imageName.Replace(".png", string.Empty).Replace(".jpg", string.Empty).Replace(".jpeg", string.Empty);
        Texture asset = BBGameController.instance.book.GetBundleAsset<Texture>(fixedImageName);

        // On a miss the lookup is retried without "_colour", so "map_colour.png" falls back to
        // "map".
        if (asset == null)
        {
            fixedImageName = fixedImageName.Replace("_colour", "");
            asset = BBGameController.instance.book.GetBundleAsset<Texture>(fixedImageName);
        }

        return asset;
    }

    public BBInlineImage imageForRecord(Hashtable record)
    {
        // The record must hold a string under "value".
        return imageWithName(record["value"] as string);
    }

    public BBInlineImage imageWithName(string imageName)
    {
        ///strip
        string fixedImageName = imageName.Replace(".png", string.Empty).Replace(".jpg", string.Empty).Replace(".jpeg", string.Empty);

        //first search for an existing one that might be free to repopulate with the existing image
        BBInlineImage returnImage = imageMap[fixedImageName] as BBInlineImage;
        // A cache hit returns the same instance without reloading, so two callers asking for one
        // name share one object.
        if (returnImage != null)
        {
            return returnImage;
        }

        returnImage = nextImage();
        returnImage.imageName = fixedImageName;

        returnImage.listedImageSize = BBGameController.instance.book.ImageSizeForKey(fixedImageName);

        returnImage.loadTexture();

        //save it off 
        imageMap[fixedImageName] = returnImage;

        return returnImage;

    }

    public BBInlineImage nextImage()
    {
        // When the index has run past the list, one new image is made and appended, so
        // allImages[imageIndex] is valid below.
        if (allImages.Count <= imageIndex)
        {

            GameObject newImageObject;
            if (doMaskImages)
            {
                newImageObject = Instantiate(maskedImagePrefab);
            }
            else
            {
                newImageObject = Instantiate(nonMaskedImagePrefab);
            }

            BBInlineImage newImage = newImageObject.GetComponent<BBInlineImage>();
            newImageObject.name = "InlineImage" + allImages.Count;
            allImages.Add(newImage);
        }

        BBInlineImage returnImage = allImages[imageIndex];
        returnImage.gameObject.SetActive(true);
        imageIndex++;

        return returnImage;

    }

    public void clearCache()
    {
        foreach (BBInlineImage item in allImages)
        {
            // Receivers are optional, so images without a stopListening method raise no error.
            item.gameObject.SendMessage("stopListening", SendMessageOptions.DontRequireReceiver);
            Destroy(item.gameObject);
        }

        allImages.Clear();
        imageMap.Clear();
        imageIndex = 0;

        BBResourceLoader.resetSharedTexture();
    }

}
