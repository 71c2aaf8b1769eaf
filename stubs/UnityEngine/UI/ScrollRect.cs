// Stand-in for Unity's UnityEngine.UI.ScrollRect: content and scroll positions held as values.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public float scrollSensitivity { get; set; } = 1f;
        public Vector2 normalizedPosition { get; set; }

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition = new Vector2(normalizedPosition.x, value); }
        }

        // Nothing scrolls by itself here, so there is no movement to stop.
        public virtual void StopMovement()
        {
        }
    }
}
