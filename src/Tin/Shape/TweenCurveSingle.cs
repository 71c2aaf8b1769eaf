/*
 * Wraps a single CurveArray, copied from the Position curve of a TweenCurve or TweenCurveUnit or
 * from another single. The end mode can be overridden on copy. Each sampling method first calls
 * Field.EndAction when the field is not yet initialised, then samples FollowCurve with a duration
 * of 1.
 */
using UnityEngine;
using Tin.Shape.Curve;

namespace Tin.Shape {
    public class TweenCurveSingle : ScriptableObject

    {
        public CurveArray Field;

        public TweenCurveSingle() {
            Init();
        }
        /// <summary>
        /// The optional e replaces the copied end mode only when it is not None.
        /// </summary>
        public TweenCurveSingle(TweenCurve o, CurveArrayEnd e = CurveArrayEnd.None)
        {
            Field = new CurveArray(o.Position);
            Field.OnEnd = o.OnEnd;
            if(e != CurveArrayEnd.None) Field.OnEnd = e;
        }
        public TweenCurveSingle(TweenCurveSingle o, CurveArrayEnd e = CurveArrayEnd.None)
        {
            Field = new CurveArray(o.Field);
            if(e != CurveArrayEnd.None) Field.OnEnd = e;
        }
        public TweenCurveSingle(TweenCurveUnit o, CurveArrayEnd e = CurveArrayEnd.None)
        {
            Field = new CurveArray(o.Position);
            Field.OnEnd = o.OnEnd;
            if(e != CurveArrayEnd.None) Field.OnEnd = e;
        }

        /// <summary>
        /// True when the underlying curve array holds at least one element.
        /// </summary>
        public bool Exists() {
            return Field._curve.Length != 0;
        }

        public void Init () {
            Field = new CurveArray(3);
        }

        public void Reset()
        {
            Field.Reset();
            
        }
        public bool EndAction() {

            return Field.EndAction();
        }

        public Vector3 TranslateByValue(Transform t, float v)
        {
            if(!Field.initialised)
                Field.EndAction();
            // The Transform argument is not read; the result comes from the curve alone.
            return Field.FollowCurve(v, 1f);
        }
        public Vector3 TranslateByValue(float v) {
            if(!Field.initialised)
                Field.EndAction();
            return Field.FollowCurve(v, 1f);
        }
        public float TranslateFloat(float v)
        {
            if(!Field.initialised)
                Field.EndAction();
            // Uses only the x component of the sampled vector.
            return Field.FollowCurve(v, 1f).x;
        }
    }
}
