using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds inline images by name, in Resources first and then in the book's image bundle, and fades
/// them in on a material. Textures found are shared until resetSharedTexture.
/// </summary>
public static class BBResourceLoader
{
    static Dictionary<string, Texture> sharedTextures = new Dictionary<string, Texture>();

    /// <summary>
    /// An image that is not found anywhere falls back to the owner's placeholder. The owner's
    /// listed size, when unset, becomes the texture's size.
    /// </summary>
    public static void FindImage(BBInlineImage owner, string name, Material material, float fadeTime) {
        Texture tex = Find(owner.resourceDirectory + name, name);
        if (tex == null) tex = Find(owner.resourceDirectory + owner.placeholderName, owner.placeholderName);
        if (tex == null) return;

        material.mainTexture = tex;
        if (owner.listedImageSize == Vector2.zero) {
            owner.listedImageSize = new Vector2(tex.width, tex.height);
        }
        owner.StartCoroutine(FadeIn(material, fadeTime));
    }

    static Texture Find(string path, string name) {
        if (sharedTextures.ContainsKey(path)) return sharedTextures[path];

        Texture tex = Resources.Load<Texture>(path);
        if (tex == null && BBGameController.instance.book != null) {
            AssetBundleInfo bundle = BBGameController.instance.book.GetImageBundle();
            if (bundle != null && bundle.asset != null) tex = bundle.asset.LoadAsset<Texture>(name);
        }
        if (tex != null) sharedTextures[path] = tex;
        return tex;
    }

    static IEnumerator FadeIn(Material material, float fadeTime) {
        Color c = material.color;
        for (float t = 0; t < fadeTime; t += Time.deltaTime) {
            c.a = t / fadeTime;
            material.color = c;
            yield return null;
        }
        c.a = 1;
        material.color = c;
    }

    public static void resetSharedTexture() {
        sharedTextures.Clear();
    }
}
