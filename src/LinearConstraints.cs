using System;
using Microsoft.DirectX;

namespace ToolFramework
{
  /// <summary>
  /// A type of geometry constraint that conisist of:
  /// XAxis, YAxis, Line, Point, and NoSolution
  /// The comination of two of these constraints.
  /// </summary>
  public class LinearConstraints
  {
    /// <summary>
    /// Instances of a constraint.
    /// </summary>
    public class Constraint
    { 
      /// <summary>
      /// An enumeration of the various types of construens
      /// </summary>
      public enum eConstraint
      {
        XAxis,
        YAxis,
        Line,
        Point,
        NoSolution
      }

      /// <summary>
      /// Make a line constraint.
      /// </summary>
      public static Constraint MakeLine( Vector2 p0, Vector2 p1 )
      {
        Constraint c = new Constraint();
        c.m_p0 = p0;
        c.m_p1 = p1;
        c.m_type = eConstraint.Line;
        return c;
      }

      /// <summary>
      /// Make point constraint.
      /// </summary>
      public static Constraint MakePoint( Vector2 p0 )
      {
        Constraint c = new Constraint();
        c.m_p0 = p0;
        c.m_type = eConstraint.Point;
        return c;
      }

      /// <summary>
      /// Make YAxis constraint.
      /// </summary>
      public static Constraint MakeYAxis( float x )
      {
        Constraint c = new Constraint();
        c.m_p0.X = x;
        c.m_type = eConstraint.YAxis;
        return c;
      }

      /// <summary>
      /// Make XAxis constraint.
      /// </summary>
      public static Constraint MakeXAxis( float y )
      {
        Constraint c = new Constraint();
        c.m_p0.Y = y;
        c.m_type = eConstraint.XAxis;
        return c;
      }

      /// <summary>
      /// Make NoSolution constraint.
      /// </summary>
      public static Constraint MakeNoSolution()
      {
        Constraint c = new Constraint();
        c.m_type = eConstraint.NoSolution;
        return c;
      }

      /// <summary>
      /// Make a combination of constraints.
      /// </summary>
      public static Constraint MakeConstraint( Constraint c1, Constraint c2 )
      {
        // Combination is tried in both argument orders, because the internal method only handles
        // pairs with the first type in a fixed order, e.g. YAxis with XAxis works only when
        // reversed.
        Constraint c =  MakeConstraintInternal(c1, c2);
        if( !c.HasSolutions )
        {
          c = MakeConstraintInternal( c2, c1 );
        }
        return c;
      }

      /// <summary>
      /// Make a combination of constraints.
      /// </summary>
      private static Constraint MakeConstraintInternal( Constraint c1, Constraint c2 )
      {
        // Slopes are computed as dy/dx, so a vertical line gives an infinite slope and a NaN
        // intercept; the results below then come out infinite or NaN rather than failing.
        if( c1.m_type == eConstraint.Line )
        {
          // y = mx + b
          float m1 = ( c1.m_p1.Y - c1.m_p0.Y ) / ( c1.m_p1.X - c1.m_p0.X );
          float b1 = c1.m_p0.Y - ( c1.m_p0.X * m1 );

          if( c2.m_type == eConstraint.Line )
          {
            float m2 = ( c2.m_p1.Y - c2.m_p0.Y ) / ( c2.m_p1.X - c2.m_p0.X );
            float b2 = c2.m_p0.Y - ( c2.m_p0.X * m2 );

            // Exact float comparison: parallel lines, or equal lines, fall through to NoSolution
            // instead of giving a line.
            if( m1 != m2 )
            {
              // x = ( b2 - b1 ) / ( m1 - m2 )
              // y = x * m1 + b1
              // Lines intersect at only one point.
              Vector2 pnt = new Vector2();
              // E.g. y=2x+1 and y=-x+4 give x=(4-1)/(2+1)=1, y=3.
              pnt.X = ( b2 - b1 ) / ( m1 - m2 );
              pnt.Y = ( pnt.X * m1 ) + b1;
              return MakePoint( pnt );
            }

            // no intersection ( no constraint )
          }
          else if( c2.m_type == eConstraint.XAxis )
          {
            // Solves y = m1*x + b1 for x at the axis height; a zero slope divides by zero.
            return MakePoint( new Vector2( ( c2.m_p0.Y - b1 ) / m1, c2.m_p0.Y ) );
          }
          else if( c2.m_type == eConstraint.YAxis )
          {
            return MakePoint( new Vector2( c2.m_p0.X, ( m1 * c2.m_p0.X ) + b1 ) );
          }
          else if( c2.m_type == eConstraint.Point )
          {
            // The point lies on the line.  Make it a point constraint
            if( c2.m_p0.Y == ( m1 * c2.m_p0.X ) + b1 )
            {
              return MakePoint( c2.m_p0 );
            }
          }
        }
        else if( c1.m_type == eConstraint.XAxis )
        {
          if( c2.m_type == eConstraint.XAxis )
          {
            // Two equal horizontal axes stay an axis; different ones cannot meet and give
            // NoSolution.
            if( c1.m_p0.Y == c2.m_p0.Y )
            {
              return MakeXAxis( c1.m_p0.Y );
            }
          }
          else if( c2.m_type == eConstraint.YAxis )
          {
            return MakePoint( new Vector2( c2.m_p0.X, c1.m_p0.Y ) );
          }
          else if( c2.m_type == eConstraint.Point )
          {
            if( c1.m_p0.Y == c2.m_p0.Y )
            {
              return MakePoint( c2.m_p0 );
            }
          }
        }
        else if( c1.m_type == eConstraint.YAxis )
        {
          if( c2.m_type == eConstraint.YAxis )
          {
            if( c1.m_p0.X == c2.m_p0.X )
            {
              return MakeYAxis( c1.m_p0.X );
            }
          }
          else if( c2.m_type == eConstraint.Point )
          {
            if( c1.m_p0.X == c2.m_p0.X )
            {
              return MakePoint( c2.m_p0 );
            }
          }
        }
        else if( c1.m_type == eConstraint.Point )
        {
          if( c2.m_type == eConstraint.Point )
          {
            if( c1.m_p0 == c2.m_p0 )
            {
              return MakePoint( c1.m_p0 );
            }
          }
        }

        return MakeNoSolution();
      }

