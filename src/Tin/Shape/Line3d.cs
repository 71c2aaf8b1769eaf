/*
 * Represents an immutable 3D line between two ordered points. It supports ordered equality, a
 * comparison that ignores point order, and projection onto the XZ plane as a Line2d.
 */
using UnityEngine;
using System;

namespace Tin.Shape
{
  public struct Line3d
  {
    readonly Vector3 m_PointA;
    readonly Vector3 m_PointB;

    public Line3d(Vector3 pointA, Vector3 pointB)
    {
      m_PointA = pointA;
      m_PointB = pointB;
    }

    public Vector3 pointA { get { return m_PointA; } }

    public Vector3 pointB { get { return m_PointB; } }

    public Vector3 direction { get { return m_PointB - m_PointA; } }

    public float length { get { return direction.magnitude; } }

    public bool IsEqualUnordered(Line3d other)
    {
      // True when the endpoints match in either order.
      return this == other
        || this == new Line3d(other.pointB, other.pointA);
    }

    public Line2d FlattenY()
    {
      // flatten
      Vector2 start = new Vector2(m_PointA.x, m_PointA.z);
      // The y value is dropped: x stays x, and z becomes the 2D y.
      Vector2 end = new Vector2(m_PointB.x, m_PointB.z);

      return new Line2d(start, end);
    }

    public override bool Equals(object obj)
    {
      if (!(obj is Line3d)) return false;

      Line3d other = (Line3d)obj;
      return m_PointA == other.pointA && m_PointB == other.pointB;
    }

    public override int GetHashCode()
    {
      // XOR gives the reversed line the same hash, even though Equals treats it as different.
      return m_PointA.GetHashCode() ^ m_PointB.GetHashCode();
    }

    public static bool operator ==(Line3d lineA, Line3d lineB)
    {
      return lineA.Equals(lineB);
    }

    public static bool operator !=(Line3d lineA, Line3d lineB)
    {
      return !lineA.Equals(lineB);
    }
  }
}
