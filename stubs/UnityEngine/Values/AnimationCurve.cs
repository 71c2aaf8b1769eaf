// Stands in for UnityEngine.AnimationCurve: keys kept sorted by time, Hermite evaluation, clamped outside the keys.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set
            {
                // OrderBy is stable, so keys at equal times keep their order.
                m_Keys = new List<Keyframe>((value ?? new Keyframe[0]).OrderBy(k => k.time));
            }
        }

        public Keyframe this[int index]
        {
            get { return m_Keys[index]; }
        }

        public int length
        {
            get { return m_Keys.Count; }
        }

        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[count - 1].time) return m_Keys[count - 1].value;

            int i = 0;
            while (i < count - 2 && time >= m_Keys[i + 1].time) i++;
            return Interpolate(time, m_Keys[i], m_Keys[i + 1]);
        }

        /// <summary>
        /// Unity evaluates weighted keys as Bézier segments, but keys here carry no weights, so
        /// each segment is always a plain cubic Hermite.
        /// </summary>
        static float Interpolate(float time, Keyframe lhs, Keyframe rhs)
        {
            if (float.IsInfinity(lhs.outTangent) || float.IsInfinity(rhs.inTangent)) return lhs.value;

            float dx = rhs.time - lhs.time;
            float t = 0f, m0 = 0f, m1 = 0f;
            if (dx != 0f)
            {
                t = (time - lhs.time) / dx;
                m0 = lhs.outTangent * dx;
                m1 = rhs.inTangent * dx;
            }

            float t2 = t * t;
            float t3 = t2 * t;
            float a = 2f * t3 - 3f * t2 + 1f;
            float b = t3 - 2f * t2 + t;
            float c = t3 - t2;
            float d = -2f * t3 + 3f * t2;
            return a * lhs.value + b * m0 + c * m1 + d * rhs.value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
    }
}
