/*
 * Builds and plays a sequence of curve-driven tweens on one Transform. Units are added through
 * Chain or resolved later by CreateUnits; either path gives each unit a curve, looked up by name
 * from AnimMaster when it has none, then applies the chain's overrides followed by the unit's own,
 * so unit settings win where both are set. StartChain plays unit 0 through LeanTween, and each
 * tween's completion handler either moves StartTween on to the next unit, wrapping round the list,
 * or finishes the chain according to the unit's OnEnd mode. IsPlaying is the state shared by that
 * handler and StopChain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Tin.Shape;
using Curve = Tin.Shape.Curve;

namespace Tin.Anim
{
    [System.Serializable]
    public class TweenChain
    {
        public string Name;
        public List<string> PlayOnMessages = new List<string>();
        public Transform Target;
        public bool IsPlaying;
        /// <summary>
        /// Chain-wide overrides, applied to every unit before the unit's own; GetArgs fills them
        /// from an argument dictionary.
        /// </summary>
        public TweenOverrides Overrides;

        /// <summary>
        /// Set through OnComplete, which replaces any earlier action.
        /// </summary>
        public System.Action CompleteAction;

        public List<ChainUnit> Units = new List<ChainUnit>();
        public TweenChain (Transform t, string n) 
        {
            Target = t;
            Name = n;
            IsPlaying = false;
        }

        public bool Exists () 
        {
            // True when at least one non-null unit holds a curve unit that reports it exists.
            return Units.Find (u => (u != null && u.CurveUnit.Exists ())) != null;
        }
        public void Clear () 
        {
            Units.Clear ();
            IsPlaying = false;
        }
        public void GetArgs (Dictionary<string, object> args) 
        {
            Overrides.GetArgs (args);
        }
        

        public void Chain (string name) 
        {
            ChainUnit c = new ChainUnit (name);
            Chain (c);
        }
        public void Chain (Shape.TweenCurveUnit curve) 
        {
            ChainUnit c = new ChainUnit (curve);
            Chain (c);
        }
        /// <summary>
        /// Adds a new ChainUnit built from t's fields rather than t itself. A unit with no usable
        /// curve gets the AnimMaster curve named by FindCurveByName when that tick is active,
        /// otherwise the one named "default"; a unit that has one gets it rebuilt through the
        /// TweenCurveUnit constructor with CurveArrayEnd.None.
        /// </summary>
        public void Chain (ChainUnit t) 
        {
            ChainUnit n = new ChainUnit (t);
            if (n.CurveUnit == null || !n.CurveUnit.Exists ()) 
            {
                String find = n.FindCurveByName.Active ? n.FindCurveByName.Value : "default";
                n.CurveUnit = new TweenCurveUnit (ResourceSingleton<AnimMaster>.instance.GetCurveByName (find),
                                            Curve.CurveArrayEnd.None);
            }
            else 
            {
                n.CurveUnit = new TweenCurveUnit (n.CurveUnit, Curve.CurveArrayEnd.None);
            }

            // Chain overrides first, then the unit's, so a value set in both ends up as the
            // unit's.
            Overrides.ApplyOverrides (ref n.CurveUnit);
            n.Overrides.ApplyOverrides (ref n.CurveUnit);

            Units.Add (n);
        }

// INIT

        public void CreateUnits () 
        {
            for (int i=0; i<Units.Count; i++) {
                InitialiseUnit (Units[i]);
            }
        }
        
        /// <summary>
        /// Same resolution as Chain(ChainUnit), but done in place on a unit already in Units,
        /// replacing its CurveUnit.
        /// </summary>
        public void InitialiseUnit (ChainUnit final)
        {
            if (final.CurveUnit == null || !final.CurveUnit.Exists ()) 
            {
                String find = final.FindCurveByName.Active ? final.FindCurveByName.Value : "default";
                final.CurveUnit = new TweenCurveUnit (ResourceSingleton<AnimMaster>.instance.GetCurveByName (find),
                                            Curve.CurveArrayEnd.None);
            }
            else 
            {
                final.CurveUnit = new TweenCurveUnit (final.CurveUnit, Curve.CurveArrayEnd.None);
            }

            Overrides.ApplyOverrides (ref final.CurveUnit);
            final.Overrides.ApplyOverrides (ref final.CurveUnit);

        }

        // PLAY BACK

        public LTDescr TweenCurrent {get; private set;}
        /// <summary>
        /// With no units this only logs an error. CreateUnits runs only when unit 0 lacks a usable
        /// curve; the other units are not checked.
        /// </summary>
        public void StartChain () 
        {
            if (Units.Count == 0) 
            {
                Debug.LogError ("NOT STARTING ANIM");
                return; 
            }
            if (Units[0].CurveUnit == null || !Units[0].CurveUnit.Exists ()) 
            {
                CreateUnits ();
            }
            IsPlaying = true;
            StartTween (0);
        }
        
        /// <summary>
        /// Plays unit num modulo Units.Count as a LeanTween value from startValue to 1, so num can
        /// keep growing as the chain wraps: with 3 units, num 4 plays unit 1. The duration is
        /// scaled by the part left to run, so a 2 s curve started at 0.1 lasts 1.8 s.
        /// </summary>
        public void StartTween (int num, float startValue = 0.0f) 
        {
            IsPlaying=true;
            // Last value seen by the update callback, read on completion to work out how far the
            // tween ran past its end.
            float currentTime = 0;
            int numactual = num % Units.Count;
            TweenCurrent = LeanTween.value (Target.gameObject
                , startValue, 1.0f, Units[numactual].CurveUnit.Time*(1.0f - startValue))
                .setOnUpdate ((float v) => 
                    {
                        Units[numactual].CurveUnit.TranslateByValue (Target, v);
                        currentTime = v;
                    })
                .setOnComplete (() => 
                    {
                        // Carries the overshoot into the next unit as its start value: with
                        // deltaTime 0.02, a 2 s curve and a last value of 1.0, the next tween
                        // starts at 0.01.
                        float startOffset = Time.deltaTime/Units[numactual].CurveUnit.Time + currentTime - 1.0f;
                        // Do Particles?
                        if (Units[numactual].CurveUnit.ParticlesOnEnd != null) {
                            // End particles are placed at Target and parented to it, so they move
                            // with it.
                            GameObject g = MonoBehaviour.Instantiate (Units[numactual].CurveUnit.ParticlesOnEnd);
                            g.transform.position = Target.position;
                            g.transform.SetParent (Target);
                        }
                        // A true result while the chain is still playing advances to the next
                        // unit; otherwise the unit's OnEnd decides how the chain finishes.
                        bool r = Units[numactual].CurveUnit.EndAction ();
                        if (r && IsPlaying) {
                            num++;
                            StartTween (num, startOffset);
                        }
                        else 
                        {
                            Curve.CurveArrayEnd end = Units[numactual].CurveUnit.OnEnd;
                            if (end == Curve.CurveArrayEnd.Destroy) 
                            {
                                // Returns Target to its pool or destroys it through ObjectMaster,
                                // then removes this chain from AnimMaster.
                                ObjectMaster.Destroy (Target.gameObject);
                                AnimMaster.DestroyChain (this);
                            }
                            // The completion callback fires for Stop and for None,
                            // but not after Destroy or other end modes.
                            if (end == Curve.CurveArrayEnd.Stop || end == Curve.CurveArrayEnd.None) 
                            {
                                if (CompleteAction != null) {
                                    CompleteAction.Invoke ();
                                }
                            }

                            IsPlaying = false;
                        }
                    });

            // Start particles are only placed at Target's position, not parented to it.
            if (Units[numactual].CurveUnit.ParticlesOnStart != null) {
                GameObject g = MonoBehaviour.Instantiate (Units[numactual].CurveUnit.ParticlesOnStart);
                g.transform.position = Target.position;
            }
        }

        public void StopChain () 
        {
            // Cleared before cancelling so that, if the completion handler still runs, its
            // IsPlaying check keeps it from starting the next unit.
            IsPlaying = false;
            TweenCurrent.cancel (Target.gameObject);
        }

        public void OnComplete (System.Action a)
        {
            CompleteAction = a;
        }

        [System.Serializable]
        public class ChainUnit 
        {
            public TweenCurveUnit CurveUnit;
            public Tin.Editor.Tick.String FindCurveByName;
            public TweenOverrides Overrides;
            public ChainUnit (TweenCurveUnit u) 
            {
                CurveUnit = u;
                Overrides = new TweenOverrides (0);
            }
            public ChainUnit (string t)
            {
                // CurveUnit is left unset, so Chain or InitialiseUnit looks the curve up by this
                // name.
                FindCurveByName = new Editor.Tick.String (t, true);
                Overrides = new TweenOverrides (0);
            }
            /// <summary>
            /// Overrides is a struct, so the new unit gets its own copy of the override values.
            /// </summary>
            public ChainUnit (ChainUnit old) 
            {
                CurveUnit = old.CurveUnit;
                Overrides = old.Overrides;
                FindCurveByName = old.FindCurveByName;
            }
            public void GetArgs (Dictionary<string, object> args) 
            {
                Overrides.GetArgs (args);
            }
        }

        public void AddMessage(string msg)
        {
            PlayOnMessages.Add(msg);
        }

    }

    /// <summary>
    /// Optional replacements for a curve unit's settings; each tick is applied only when active,
    /// and _OnEnd only when it is not None.
    /// </summary>
    [System.Serializable]
    public struct TweenOverrides 
    {
        public Editor.Tick.Float _Time;
        public Editor.Tick.Float _Magnitude;
        public Editor.Tick.Int _PathPoints;
        public Shape.Curve.CurveArrayEnd _OnEnd;


        public TweenOverrides (int i) 
        {
            _Time = new Editor.Tick.Float (0.0f, false);
            _Magnitude = new Editor.Tick.Float (0.0f, false);
            _PathPoints = new Editor.Tick.Int (0, false);
            _OnEnd = Curve.CurveArrayEnd.None;
        }

        /// <summary>
        /// Reads the keys time, magnitude, pathpoints and onend, each marking its tick active.
        /// Values must be boxed as exactly float, int and string, since unboxing to another type
        /// throws InvalidCastException. A null dictionary leaves everything unchanged.
        /// </summary>
        public void GetArgs (Dictionary<string, object> args)
        {
            if (args == null) {
                return;
            }
            object temp = null;
            if (args.TryGetValue ("time", out temp)) {
                _Time = new Editor.Tick.Float ((float)temp, true);
            }
            if (args.TryGetValue ("magnitude", out temp)) {
                _Magnitude = new Editor.Tick.Float ((float)temp, true);
            }            
            if (args.TryGetValue ("pathpoints", out temp)) {
                _PathPoints = new Editor.Tick.Int ((int)temp, true);
            }
            if (args.TryGetValue ("onend", out temp)) 
            {
                switch ((string)temp) 
                {
                    case "loop":
                        _OnEnd = Shape.Curve.CurveArrayEnd.Loop;
                        break;
                    case "reverse":
                        _OnEnd = Shape.Curve.CurveArrayEnd.Reverse;
                        break;
                    case "stop":
                        _OnEnd = Shape.Curve.CurveArrayEnd.Stop;
                        break;
                    case "clamp":
                        _OnEnd = Shape.Curve.CurveArrayEnd.Clamp;
                        break;
                    case "grow":
                        _OnEnd = Shape.Curve.CurveArrayEnd.Grow;
                        break;
                    case "pingpong":
                        _OnEnd = Shape.Curve.CurveArrayEnd.PingPong;
                        break;
                    default:
                        // An unknown onend string becomes None, which ApplyOverrides treats as
                        // keeping the unit's own end mode.
                        _OnEnd = Shape.Curve.CurveArrayEnd.None;
                        break;
                }
            }
        }
    
        /// <summary>
        /// Magnitude and PathPoints are written to the position, rotation and scale curves alike.
        /// </summary>
        public void ApplyOverrides (ref TweenCurveUnit u) 
        {
            if (_Time.Active) {
                u.Time = _Time.Value;
            }
            if (_Magnitude.Active) {
                u.Position.Magnitude = _Magnitude.Value;
                u.Rotation.Magnitude = _Magnitude.Value;
                u.Scale.Magnitude = _Magnitude.Value;
            }
            if (_PathPoints.Active) {
                u.Position.PathPoints = _PathPoints.Value;
                u.Rotation.PathPoints = _PathPoints.Value;
                u.Scale.PathPoints = _PathPoints.Value;
            }
            if (_OnEnd != Curve.CurveArrayEnd.None) 
            {
                u.OnEnd = _OnEnd;
            }
        }

    }
}
