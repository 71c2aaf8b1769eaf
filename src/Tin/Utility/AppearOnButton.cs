/*
 * Shows and hides a set of target objects in response to pointer events on a button, with one
 * chosen behaviour (show, hide, toggle or nothing) for each event. In crossfade mode, targets that
 * have a Graphic stay active and fade their alpha, while the others are switched on and off. All
 * targets are hidden in Awake and again on every global scene-change event. If ShowOnEnable is
 * set, they appear for 1.5 seconds each time the object is re-enabled. All changes go through
 * changetargets, which keeps one shared shown state for every target.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

namespace Tin.Utility
{
    [RequireComponent(typeof(Button))]
    public class AppearOnButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerUpHandler, IPointerDownHandler
    {
        public GameObject[] Targets;

        public enum AppearOnButton_Behaviour
        {
            Active,
            Inactive,
            Toggle,
            None
        };

        public AppearOnButton_Behaviour OnTap = AppearOnButton_Behaviour.None;
        public AppearOnButton_Behaviour OnMouseDown = AppearOnButton_Behaviour.None;
        public AppearOnButton_Behaviour OnMouseUp = AppearOnButton_Behaviour.None;
        public AppearOnButton_Behaviour OnMouseOver = AppearOnButton_Behaviour.None;
        public AppearOnButton_Behaviour OnMouseOut = AppearOnButton_Behaviour.None;

        /// <summary>
        /// Allocated only when CrossfadeGraphics is on; in that case each entry lines up by index
        /// with Targets, and is null for a target without a Graphic.
        /// </summary>
        private Graphic[] Target_graphics;

        public bool CrossfadeGraphics;
        public bool ShowOnEnable;

        bool _active = false;
        bool initialised = false;
        
        void Awake()
        {
            Events.EventDispatcher.AddEvent(Events.EventFlag.Global.SceneChange, SceneChange);

            if (CrossfadeGraphics)
            {
                Target_graphics = new Graphic[Targets.Length];

                for(int i = 0; i < Targets.Length; i++)
                {
                    Target_graphics[i] = Targets[i].GetComponent<Graphic>();

                    if(Target_graphics[i] != null)
                    {
                        Targets[i].SetActive(true);
                        // Fades to transparent over about one frame so a faded target starts
                        // hidden while still active, ready to fade back in.
                        Target_graphics[i].TinCrossFade(0f, Time.deltaTime);
                    }
                    else
                    {
                        Targets[i].SetActive(false);
                    }
                }
            }

            initialised = true;
        }
        
        void OnEnable()
        {
            // Skipped until Awake has finished setting up Target_graphics.
            if (ShowOnEnable && initialised)
            {
                StartCoroutine(splash_on());
            }
        }

        IEnumerator splash_on()
        {
            changetargets(true);
            
            // After 1.5 seconds the targets are hidden again, whatever their state before.
            yield return new WaitForSeconds(1.5f);

            changetargets(false);
        }

        void SceneChange()
        {
            for (int i = 0; i < Targets.Length; i++)
            {
                // CrossfadeGraphics is tested first so Target_graphics, which is null when
                // crossfade is off, is never indexed.
                if (CrossfadeGraphics && Target_graphics[i] != null)
                {
                    Targets[i].SetActive(true);
                    Target_graphics[i].TinCrossFade(0f, Time.deltaTime);
                }
                else
                {
                    Targets[i].SetActive(false);
                }
            }
        }

        public void OnPointerClick(PointerEventData e)
        {
            if (OnTap != AppearOnButton_Behaviour.None)
            {
                changebybehaviour(OnTap);
            }
        }

        public void OnPointerUp(PointerEventData e)
        {
            if (OnMouseUp != AppearOnButton_Behaviour.None)
            {
                changebybehaviour(OnMouseUp);
            }
        }

        public void OnPointerDown(PointerEventData e)
        {
            if (OnMouseDown != AppearOnButton_Behaviour.None)
            {
                changebybehaviour(OnMouseDown);
            }
        }
        

        public void OnPointerEnter(PointerEventData e)
        {
            if (OnMouseOver != AppearOnButton_Behaviour.None)
            {
                changebybehaviour(OnMouseOver);
            }
        }

        public void OnPointerExit(PointerEventData e)
        {
            if (OnMouseOut != AppearOnButton_Behaviour.None)
            {
                changebybehaviour(OnMouseOut);
            }
        }

        void changebybehaviour(AppearOnButton_Behaviour b)
        {
            switch (b)
            {
                case AppearOnButton_Behaviour.Active: changetargets(true); break;
                case AppearOnButton_Behaviour.Inactive: changetargets(false); break;
                case AppearOnButton_Behaviour.Toggle: changetargets(); break;
            }
        }

        public void ChangeTargets()
        {
            changetargets();
        }

        void changetargets(bool? now = null)
        {
            // A toggle flips the single stored flag, not each target's own state, so targets
            // changed elsewhere can get out of step.
            _active = now.HasValue ? now.Value : !_active;

            for (int i = 0; i < Targets.Length; i++)
            {
                if(CrossfadeGraphics && Target_graphics[i] != null)
                {
                    // Graphic targets fade over 0.18 seconds instead of changing active state.
                    Target_graphics[i].TinCrossFade(_active ? 1f : 0f, 0.18f);
                }
                else
                {
                    Targets[i].SetActive(_active);
                }
            }
        }


    }

}
