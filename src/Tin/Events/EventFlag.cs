/*
 * Each named flag is one bit of an int, grouped by area into nested classes, and combined masks
 * are built with |. Equality, hashing and matching all work on the bits alone, with a null flag
 * read as 0, so flags compare by value rather than by reference.
 */
using System;

namespace Tin.Events
{
    /// <summary>
    /// A set of event bits. Flags combine with |, and a receiver hears a post when the two share a
    /// bit; None (0) is heard by no one.
    /// </summary>
    [Serializable]
    public class EventFlag
    {
        /// <summary>
        /// Equals and GetHashCode both read this field, so two separate instances holding the same
        /// bits count as equal.
        /// </summary>
        public int Value;

        public EventFlag() { }

        public EventFlag(int value)
        {
            Value = value;
        }

        public static readonly EventFlag None = new EventFlag(0);

        public static class Global
        {
            /// <summary>
            /// The three groups use bits 0 to 12 with no overlap; for example, SceneChange |
            /// ViewMap is 1 | 512, which gives 513.
            /// </summary>
            public static readonly EventFlag SceneChange = new EventFlag(1 << 0);
            public static readonly EventFlag ReloadBook = new EventFlag(1 << 1);
            public static readonly EventFlag GameLoaded = new EventFlag(1 << 2);
            public static readonly EventFlag UpdateConfigs = new EventFlag(1 << 3);
        }

        public static class Book
        {
            public static readonly EventFlag ViewAdventureSheet = new EventFlag(1 << 4);
            public static readonly EventFlag OnPageTouch = new EventFlag(1 << 5);
            public static readonly EventFlag OnPageTurn = new EventFlag(1 << 6);
            public static readonly EventFlag OnPageBookmarked = new EventFlag(1 << 7);
            public static readonly EventFlag BookLoaded = new EventFlag(1 << 8);
            public static readonly EventFlag ViewMap = new EventFlag(1 << 9);
            public static readonly EventFlag ViewOptions = new EventFlag(1 << 10);
        }

        public static class UI
        {
            public static readonly EventFlag HideAll = new EventFlag(1 << 11);
            public static readonly EventFlag OnRelease = new EventFlag(1 << 12);
        }

        /// <summary>
        /// A null flag (an unset field) counts as None.
        /// </summary>
        static int Bits(EventFlag f)
        {
            return ReferenceEquals(f, null) ? 0 : f.Value;
        }

        public bool Matches(EventFlag other)
        {
            // For a receiver holding 513, a ViewMap post gives 513 & 512 = 512, so it is heard; a
            // None or null post gives 0, so it never is.
            return (Value & Bits(other)) != 0;
        }

        public static EventFlag operator |(EventFlag a, EventFlag b)
        {
            return new EventFlag(Bits(a) | Bits(b));
        }

        public static bool operator ==(EventFlag a, EventFlag b)
        {
            return Bits(a) == Bits(b);
        }

        public static bool operator !=(EventFlag a, EventFlag b)
        {
            return Bits(a) != Bits(b);
        }

        public override bool Equals(object o)
        {
            // A null argument fails the is test and gives false, whereas == treats null as None
            // and returns true.
            return o is EventFlag && Bits(o as EventFlag) == Value;
        }

        public override int GetHashCode()
        {
            return Value;
        }
    }
}
