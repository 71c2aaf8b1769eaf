using System;
using UnityEngine;

namespace Tin.Shape.Curve
{
    /// <summary>
    /// The values a curve may take over time, between Min and Max: Single follows Min alone,
    /// Field picks anywhere between the two, ExclusionField picks one of the two edges. New fields
    /// run 0 to 1 over one second.
    /// </summary>
    [Serializable]
    public class CurveField
    {
        public CurveFieldType Type;
        public AnimationCurve Min;
        public AnimationCurve Max;

        public CurveField(CurveFieldType type)
        {
            Type = type;
            Min = AnimationCurve.Linear(0, 0, 1, 1);
            Max = AnimationCurve.Linear(0, 0, 1, 1);
        }

        public CurveField(CurveField o)
        {
            Type = o.Type;
            Min = new AnimationCurve(o.Min.keys);
            Max = new AnimationCurve(o.Max.keys);
        }

        /// <summary>
        /// The time of the last key of either edge.
        /// </summary>
        public float EndTime
        {
            get
            {
                float end = 0;
                if (Min.length > 0) end = Mathf.Max(end, Min[Min.length - 1].time);
                if (Max.length > 0) end = Mathf.Max(end, Max[Max.length - 1].time);
                return end;
            }
        }

        public void Reverse()
        {
            Min = Min.Reverse();
            Max = Max.Reverse();
        }

        public float GetRandomValue(float time)
        {
            float a = Min.Evaluate(time);
            if (Type == CurveFieldType.Single)
                return a;

            float b = Max.Evaluate(time);
            if (Type == CurveFieldType.ExclusionField)
                return UnityEngine.Random.value < 0.5f ? a : b;
            return UnityEngine.Random.Range(a, b);
        }

        /// <summary>
        /// A curve through keys evenly spaced over the field's time, each at a value picked from
        /// the field, joined by straight lines; end gets the last key's time.
        /// </summary>
        public AnimationCurve GenerateCurve(ref float end, int keys = 3)
        {
            return Generate(ref end, keys, null);
        }

        /// <summary>
        /// As GenerateCurve, but the first key takes the value of initial.
        /// </summary>
        public AnimationCurve GenerateCurveWithInitialKey(ref float end, Keyframe initial, int keys = 3)
        {
            return Generate(ref end, keys, initial.value);
        }

        AnimationCurve Generate(ref float end, int keys, float? first)
        {
            keys = Mathf.Max(keys, 2);
            end = EndTime;

            float[] times = new float[keys];
            float[] values = new float[keys];
            for (int i = 0; i < keys; i++)
            {
                times[i] = end * i / (keys - 1);
                values[i] = GetRandomValue(times[i]);
            }
            if (first.HasValue) values[0] = first.Value;

            Keyframe[] frames = new Keyframe[keys];
            for (int i = 0; i < keys; i++)
            {
                float inSlope = i > 0 ? Slope(times[i - 1], values[i - 1], times[i], values[i]) : 0;
                float outSlope = i < keys - 1 ? Slope(times[i], values[i], times[i + 1], values[i + 1]) : 0;
                frames[i] = new Keyframe(times[i], values[i], i > 0 ? inSlope : outSlope, i < keys - 1 ? outSlope : inSlope);
            }
            return new AnimationCurve(frames);
        }

        static float Slope(float t0, float v0, float t1, float v1)
        {
            return t1 > t0 ? (v1 - v0) / (t1 - t0) : 0;
        }
    }
}
