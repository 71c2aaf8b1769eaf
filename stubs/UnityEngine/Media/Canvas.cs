// Stand-in for Unity's Canvas, CanvasGroup and CanvasRenderer (UnityEngine): plain holders of their values.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }

        internal static int updateCount;

        /// <summary>
        /// Only counts calls, while Unity rebuilds the layout and geometry of every canvas.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
            updateCount++;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;

        public Color GetColor() { return m_Color; }
        public void SetColor(Color color) { m_Color = color; }
        public float GetAlpha() { return m_Color.a; }
        public void SetAlpha(float alpha) { m_Color.a = alpha; }
    }
}
