// Stand-in for Unity's Renderer and its kinds (UnityEngine): plain holders of material, sprite and flags.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Shared;
        bool m_OwnMaterial;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_Shared; }
            set { m_Shared = value; m_OwnMaterial = false; }
        }

        // As Unity: reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!m_OwnMaterial)
                {
                    m_Shared = m_Shared != null ? new Material(m_Shared) : new Material((Shader)null);
                    m_OwnMaterial = true;
                }
                return m_Shared;
            }
            set { m_Shared = value; m_OwnMaterial = true; }
        }

        public bool isVisible
        {
            get { return enabled && gameObject.activeInHierarchy; }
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
