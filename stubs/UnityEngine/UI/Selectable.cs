// Stand-in for Unity's UnityEngine.UI.Selectable, Button and SpriteState: interactable state and click dispatch.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        bool m_Interactable = true;
        Image m_Image;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public SpriteState spriteState { get; set; }

        // Unset, it is the Image beside it, as the editor sets up a new Selectable's target graphic.
        public Image image
        {
            get { return m_Image != null ? m_Image : GetComponent<Image>(); }
            set { m_Image = value; }
        }

        // As Unity: a CanvasGroup above with interactable off disables it.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            // Unity stops the walk at a group whose ignoreParentGroups is set, but this loop
            // checks every ancestor.
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Empty here, while Unity makes it the EventSystem's selected object.
        /// </summary>
        public virtual void Select()
        {
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            if (!IsActive() || !IsInteractable())
                return;
            m_OnClick.Invoke();
        }
    }
}
