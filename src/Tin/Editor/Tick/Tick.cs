/*
 * Pairs a value with an Active flag and a private, serialised locked flag, so a value can be
 * switched on or off. Tick<T> wraps any struct and converts to and from T and T?, treating an
 * inactive tick as having no value; the structs below repeat the pattern for text, curves,
 * vectors, colours, floats and ints without conversions. The Active setter ignores writes while
 * locked is true, whereas Toggle and Copy change the flag regardless.
 */
using UnityEngine;
using System;

namespace Tin.Editor.Tick
{
    [Serializable]
    public class Tick<T> where T : struct
    {
        public T Value;
        public bool _active;

        [SerializeField]
        private bool locked;

        /// <summary>
        /// Sets the flag as given, so an inactive tick can still carry a value.
        /// </summary>
        public Tick(T arg, bool act)
        {
            Value = arg;
            _active = act;
        }

        /// <summary>
        /// A null argument leaves the tick inactive with Value at default(T); a non-null one, such
        /// as 3, gives an active tick holding 3.
        /// </summary>
        public Tick(T? argument)
        {
            _active = argument != null;
            if (_active) Value = argument.Value;
        }

        public void Toggle()
        {
            _active = !_active;
        }

        public bool Active
        {
            get { return _active; }
            set { if (!locked) _active = value; }
        }

        /// <summary>
        /// Reading an inactive tick as a plain T throws InvalidOperationException; the T?
        /// conversion gives null instead.
        /// </summary>
        public static implicit operator T(Tick<T> tick)
        {
            if (tick.Active)
                return tick.Value;

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Copies the flag and value directly, bypassing this tick's lock; the source's lock is not
        /// copied.
        /// </summary>
        public void Copy(Tick<T> t)
        {
            _active = t._active;
            Value = t.Value;
        }

        /// <summary>
        /// Resolves to the T? constructor, so a value converted this way is always active.
        /// </summary>
        public static implicit operator Tick<T>(T argument)
        {
            return new Tick<T>(argument);
        }

        public static implicit operator T?(Tick<T> tick)
        {
            return tick.Active ? new T?(tick.Value) : null;
        }

        /// <summary>
        /// An inactive tick prints "null" even though Value still holds its last value.
        /// </summary>
        public override string ToString()
        {
            if (!Active)
                return "null";

            return Value.ToString();
        }
    }

    /// <summary>
    /// Being a struct, a default String has _active false and a null Value, and it is copied on
    /// assignment, so Toggle on a copy leaves the original unchanged.
    /// </summary>
    [Serializable]
    public struct String
    {
        public string Value;
        public bool _active;

        [SerializeField]
        private bool locked;

        public String(string s, bool a = true)
        {
            Value = s;
            _active = a;
            locked = false;
        }

        public void Toggle()
        {
            _active = !_active;
        }

        public bool Active
        {
            get { return _active; }
            set { if (!locked) _active = value; }
        }

        public void Copy(String c)
        {
            _active = c._active;
            Value = c.Value;
        }
    }

    [Serializable]
    public struct Curve
    {
        public AnimationCurve Value;
        public bool _active;

        [SerializeField]
        private bool locked;

        public Curve(AnimationCurve s, bool a = true)
        {
            Value = s;
            _active = a;
            locked = false;
        }

        public void Toggle()
        {
            _active = !_active;
        }

        public bool Active
        {
            get { return _active; }
            set { if (!locked) _active = value; }
        }

        public void Copy(Curve c)
        {
            _active = c._active;
            Value = c.Value;
        }
    }


    /// <summary>
    /// Same toggle pattern with a label; unlike the others it has no Copy method.
    /// </summary>
    [Serializable]
    public struct VectorNamed
    {
        public string Name;
        public Vector2 Value;
        public bool _active;

        [SerializeField]
        private bool locked;

        public VectorNamed(Vector2 s, string title, bool a = true)
        {
            Value = s;
            Name = title;
            _active = a;
            locked = false;
        }

        public void Toggle()
        {
            _active = !_active;
        }

        public bool Active
        {
            get { return _active; }
            set { if (!locked) _active = value; }
        }
    }

    [Serializable]
    public struct Vector
    {
        public Vector3 Value;
        public bool _active;

        [SerializeField]
        private bool locked;

        public Vector(Vector3 s, bool a = true)
        {
            Value = s;
            _active = a;
            locked = false;
        }

        public void Toggle()
        {
            _active = !_active;
        }

        public bool Active
        {
            get { return _active; }
            set { if (!locked) _active = value; }
        }
    }

    [Serializable]
    public struct Colour
    {
        public Color Value;
        public bool _active;

        [SerializeField]
        private bool locked;

        public Colour(Color s, bool a = true)
        {
            Value = s;
            _active = a;
            locked = false;
        }

        public void Toggle()
        {
            _active = !_active;
        }

        public bool Active
        {
            get { return _active; }
            set { if (!locked) _active = value; }
        }
    }

    [Serializable]
    public struct Float
    {
        public float Value;
        public bool _active;

        [SerializeField]
        private bool locked;

        public Float(float s, bool a = true)
        {
            Value = s;
            _active = a;
            locked = false;
        }

        public void Toggle()
        {
            _active = !_active;
        }

        public bool Active
        {
            get { return _active; }
            set { if (!locked) _active = value; }
        }
    }

    [Serializable]
    public struct Int
    {
        public int Value;
        public bool _active;

        [SerializeField]
        private bool locked;

        public Int(int s, bool a = true)
        {
            Value = s;
            _active = a;
            locked = false;
        }

        public void Toggle()
        {
            _active = !_active;
        }

        public bool Active
        {
            get { return _active; }
            set { if (!locked) _active = value; }
        }
    }
}
