/*
 * Holds position, rotation and scale CurveArrays that share one duration and one end mode. On the
 * first application to a Transform, its local position, rotation and scale are captured into the
 * Initial fields unless those are already Active. Each sample then writes base times Magnitude
 * plus the curve value back to the Transform. The copy constructors push the chosen end mode into
 * all three curves so they finish alike.
 */
using System;
using UnityEngine;
using Tin.Editor.Tick;
using Tin.Shape.Curve;

namespace Tin.Shape {
    public class TweenCurveUnit : ScriptableObject

    {
        public bool debug = false;

        public String Name;
        /// <summary>
        /// Passed as the duration to FollowCurve and AutoCurve.
        /// </summary>
        public float Time;
        public CurveArrayEnd OnEnd;

        [Header("Curve Fields")]
        public CurveArray Position;
        public CurveArray Rotation;
        public CurveArray Scale;
        [Header("Overriding Transform Values")]
        public Vector InitialPosition;
        public Vector InitialRotation;
        public Vector InitialScale;
        [Header("Particles")]
        public GameObject ParticlesOnStart;
        public GameObject ParticlesOnEnd;
        public TweenCurveSingle Single;

        public TweenCurveUnit() {
            Init();
        }
        public TweenCurveUnit(TweenCurve o, CurveArrayEnd e = CurveArrayEnd.None)
        {
            Name = o.Name;
            Time = o.Time;
            OnEnd = o.OnEnd;
            // The optional e replaces the copied end mode only when it is not None.
            if(e != CurveArrayEnd.None) OnEnd = e;
            Position = new CurveArray(o.Position);
            Rotation = new CurveArray(o.Rotation);
            Scale = new CurveArray(o.Scale);
            Position.OnEnd = OnEnd;
            Rotation.OnEnd = OnEnd;
            Scale.OnEnd = OnEnd;
        }
        /// <summary>
        /// Unlike the TweenCurve copy, this also copies debug, the captured base values and the
        /// particle objects.
        /// </summary>
        public TweenCurveUnit(TweenCurveUnit o, CurveArrayEnd e = CurveArrayEnd.None) {
            Name = o.Name;
            Time = o.Time;
            debug = o.debug;
            OnEnd = o.OnEnd;
            if(e != CurveArrayEnd.None) OnEnd = e;
            Position = new CurveArray(o.Position);
            Rotation = new CurveArray(o.Rotation);
            Scale = new CurveArray(o.Scale);
            Position.OnEnd = OnEnd;
            Rotation.OnEnd = OnEnd;
            Scale.OnEnd = OnEnd;
            InitialPosition = o.InitialPosition;
            InitialRotation = o.InitialRotation;
            InitialScale = o.InitialScale;
            ParticlesOnStart = o.ParticlesOnStart;
            ParticlesOnEnd = o.ParticlesOnEnd;
        }

        /// <summary>
        /// Builds a unit whose only set field is Time; the default constructor still gives it three
        /// fresh curves of size 3.
        /// </summary>
        public static TweenCurveUnit Delay(float d) {
            return new TweenCurveUnit() { Time=d};
        }

        /// <summary>
        /// Only the Position curve is checked.
        /// </summary>
        public bool Exists() {
            return Position._curve.Length != 0;
        }

        public void Init () {
            Position = new CurveArray(3);
            Rotation = new CurveArray(3);
            Scale = new CurveArray(3);
        }

        public void Reset()
        {
            Rotation.Reset();
            Scale.Reset();
            Position.Reset();
            
        }
        public bool EndAction() {

            // The && chain short-circuits: if Rotation.EndAction returns false, Scale and Position
            // are not called this time.
            return Rotation.EndAction() && Scale.EndAction() && Position.EndAction();
        }

        /// <summary>
        /// Once the base values are captured, Active keeps them, so later calls sample relative to
        /// the first captured pose even if the transform has moved since. The position base is
        /// scaled by Position.Magnitude and the rotation base by Rotation.Magnitude before the
        /// curve sample at v is added.
        /// </summary>
        public void TranslateByValue(Transform t, float v) {
            if(t != null){
                if(!InitialPosition.Active)
                    InitialPosition = new Vector(t.localPosition, true);
                if(!InitialRotation.Active)
                    InitialRotation = new Vector(t.localRotation.eulerAngles, true);
                if(!InitialScale.Active)
                    InitialScale = new Vector(t.localScale, true);
            }
            t.localPosition = InitialPosition.Value * Position.Magnitude + Position.FollowCurve(v, Time);
            t.localRotation = Quaternion.Euler(InitialRotation.Value * Rotation.Magnitude + Rotation.FollowCurve(v, Time));
        }

        /// <summary>
        /// Only rotation is written, using the unscaled base rotation plus AutoCurve over Time.
        /// </summary>
        public void AutoTranslate(Transform t) {
            if(t != null){
                if(!InitialPosition.Active)
                    InitialPosition = new Vector(t.localPosition, true);
                if(!InitialRotation.Active)
                    InitialRotation = new Vector(t.localRotation.eulerAngles, true);
                if(!InitialScale.Active)
                    InitialScale = new Vector(t.localScale, true);
            }
            t.localRotation = Quaternion.Euler(InitialRotation.Value + Rotation.AutoCurve(Time));
        }
    }
}
