/*
 * Each frame, in the editor as well, shrinks this UI element uniformly so its rect fits within the
 * maxWidth and maxHeight fractions of the parent's rect, and never enlarges it past scale 1.
 */
namespace PaperPlaneTools
{
    using UnityEngine;

    [ExecuteInEditMode()]
    public class Scaler : MonoBehaviour
    {
        public float maxWidth = 1.0f;
        public float maxHeight = 1.0f;

        void Update()
        {
            var golRectTransform = GetComponent<RectTransform>();
            var parentRectTransform = transform.parent != null ?
                transform.parent.GetComponent<RectTransform>() : null;

            var currentScaleX = 1.0f;
            var sizeX = golRectTransform.rect.width;
            var parentSizeX = parentRectTransform != null ?
                parentRectTransform.rect.width : 0;
            if (sizeX > 0)
            {
                // Example: parent width 800 and maxWidth 0.9 against an own width of 1000 give
                // 720/1000 = 0.72; with no parent the product is 0, so the scale becomes 0.
                currentScaleX = Mathf.Min(1.0f, parentSizeX * maxWidth / sizeX);
            }

            var currentScaleY = 1.0f;
            var sizeY = golRectTransform.rect.height;
            var parentSizeY = parentRectTransform != null ?
                parentRectTransform.rect.height : 0;
            if (sizeY > 0)
            {
                currentScaleY = Mathf.Min(1.0f, parentSizeY * maxHeight / sizeY);
            }

            // The smaller axis scale wins, so the element keeps its proportions; z stays 1.
            var currentScale = Mathf.Min(currentScaleX, currentScaleY);

            transform.localScale = new Vector3(currentScale, currentScale, 1);
        }
    }
}
