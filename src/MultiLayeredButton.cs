/*
 * Swaps child sprites and scales while the pointer is held: pointer down applies each entry's
 * active values and pointer up applies its deactive ones, using the inspector-filled SubImages and
 * SubTransforms arrays.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class MultiLayeredButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private Button _button;
    [Serializable]
    public class SubTransform
    {
        public Transform Target;
        /// <summary>
        /// Both scales default to one, so an unedited entry keeps its target at unit scale on press
        /// and release.
        /// </summary>
        public Vector3 ActiveScale = Vector3.one;
        public Vector3 DeactiveScale = Vector3.one;
    }
    [Serializable]
    public class SubImage
    {
        public Image Target;
        public Sprite ActiveImage;
        public Sprite DeactiveImage;
    }
    public MultiLayeredButton.SubImage[] SubImages;
    public MultiLayeredButton.SubTransform[] SubTransforms;
    
    private void Awake()
    {
        _button = GetComponent<Button>();
    }

    public void OnPointerUp(PointerEventData data)
    {
        // Every entry needs a Target assigned; an empty one throws and stops the remaining entries
        // from updating.
        for (int i = 0; i < SubImages.Length; i++)
        {
            SubImages[i].Target.sprite = SubImages[i].DeactiveImage;
        }
        
        for (int i = 0; i < SubTransforms.Length; i++)
        {
            SubTransforms[i].Target.localScale = SubTransforms[i].DeactiveScale;
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        for (int i = 0; i < SubImages.Length; i++)
        {
            SubImages[i].Target.sprite = SubImages[i].ActiveImage;
        }
        
        for (int i = 0; i < SubTransforms.Length; i++)
        {
            SubTransforms[i].Target.localScale = SubTransforms[i].ActiveScale;
        }
    }
}
