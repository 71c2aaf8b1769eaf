/*
 * Shows and hides a UI target by running an entry or exit tween that drives its CanvasGroup alpha
 * and blends its RectTransform toward the action's movement target. Awake caches the target, its
 * CanvasGroup and its reset position and alpha, puts it in its starting state, and registers event
 * receivers that toggle, show or hide it. Setting visible stops any running tween and starts a new
 * one, whose finish callback resets the target after an exit and clears the animating flag.
 */
using UnityEngine;
using UnityEngine.Events;
using Tin.Events;
using System;
using Tin.Editor;

namespace Tin
{

    public class TweeningPanel : MonoBehaviour
    {
        private bool _visible;
        public Transform Target;
        RectTransform RectTarget;
        CanvasGroup OpacityTarget;
        public TweeningAction Entry;
        public TweeningAction Exit;
        public EventFlag ToggleTriggers;
        [SerializeField]
        bool ignoreWhenAnimating;
        Canvas canvas;
        float OpacityTarget_reset;
        Vector2 RectTarget_reset;
        public State StartingState;
        public QuickButton qb;
        Coroutine tweenroutine;
        internal bool _animating { get; private set; }
        public CanvasGroup _CanvasGroup { get { return OpacityTarget; } }
        public bool visible_or_sliding { get { return visible || _animating; } }
        public bool visible
        {
            get { return _visible; }
            set
            {
                // Each early return leaves the running tween and _animating unchanged, so a
                // repeated or blocked request does nothing.
                if (!enabled) return;
                if (_animating && ignoreWhenAnimating) return;
                if (Target == null) return;
                if (value == _visible) return; // if already doing the right thing, forget it
                // Stopping the previous tween keeps two callbacks from writing alpha and position
                // at once when the direction reverses mid-tween.
                if (tweenroutine != null)
                    StopCoroutine(tweenroutine);
                gameObject.SetActive(true);
                _visible = value;
                _animating = true;

                TweeningAction action = value ? Entry : Exit;

                // On entry, the target is activated before the tween so it can be seen animating
                // in; on exit, deactivation waits for the finish callback.
                if (value && action.State) Activate(value);
                if (action.TriggersOnStart != EventFlag.None)
                    EventDispatcher.Post(action.TriggersOnStart);

                tweenroutine = BBAnimationHelper.lerpMe(this, action.Duration, delegate (float x)
                {
                    if (OpacityTarget && action.OpacityCurve)
                        OpacityTarget.alpha = action.OpacityCurve.TranslateFloat(x);
                    if (RectTarget && action.MovementCurve && action.MovementTarget)
                        RectTarget = RectTarget.Lerp(action.MovementTarget as RectTransform, action.MovementCurve.TranslateFloat(x));
                }, delegate
                {
                    // _visible is read when the tween ends, so the reset and deactivation run only
                    // if the panel is still meant to be hidden at that moment.
                    if (!_visible)
                    {
                        Reset();
                        if (!action.State) Activate(false);
                        if (action.TriggersOnFinish != EventFlag.None)
                            EventDispatcher.Post(action.TriggersOnFinish);
                    }
                    // Only a fully transparent group stops catching raycasts; any nonzero alpha
                    // keeps it clickable.
                    if (OpacityTarget)
                        OpacityTarget.blocksRaycasts = OpacityTarget.alpha != 0;
                    _animating = false;
                }, BBAnimationHelper.instance.linear, false);
            }
        }

        public void Reset()
        {
            _visible = false;
            if (OpacityTarget)
                OpacityTarget.alpha = OpacityTarget_reset;
        }

        void Awake()
        {
            // An inactive or disabled object skips all caching and never registers its event
            // receivers.
            if (!isActiveAndEnabled) return;

            if (Target == null) Target = transform;
            RectTarget = Target as RectTransform;
            OpacityTarget = Target.GetComponent<CanvasGroup>();
            canvas = GetComponent<Canvas>();

            if (RectTarget) RectTarget_reset = RectTarget.anchoredPosition;
            if (OpacityTarget) OpacityTarget_reset = OpacityTarget.alpha;

            if (StartingState == State.Inactive)
            {
                // A factor of 1 snaps the target fully onto the marker rather than animating; any
                // other StartingState leaves position and activity untouched.
                if (Exit.MovementTarget)
                    RectTarget = RectTarget.Lerp(Exit.MovementTarget as RectTransform, 1);
                Activate(Exit.State);
            }
            else if (StartingState == State.Active)
            {
                if (Entry.MovementTarget)
                    RectTarget = RectTarget.Lerp(Entry.MovementTarget as RectTransform, 1);
                Activate(Entry.State);
            }

            EventDispatcher.AddReceiver(new TinEvent(ToggleTriggers, Toggle));
            // These receivers act only when the change is real and no tween is running, unlike
            // ToggleTriggers, which always toggles.
            EventDispatcher.AddReceiver(new TinEvent(Entry.UITriggers, () => { if (!visible && !_animating) visible = true; }));
            EventDispatcher.AddReceiver(new TinEvent(Exit.UITriggers, () => { if (visible && !_animating) visible = false; }));

            qb = new QuickButton("Toggle", new Action(Toggle));
        }

        public void Activate(bool active)
        {
            if (Target)
                Target.gameObject.SetActive(active);
        }

        public void Toggle() { visible = !visible; }
        public void ToggleInAndOut()
        {
            if (visible_or_sliding) return;
            Toggle();
            // Hides again after 1.5 times the entry duration; for example, a 0.4 s entry schedules
            // the second Toggle at 0.6 s.
            Invoke("Toggle", Entry.Duration * 1.5f);
        }

        void Start()
        {

        }

        void Update()
        {

        }
    }

}
