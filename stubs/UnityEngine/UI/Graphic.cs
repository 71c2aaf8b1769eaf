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
        [System.NonSerialized]
        Coroutine m_Fade;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; SetVerticesDirty(); }
        }

        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        /// <summary>
        /// Marks nothing, where Unity registers the graphic so the canvas rebuilds its mesh.
        /// </summary>
        public virtual void SetVerticesDirty()
        {
        }

        // As Unity's tween runner: the canvas renderer's alpha moves over time; an inactive graphic jumps to
        // the end value and a new fade stops the old one.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (m_Fade != null)
            {
                StopCoroutine(m_Fade);
                m_Fade = null;
            }
            if (!gameObject.activeInHierarchy || duration <= 0f)
            {
                canvasRenderer.SetAlpha(alpha);
                return;
            }
            m_Fade = StartCoroutine(FadeRoutine(canvasRenderer.GetAlpha(), alpha, duration, ignoreTimeScale));
        }

        IEnumerator FadeRoutine(float from, float to, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetAlpha(Mathf.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            canvasRenderer.SetAlpha(to);
            m_Fade = null;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
