/*
 * Holds one CurveField per axis, three by default, turns them into AnimationCurves with
 * GenerateCurve, and samples those as a Vector3 scaled by Magnitude. FollowCurve samples at a time
 * the caller gives. AutoCurve advances its own Lifetime on each call and samples at Lifetime /
 * Deathtime. Both create the curves lazily on first use, and both set the end time from their
 * argument. EndAction uses OnEnd to decide how playback continues after the end: it rebuilds,
 * reverses, clamps or extends, working on the shared curve, time, direction and final-keyframe
 * state.
 */
using System.Linq;

using UnityEngine;

namespace Tin.Shape.Curve
{
  /// <summary>
  /// An array of CurveFields.
  /// </summary>
  [System.Serializable]
  public class CurveArray
  {
    private AnimationCurve[] _generatedcurves;

    public CurveField[] _curve = new CurveField[3];
    public int Length = 3;

    public float Magnitude = 1;
    public float Lifetime; 
    private float Lifetime_actual;
    private float endtime;
    private float endtime_actual;
    public int PathPoints = 3;

    public bool initialised = false;
    public CurveArrayEnd OnEnd = CurveArrayEnd.Stop;
    private int lifetime_velocity = 1;
    public bool GenerateFromFinalPoint = true;

    private Keyframe[] final_point = new Keyframe[3];

    public CurveArray(int num)
    {
      Enable(num);
    }

    /// <summary>
    /// Only the fields, Magnitude, OnEnd and PathPoints are copied. The copy has no generated
    /// curves or timing, so it builds its own curves on first sample.
    /// </summary>
    public CurveArray(CurveArray o)
    {
      this._curve = new CurveField[o._curve.Length];
      this.Magnitude = o.Magnitude;
      this.OnEnd = o.OnEnd;
      this.PathPoints = o.PathPoints;

      for (int i = 0; i < _curve.Length; i++)
      {
        this._curve[i] = new CurveField(o._curve[i]);
      }
    }

    public CurveField this[int i]
    {
      get { return _curve[i]; }
    }

    public AnimationCurve[] GeneratedCurves
    {
      get { return _generatedcurves; }
    }

    public float Deathtime
    {
      get { return this.endtime; }
    }

    /// <summary>
    /// Replaces every field with a new Field-type CurveField and keeps Length in step with the
    /// array.
    /// </summary>
    public void Enable(int num = 3)
    {
      _curve = new CurveField[num];

      for (int i = 0; i < _curve.Length; i++)
        _curve[i] = new CurveField(CurveFieldType.Field);

      this.Length = _curve.Length;
    }

    /// <summary>
    /// Clears the time and the generated curves, so the next FollowCurve or AutoCurve call rebuilds
    /// them.
    /// </summary>
    public void Reset()
    {
      this.Lifetime_actual = 0;
      this.Lifetime = 0;
      _generatedcurves = null;
    }

    public void Reverse()
    {
      for (int i = 0; i < _curve.Length; i++)
      {
        _curve[i].Reverse();
      }
    }

    public Vector3 FollowCurve(float time, float dtime = 1)
    {
      endtime_actual = dtime;

      if (_generatedcurves == null || _generatedcurves.Length == 0)
      {
        _generatedcurves = GenerateCurve(ref endtime, PathPoints);
        // GenerateCurve raises endtime to the longest key time, but that result is overwritten
        // here, so Deathtime equals the argument passed in.
        endtime = endtime_actual;
      }

      // Time moves forward or backward, depending on lifetime_velocity, even in FollowCurve, which
      // does not use it for sampling.
      Lifetime = Lifetime_actual += lifetime_velocity * Time.deltaTime;

      // An empty field array produces no curves, and then the result is zero.
      if (_generatedcurves.Length == 0) return Vector3.zero;

      return new Vector3(_generatedcurves[0].Evaluate(time), _generatedcurves[1].Evaluate(time), _generatedcurves[2].Evaluate(time)) * Magnitude;

    }

    public Vector3 AutoCurve(float t)
    {
      endtime_actual = t;

      if (_generatedcurves == null || _generatedcurves.Length == 0)
      {
        _generatedcurves = GenerateCurve(ref endtime, PathPoints);
        endtime = endtime_actual;
      }

      Lifetime = Lifetime_actual += lifetime_velocity * Time.deltaTime;

      if (_generatedcurves.Length == 0) return Vector3.zero;

      // The time is normalised: after AutoCurve(2), a Lifetime of 0.5 samples each curve at 0.25.
      return new Vector3(_generatedcurves[0].Evaluate(Lifetime / Deathtime), _generatedcurves[1].Evaluate(Lifetime / Deathtime), _generatedcurves[2].Evaluate(Lifetime / Deathtime)) * Magnitude;
    }

