// Stand-in for TextMesh Pro's TMP_FontAsset (TMPro): a named font asset; glyphs are not read.
namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.ScriptableObject
    {
    }
}
