/*
 * Paints a two-by-two texture onto the renderer's material, with color1 in the left column and
 * color2 in the right. It also spins the object 25 degrees per second around each axis.
 */
using UnityEngine;

public class BBDynamicTexture : MonoBehaviour {

    public Color color1 = Color.blue;
    public Color color2 = Color.red;
    Texture2D tex;

    void Start() {
        changeDiceColor(color1, color2);
    }

    void Update() {
        // The texture is repainted on every frame so colour changes in the inspector show at once.
        changeDiceColor(color1, color2);
        transform.Rotate(Vector3.one * 25.0f * Time.deltaTime);
    }

    void changeDiceColor(Color a, Color b) {
        // The texture is created once and reused. Point filtering and clamping keep the two colour
        // halves hard-edged.
        if (tex == null) tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        tex.SetPixel(0, 0, color1);
        tex.SetPixel(0, 1, color1);
        tex.SetPixel(1, 0, color2);
        tex.SetPixel(1, 1, color2);
        tex.Apply();
        tex.filterMode = FilterMode.Point;
        tex.wrapMode = TextureWrapMode.Clamp;
        GetComponent<Renderer>().material.mainTexture = tex;
    }
}
