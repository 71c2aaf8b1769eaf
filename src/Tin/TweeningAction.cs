using System;
using UnityEngine;
using Tin.Events;
using Tin.Shape;

namespace Tin
{
    /// <summary>
    /// One direction of a TweeningPanel: whether the target ends active, how long the tween runs,
    /// the flags it posts and answers, and the curves for opacity and for moving to MovementTarget.
    /// </summary>
    [Serializable]
    public struct TweeningAction
    {
        public bool State;
        public float Duration;
        public EventFlag TriggersOnStart;
        public EventFlag TriggersOnFinish;
        public EventFlag UITriggers;
        public TweenCurveSingle OpacityCurve;
        public TweenCurveSingle MovementCurve;
        public Transform MovementTarget;
    }
}
