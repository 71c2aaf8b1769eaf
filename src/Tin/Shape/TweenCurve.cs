/*
 * Stores a named tween as three curve arrays plus a time and an end mode, and writes curve results
 * into a Transform's local rotation and scale. The copy constructor builds new CurveArray
 * instances from the source's arrays and gives all three the same end mode.
 */
using UnityEngine;
using Tin.Shape.Curve;

namespace Tin.Shape
{
[System.Serializable]
public class TweenCurve
{
    public string Name;
    
    public float Time;
    public CurveArrayEnd OnEnd;
    
    public CurveArray Position;
    public CurveArray Rotation;
    public CurveArray Scale;
    
    public TweenCurve()
    {
        Init();
    }
    
    public TweenCurve(TweenCurve o, CurveArrayEnd e = CurveArrayEnd.None)
    {
        Name = o.Name;
        
        Time = o.Time;
        OnEnd = o.OnEnd;
        // A None argument keeps the source's OnEnd; any other value replaces it.
        if(e != CurveArrayEnd.None)
            OnEnd = e;
        
        Position = new CurveArray(o.Position);
        Rotation = new CurveArray(o.Rotation);
        Scale = new CurveArray(o.Scale);
        
        // All three arrays get this curve's end mode, so they end alike.
        Position.OnEnd = OnEnd;
        Rotation.OnEnd = OnEnd;
        Scale.OnEnd = OnEnd;
    }

    public bool Exists()
    {
        // Only Position is checked, so an empty Position reports false whatever Rotation and Scale
        // hold.
        return Position._curve.Length != 0;
    }

    public void Init()
    {
        // Replaces any existing arrays, discarding their data.
        Position = new CurveArray(3);
        Rotation = new CurveArray(3);
        Scale = new CurveArray(3);
    }
    
    public void TranslateByValue(Transform t, TweenCurveUnit u, float v)
    {
        t.localRotation = Quaternion.Euler(Rotation.FollowCurve(v, 1f));
        // The curve result is an offset from Vector3.one, so a zero result leaves scale at one.
        t.localScale = Vector3.one + Scale.FollowCurve(v, 1f);
    }
    
    public void AutoTranslate(Transform t)
    {
        t.localRotation = Quaternion.Euler(Rotation.AutoCurve(Time));
        t.localScale = Vector3.one + Scale.AutoCurve(Time);
        
    }
    
    public static void AutoTranslateUnit(Transform t, TweenCurveUnit u)
    {
        // Reads rotation, scale and time from the unit rather than from a TweenCurve instance.
        t.localRotation = Quaternion.Euler(u.Rotation.AutoCurve(u.Time));
        t.localScale = Vector3.one + u.Scale.AutoCurve(u.Time);
    }
}
}
