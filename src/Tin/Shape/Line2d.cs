/*
 * Represents an immutable 2D line between two points. It tests crossings with another line, as a
 * bounded segment or an unbounded line depending on flags, and with the four edges of a Rect.
 */
using System;
using UnityEngine;

namespace Tin.Shape
{
  public struct Line2d
  {
    private readonly Vector2 m_PointA;
    private readonly Vector2 m_PointB;

    public Line2d(Vector2 pointA, Vector2 pointB)
    {
      m_PointA = pointA;
      m_PointB = pointB;
    }

    public Vector2 pointA { get { return m_PointA; } }

    public Vector2 pointB { get { return m_PointB; } }

    public Vector2 direction { get { return m_PointB - m_PointA; } }

    public float length { get { return direction.magnitude; } }

    public bool Intersects(Line2d other, out Vector2 intersection)
    {
      return Intersects(other, true, true, out intersection);
    }

    public bool Intersects(Line2d other, bool finiteThis, bool finiteOther, out Vector2 intersection)
    {
      // zero by default because it helps debugging
      intersection = Vector2.zero;

      /*
      // This gets the determinate.
      //  We use it for two purposes:
      //  1: check if the 2 lines are parallel,
      //  2: If they are not parallel, we use it for cramars rule below:
      //  http://en.wikipedia.org/wiki/Cramer%27s_rule
      */
      Vector2 self = m_PointB - m_PointA;
      Vector2 otherSelf = other.pointB - other.pointA;
      // This is the 2D cross product of the two directions. It is zero when they are parallel or
      // collinear: (1,0) against (0,1) gives 1.
      float determinant = (self.x * otherSelf.y) - (self.y * otherSelf.x);

      // Check if parallel
      if (Math.Approximately(determinant, 0f))
        return false;

      // Cramars rule: compute to see if within bounds
      Vector2 abOrigin = other.pointA - m_PointA;
      // This is the fraction along this line where the lines cross: 0 at pointA, 1 at pointB. For
      // this line (0,0)-(2,0) and the other line (1,-1)-(1,1), the determinant is 4, and both
      // fractions are 0.5, giving the point (1,0).
      float impactingBaseAmount = ((abOrigin.x * otherSelf.y) - (abOrigin.y * otherSelf.x)) / determinant;
      if (finiteThis)
      {
        if (impactingBaseAmount < 0f || impactingBaseAmount > 1f)
          return false;
      }

      // This is the matching fraction along the other line. It is only range-checked when
      // finiteOther is set.
      float impactingOtherAmount = ((abOrigin.x * self.y) - (abOrigin.y * self.x)) / determinant;
      if (finiteOther)
      {
        if (impactingOtherAmount < 0f || impactingOtherAmount > 1f)
          return false;
      }

      intersection = m_PointA + impactingBaseAmount * self;

      return true;
    }

    public int Intersects(Rect rect, ref Vector2[] intersections)
    {
      return Intersects(rect, true, ref intersections);
    }

    public int Intersects(Rect rect, bool finiteThis, ref Vector2[] intersections)
    {
      int countCollisions = 0;

      // The array gets one slot per edge. Slots past the returned count keep whatever they held
      // before.
      System.Array.Resize(ref intersections, 4);

      Vector2 topLeft = rect.GetTopLeft();
      Vector2 topRight = rect.GetTopRight();
      Vector2 bottomLeft = rect.GetBottomLeft();
      Vector2 bottomRight = rect.GetBottomRight();

      // The edges are always tested as finite segments. A line through a corner meets two edges at
      // the same point, and both hits are counted.
      Line2d l1 = new Line2d(topLeft, topRight);
      Line2d l2 = new Line2d(bottomLeft, bottomRight);
      Line2d l3 = new Line2d(topLeft, bottomLeft);
      Line2d l4 = new Line2d(topRight, bottomRight);

      Vector2 intersection = Vector2.zero;
      if (Intersects(l1, finiteThis, true, out intersection))
      {
        intersections[countCollisions] = intersection;
        countCollisions++;
      }
      if (Intersects(l2, finiteThis, true, out intersection))
      {
        intersections[countCollisions] = intersection;
        countCollisions++;
      }
      if (Intersects(l3, finiteThis, true, out intersection))
      {
        intersections[countCollisions] = intersection;
        countCollisions++;
      }
      if (Intersects(l4, finiteThis, true, out intersection))
      {
        intersections[countCollisions] = intersection;
        countCollisions++;
      }

      return countCollisions;
    }
  }
}
