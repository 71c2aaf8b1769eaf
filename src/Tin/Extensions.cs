using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Mercury;

namespace Tin
{
    public static class Extensions
    {
        // ---- COROUTINES ---- //

        public static Coroutine DoAfterSeconds(this MonoBehaviour m, float seconds, Action a)
        {
            return m.StartCoroutine(AfterSeconds(seconds, a));
        }

        static IEnumerator AfterSeconds(float seconds, Action a)
        {
            yield return new WaitForSeconds(seconds);
            a();
        }

        /// <summary>
        /// Calls step every frame with the fraction of duration gone, ending with exactly 1.
        /// </summary>
        public static Coroutine DoOverTime(this MonoBehaviour m, float duration, Action<float> step)
        {
            return m.StartCoroutine(OverTime(duration, step));
        }

        static IEnumerator OverTime(float duration, Action<float> step)
        {
            float t = 0;
            while (t < duration)
            {
                step(t / duration);
                yield return null;
                t += Time.deltaTime;
            }
            step(1f);
        }

        /// <summary>
        /// Checks once a frame, starting this frame; waiting is called on each frame the check fails.
        /// </summary>
        public static Coroutine DoWhenTrue(this MonoBehaviour m, Func<bool> condition, Action a, Action waiting = null)
        {
            return m.StartCoroutine(WhenTrue(condition, a, waiting));
        }

        static IEnumerator WhenTrue(Func<bool> condition, Action a, Action waiting)
        {
            while (!condition())
            {
                if (waiting != null) waiting();
                yield return null;
            }
            a();
        }

        /// <summary>
        /// Ends on the first tap or click, or when the seconds run out.
        /// </summary>
        public static IEnumerator WaitForInput(float seconds)
        {
            float t = 0;
            yield return null;
            while (t < seconds)
            {
                if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
                    yield break;
                yield return null;
                t += Time.deltaTime;
            }
        }

        /// <summary>
        /// How many routines of one group are still running.
        /// </summary>
        public class RunInfo
        {
            public int count;
        }

        /// <summary>
        /// Runs the routine on the singleton host and counts it in its group until it ends. The
        /// counts live on the host, so they go with the routines when it is destroyed.
        /// </summary>
        public static RunInfo ParallelCoroutine(IEnumerator routine, string group)
        {
            TinSingletonManager host = TinSingletonManager.instance;
            RunInfo info;
            if (!host.groups.TryGetValue(group, out info))
            {
                info = new RunInfo();
                host.groups[group] = info;
            }
            info.count++;
            host.StartCoroutine(Counted(routine, info));
            return info;
        }

        static IEnumerator Counted(IEnumerator routine, RunInfo info)
        {
            yield return routine;
            info.count--;
        }

        // ---- PARSING ---- //

        public static int ParseInt(this object o)
        {
            return MercuryFilter.ParseInt(o);
        }

        /// <summary>
        /// Also resolves <item> tags and [maths] in the text.
        /// </summary>
        public static int MercuryParseInt(this object o)
        {
            return MercuryFilter.IntFromWorldValue(o);
        }

        public static float ParseFloat(this object o)
        {
            if (o == null) return 0;
            if (o is float) return (float)o;
            if (o is double) return (float)(double)o;
            if (o is int) return (int)o;

            float f;
            if (!float.TryParse(o.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out f))
                return 0;
            return f;
        }

        public static Hashtable ParseHash(this object o)
        {
            return MercuryFilter.ParseHash(o);
        }

        public static Dictionary<string, object> ToDict(this Hashtable h)
        {
            if (h == null) return null;

            Dictionary<string, object> d = new Dictionary<string, object>();
            foreach (DictionaryEntry e in h)
                d[e.Key.ToString()] = e.Value;
            return d;
        }

        public static string toJson(this Hashtable h)
        {
            return BBJSONParser.JsonEncode(h);
        }

        public static string ReplaceValues(this string raw, Hashtable args)
        {
            return MercuryFilter.ReplaceValues(raw, args);
        }

        public static Hashtable ReplaceValues(this Hashtable raw, Hashtable args)
        {
            return MercuryFilter.ReplaceValues(raw, args);
        }

