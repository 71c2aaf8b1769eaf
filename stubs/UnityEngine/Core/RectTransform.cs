// Stand-in for Unity's RectTransform (UnityEngine): anchors, pivot and size laid out in the parent's rect.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition = Vector2.zero;
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        // A root canvas covers the screen, as Unity's screen-space canvases do.
        bool ScreenDriven()
        {
            if (m_Parent is RectTransform || m_GameObject == null)
                return false;
            Canvas canvas = m_GameObject.GetComponent<Canvas>();
            return canvas != null && canvas.renderMode != RenderMode.WorldSpace;
        }

        Rect ParentRect()
        {
            RectTransform p = m_Parent as RectTransform;
            return p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
        }

        Vector2 Size()
        {
            // The size is the screen in pixels with no scale factor applied, whereas Unity divides
            // it by the canvas's scaleFactor.
            if (ScreenDriven())
                return new Vector2(Screen.width, Screen.height);
            Vector2 parentSize = ParentRect().size;
            return Vector2.Scale(parentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
        }

        Vector2 AnchorReference()
        {
            Rect p = ParentRect();
            Vector2 min = p.min + Vector2.Scale(p.size, m_AnchorMin);
            Vector2 max = p.min + Vector2.Scale(p.size, m_AnchorMax);
            return Vector2.Scale(max - min, m_Pivot) + min;
        }

        internal override Vector3 GetLocalPosition()
        {
            // For both screen-space render modes the root canvas sits at the screen's centre in
            // pixels, while Unity places a camera-mode canvas in front of its camera.
            if (ScreenDriven())
                return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, m_LocalPosition.z);
            Vector2 p = AnchorReference() + m_AnchoredPosition;
            return new Vector3(p.x, p.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            m_LocalPosition.z = value.z;
            if (!ScreenDriven())
                m_AnchoredPosition = new Vector2(value.x, value.y) - AnchorReference();
        }

        internal override void CopySpace(Transform other)
        {
            base.CopySpace(other);
            RectTransform r = other as RectTransform;
            if (r == null)
                return;
            m_AnchorMin = r.m_AnchorMin;
            m_AnchorMax = r.m_AnchorMax;
            m_AnchoredPosition = r.m_AnchoredPosition;
            m_SizeDelta = r.m_SizeDelta;
            m_Pivot = r.m_Pivot;
        }
    }
}
