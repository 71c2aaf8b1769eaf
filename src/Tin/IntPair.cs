/*
 * A value type, so copies are independent and default(IntPair) is (0,0).
 */
using System;

namespace Tin
{
    /// <summary>
    /// Two ints; Hash gives "A,B", which Parse reads back.
    /// </summary>
    [Serializable]
    public struct IntPair
    {
        public int A;
        public int B;

        public IntPair(int a, int b)
        {
            A = a;
            B = b;
        }

        public string Hash()
        {
            return A + "," + B;
        }

        public static IntPair Parse(string hash)
        {
            // Text with no comma throws when parts[1] is read, and anything after the second comma
            // is ignored: "3,4,5" gives (3,4).
            string[] parts = hash.Split(',');
            return new IntPair(int.Parse(parts[0]), int.Parse(parts[1]));
        }

        public bool Equals(int a, int b)
        {
            return A == a && B == b;
        }

        public override string ToString()
        {
            return Hash();
        }
    }
}