        public static ArrayList ReplaceValues(this ArrayList raw, Hashtable args)
        {
            return MercuryFilter.ReplaceValues(raw, args);
        }

        public static int evaluateString(this string raw, Hashtable args)
        {
            return MercuryFilter.evaluateString(raw, args);
        }

        // ---- STRINGS ---- //

        public static string RemoveImageSuffixes(this string s)
        {
            return s.Replace(".png", string.Empty).Replace(".jpg", string.Empty).Replace(".jpeg", string.Empty);
        }

        public static string Bold(this string s)
        {
            return "<b>" + s + "</b>";
        }

        public static void Log(this string s)
        {
            TIN.Log(s);
        }

        // ---- OBJECTS ---- //

        /// <summary>
        /// Back to its pool when it has one, destroyed otherwise.
        /// </summary>
        public static void PoolDestroy(this GameObject g)
        {
            ObjectMaster.Destroy(g);
        }

        public static void PoolDestroy(this Component c)
        {
            ObjectMaster.Destroy(c.gameObject);
        }

        // ---- UI ---- //

        /// <summary>
        /// Jumps to the colour, then fades back to the one it had over the duration.
        /// </summary>
        public static void ColorPulse(this TextMeshProUGUI t, Color c, float duration)
        {
            Color start = t.color;
            t.color = c;
            t.DoOverTime(duration, x => t.color = Color.Lerp(c, start, x));
        }

        /// <summary>
        /// Jumps to the scale, then shrinks back to the one it had over the duration.
        /// </summary>
        public static void SizePulse(this TextMeshProUGUI t, Vector3 size, float duration)
        {
            Vector3 start = t.transform.localScale;
            t.transform.localScale = size;
            t.DoOverTime(duration, x => t.transform.localScale = Vector3.Lerp(size, start, x));
        }

        public static void TinCrossFade(this Graphic g, float alpha, float duration)
        {
            g.CrossFadeAlpha(alpha, duration, true);
        }

        public static void SetAlpha(this Graphic g, float alpha)
        {
            Color c = g.color;
            c.a = alpha;
            g.color = c;
        }

        public static void SetAlpha(this TMP_Text t, float alpha)
        {
            t.alpha = alpha;
        }

        /// <summary>
        /// Moves the anchors and anchored position the fraction t of the way to target's.
        /// </summary>
        public static RectTransform Lerp(this RectTransform r, RectTransform target, float t)
        {
            r.anchorMin = Vector2.Lerp(r.anchorMin, target.anchorMin, t);
            r.anchorMax = Vector2.Lerp(r.anchorMax, target.anchorMax, t);
            r.anchoredPosition = Vector2.Lerp(r.anchoredPosition, target.anchoredPosition, t);
            return r;
        }

        // ---- GEOMETRY ---- //
        // Rect corners as GUI space names them: the top is yMin.

        public static Vector2 GetTopLeft(this Rect r)
        {
            return new Vector2(r.xMin, r.yMin);
        }

        public static Vector2 GetTopRight(this Rect r)
        {
            return new Vector2(r.xMax, r.yMin);
        }

        public static Vector2 GetBottomLeft(this Rect r)
        {
            return new Vector2(r.xMin, r.yMax);
        }

        public static Vector2 GetBottomRight(this Rect r)
        {
            return new Vector2(r.xMax, r.yMax);
        }

        /// <summary>
        /// The same curve played backwards over the same time span.
        /// </summary>
        public static AnimationCurve Reverse(this AnimationCurve c)
        {
            Keyframe[] keys = c.keys;
            if (keys.Length == 0) return new AnimationCurve();

            float start = keys[0].time;
            float end = keys[keys.Length - 1].time;
            Keyframe[] reversed = new Keyframe[keys.Length];
            for (int i = 0; i < keys.Length; i++)
            {
                Keyframe k = keys[keys.Length - 1 - i];
                reversed[i] = new Keyframe(start + end - k.time, k.value, -k.outTangent, -k.inTangent);
            }
            return new AnimationCurve(reversed);
        }
    }
}