      /// <summary>
      /// Find the distance from a point and the constraint.
      /// </summary>
      public float Distance( Vector2 pos, ToolCamera camera )
      {
        // Returns the distance in level units; NoSolution falls to the default and reports 0.
        switch( m_type )
        {
          case eConstraint.XAxis:
            return Math.Abs( pos.Y - m_p0.Y );
          case eConstraint.YAxis:
            return Math.Abs( pos.X - m_p0.X );
          case eConstraint.Line:
            Vector2 delta = m_p1 - m_p0;
            // Perpendicular distance via the cross product of the line direction with the point
            // offset, divided by the direction length; coincident end points divide by zero.
            float top = Math.Abs( ( delta.X * ( m_p0.Y - pos.Y ) ) - ( delta.Y * ( m_p0.X - pos.X ) ) );
            float bottom = delta.Length();

            return top / bottom;
          case eConstraint.Point:
            // The point has a radius of 8 screen pixels converted to level units, so anything
            // within that radius reports distance 0.
            float pixelSize = camera.ScreenDeltaToLevelDelta( new System.Drawing.Point( 8, 8 ) ).X;

            return Math.Max( 0.0f, ( pos - m_p0 ).Length() - pixelSize );
          default:
            return 0.0f;
        }
      }

      /// <summary>
      /// Get the closest point in space on this constraint.
      /// </summary>
      public Vector2 ClosestPoint( Vector2 pos )
      {
        switch( m_type )
        {
          case eConstraint.XAxis:
            return new Vector2( pos.X, m_p0.Y );
          case eConstraint.YAxis:
            return new Vector2( m_p0.X, pos.Y );
          case eConstraint.Line:
            // determine closest point on line
            Vector2 delta = m_p1 - m_p0;
            // Normalizing first lets the dot product be the distance along the line, so the result
            // is the foot of the perpendicular; e.g. a line (0,0)-(2,0) and pos (1,5) give (1,0).
            delta.Normalize();

            // find part of level vector along locked axis
            // v /cdot l/|l|
            // ----
            // (bxa)axb
            Vector2 levelToMark = new Vector2( pos.X - m_p0.X, pos.Y - m_p0.Y );

            float dot = Vector2.Dot( levelToMark, delta );
            return ( m_p0 + ( delta * dot ) );
          case eConstraint.Point:
            return m_p0;
          default:
            return pos;
        }
      }

      /// <summary>
      /// Does this constraint have a valid solution.
      /// </summary>
      public bool HasSolutions
      {
        get
        {
          return m_type != eConstraint.NoSolution;
        }
      }

      /// <summary>
      /// Get the type of the constraint.
      /// </summary>
      public eConstraint ConstraintType
      {
        get { return m_type; }
      }

      public Vector2 P0
      {
        get { return m_p0; }
      }

      public Vector2 P1
      {
        get { return m_p1; }
      }

      private eConstraint m_type;
      private Vector2 m_p0;
      private Vector2 m_p1;
    }
  }
}