    /// <summary>
    /// Record where we are.
    /// </summary>
    public void GetFinalKeyframes()
    {
      // Keeps the last key of each generated curve, so the next GenerateCurve can start from it.
      // When nothing has been generated, the array is left empty, and GenerateCurve falls back to
      // plain generation.
      if (_generatedcurves != null)
      {
        final_point = new Keyframe[_generatedcurves.Length];
        for (int i = 0; i < _generatedcurves.Length; i++)
        {
          final_point[i] = _generatedcurves[i].keys[_generatedcurves[i].keys.Length - 1];
        }
      }
      else
      {
        final_point = new Keyframe[0];
      }
    }

    /// <summary>
    /// Do something when this curve enters the Final() state.
    /// </summary>
    public bool EndAction()
    {
      initialised = true;

      switch (OnEnd)
      {
        case Shape.Curve.CurveArrayEnd.PingPong:
          // On the first end, the direction reverses and time runs back. On the next end, it runs
          // forward again, rebuilds the curves from the final keys and restarts the time.
          if (lifetime_velocity == 1)
          {
            this.lifetime_velocity = -1;
            return false;
          }
          else
          {
            this.lifetime_velocity = 1;
            endtime = endtime_actual;
            GetFinalKeyframes();
            _generatedcurves = GenerateCurve(ref endtime, PathPoints);
            Lifetime_actual = 0;
            return true;
          }

        case Shape.Curve.CurveArrayEnd.Loop:
          endtime = endtime_actual;
          GetFinalKeyframes();
          _generatedcurves = GenerateCurve(ref endtime, PathPoints);
          Lifetime_actual = 0;
          return true;

        // The existing curves are reversed in place and are not rebuilt.
        case Shape.Curve.CurveArrayEnd.Reverse:
          endtime = endtime_actual;
          for (int i = 0; i < _generatedcurves.Length; i++)
          {
            _generatedcurves[i] = _generatedcurves[i].Reverse();
          }
          Lifetime_actual = 0;
          return false;

        case Shape.Curve.CurveArrayEnd.Clamp:
          Lifetime_actual = endtime;
          return true;

        // Generation from the final point is turned off before rebuilding. Because GenerateCurve
        // takes the maximum, endtime can only grow here.
        case Shape.Curve.CurveArrayEnd.Stop:
          GenerateFromFinalPoint = false;
          Lifetime_actual = endtime;
          _generatedcurves = GenerateCurve(ref endtime, PathPoints);
          return false;

        case Shape.Curve.CurveArrayEnd.Grow:
          // The duration is extended by one more span: with an end time of 2, Deathtime becomes 4,
          // so a Lifetime of 2 now samples at 0.5 instead of 1.
          endtime += endtime_actual;
          return false;

        case Shape.Curve.CurveArrayEnd.Destroy:
          Lifetime_actual = endtime;
          return false;
      }

      // Any OnEnd value not listed above returns true.
      return true;
    }

    /// <summary>
    /// Ignore curves, but get a value relative to the velocity magnitude for this time.
    /// </summary>
    public Vector3 GetRandomValue(float time)
    {
      // Reads the first three fields directly, so the array needs at least three entries.
      Vector3 v = new Vector3(_curve[0].GetRandomValue(time), _curve[1].GetRandomValue(time), _curve[2].GetRandomValue(time));

      v *= Magnitude;

      return v;
    }

    /// <summary>
    /// Create the animator curve AND get the largest end position.
    /// </summary>
    public AnimationCurve[] GenerateCurve(ref float end, int keys = 3)
    {
      AnimationCurve[] ret = new AnimationCurve[_curve.Length];

      for (int i = 0; i < _curve.Length; i++)
      {
        float t = 0f;

        // Until GetFinalKeyframes runs, final_point holds three default Keyframes, so the first
        // generation starts from those.
        if (GenerateFromFinalPoint && i < final_point.Length)
          ret[i] = _curve[i].GenerateCurveWithInitialKey(ref t, final_point[i], keys);
        else
          ret[i] = _curve[i].GenerateCurve(ref t, keys);

        // The end time is the largest of the incoming value and every field's end time: from 1
        // with times 0.8, 1.5 and 1.2, it becomes 1.5.
        end = Mathf.Max(end, t);
      }

      return ret;
    }
  }

}
