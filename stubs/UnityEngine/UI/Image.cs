// Stand-in for Unity's UnityEngine.UI.Image and RawImage: the sprite or texture and fill held as values.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        Sprite m_Sprite;
        float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; SetAllDirty(); }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); }
        }

        public override Texture mainTexture
        {
            get { return m_Sprite == null ? null : m_Sprite.texture; }
        }
    }

    public class RawImage : MaskableGraphic
    {
        Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; SetMaterialDirty(); }
        }

        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public override Texture mainTexture
        {
            get { return m_Texture; }
        }
    }
}
