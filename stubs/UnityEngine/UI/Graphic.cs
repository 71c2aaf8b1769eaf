// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: colour, raycast flag and cross-fades over time.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        Coroutine m_Fade;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; SetVerticesDirty(); }
        }

        public virtual bool raycastTarget { get; set; } = true;

        public virtual Material material { get; set; }

        public virtual Texture mainTexture
        {
            get { return null; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color from = canvasRenderer.GetColor();
            Color to = from;
            to.a = alpha;
            Fade(from, to, duration, ignoreTimeScale);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            Color from = canvasRenderer.GetColor();
            Color to = targetColor;
            if (!useAlpha)
                to.a = from.a;
            Fade(from, to, duration, ignoreTimeScale);
        }

        // As Unity's tween runner: an inactive graphic jumps to the end value; a new fade stops the old one.
        void Fade(Color from, Color to, float duration, bool ignoreTimeScale)
        {
            if (m_Fade != null)
            {
                StopCoroutine(m_Fade);
                m_Fade = null;
            }
            if (!gameObject.activeInHierarchy || duration <= 0f)
            {
                canvasRenderer.SetColor(to);
                return;
            }
            m_Fade = StartCoroutine(FadeRoutine(from, to, duration, ignoreTimeScale));
        }

        IEnumerator FadeRoutine(Color from, Color to, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetColor(Color.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            canvasRenderer.SetColor(to);
            m_Fade = null;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
