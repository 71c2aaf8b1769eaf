// Stand-in for Unity's Renderer and its kinds (UnityEngine): plain holders of material, sprite and flags.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Shared;
        bool m_OwnMaterial;

        public bool enabled { get; set; } = true;

        // As Unity: reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!m_OwnMaterial)
                {
                    m_Shared = m_Shared != null ? new Material(m_Shared) : new Material();
                    m_OwnMaterial = true;
                }
                return m_Shared;
            }
            set { m_Shared = value; m_OwnMaterial = true; }
        }

        // World box of what it draws: a sprite's rect in units, a TextMesh's lines at a fixed 0.65 x 1.3
        // units a character, otherwise a unit cube; turned through the transform.
        public Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.one;
                SpriteRenderer sr = this as SpriteRenderer;
                TextMesh tm = GetComponent<TextMesh>();
                if (sr != null && sr.sprite != null)
                    size = new Vector3(sr.sprite.rect.width / sr.sprite.pixelsPerUnit, sr.sprite.rect.height / sr.sprite.pixelsPerUnit, 0f);
                else if (tm != null)
                {
                    string[] lines = tm.text.Split('\n');
                    int longest = 0;
                    foreach (string line in lines)
                        longest = Mathf.Max(longest, line.Length);
                    size = new Vector3(longest * 0.65f, lines.Length * 1.3f, 0f);
                }
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 e = size * 0.5f;
                Bounds b = new Bounds(m.MultiplyPoint3x4(-e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
