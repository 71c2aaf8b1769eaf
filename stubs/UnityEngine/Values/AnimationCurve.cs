// Stands in for UnityEngine.AnimationCurve: keys kept sorted by time, Hermite evaluation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        List<Keyframe> m_Keys = new List<Keyframe>();

        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve()
        {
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

        // Returns -1 when a key already sits at that time.
        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < m_Keys.Count && m_Keys[index].time < key.time) index++;
            if (index < m_Keys.Count && m_Keys[index].time == key.time) return -1;
            m_Keys.Insert(index, key);
            return index;
        }

        // The new key gets smooth tangents from its neighbours.
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index != -1) SmoothSlope(index);
            return index;
        }

        public int MoveKey(int index, Keyframe key)
        {
            m_Keys.RemoveAt(index);
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time <= key.time) i++;
            m_Keys.Insert(i, key);
            return i;
        }

        public void RemoveKey(int index)
        {
            m_Keys.RemoveAt(index);
        }

        void SmoothSlope(int index)
        {
            if (m_Keys.Count < 2) return;
            Keyframe key = m_Keys[index];
            float m;
            if (index == 0)
            {
                m = Slope(key, m_Keys[1]);
            }
            else if (index == m_Keys.Count - 1)
            {
                m = Slope(m_Keys[index - 1], key);
            }
            else
            {
                m = 0.5f * Slope(m_Keys[index - 1], key) + 0.5f * Slope(key, m_Keys[index + 1]);
            }
            key.inTangent = m;
            key.outTangent = m;
            m_Keys[index] = key;
        }

        static float Slope(Keyframe a, Keyframe b)
        {
            float dx = b.time - a.time;
            if (Math.Abs(dx) <= 0.0001f) return 0f;
            return (b.value - a.value) / dx;
        }

        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0) return 0f;
            if (count == 1) return m_Keys[0].value;

            float begin = m_Keys[0].time;
            float end = m_Keys[count - 1].time;
            if (time < begin)
            {
                if (!WrapTime(preWrapMode, begin, end, ref time)) return m_Keys[0].value;
            }
            else if (time > end)
            {
                if (!WrapTime(postWrapMode, begin, end, ref time)) return m_Keys[count - 1].value;
            }

            int i = 0;
            while (i < count - 2 && time >= m_Keys[i + 1].time) i++;
            return Interpolate(time, m_Keys[i], m_Keys[i + 1]);
        }

        static bool WrapTime(WrapMode mode, float begin, float end, ref float time)
        {
            float range = end - begin;
            if (range <= 0f) return false;
            if (mode == WrapMode.Loop)
            {
                time = begin + Mathf.Repeat(time - begin, range);
                return true;
            }
            if (mode == WrapMode.PingPong)
            {
                time = begin + Mathf.PingPong(time - begin, range);
                return true;
            }
            return false;
        }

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
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return Linear(timeStart, value, timeEnd, value);
        }
    }
}
