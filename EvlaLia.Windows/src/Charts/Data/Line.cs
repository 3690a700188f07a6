/*
 * Models a line through two points for chart geometry: the slope and intercept come from the
 * points, and Intersect, Clip and the ray methods build on them. Intersect works on the infinite
 * lines and handles a vertical line by swapping the X and Y axes. IntersectsWith narrows that
 * result to the two segments with a bounding-box test. Clip, MakeLeftToRight and the ray methods
 * change Point1 and Point2 in place, so every holder of the same instance sees the change.
 */
using System.Drawing;

namespace EvlaLia.Windows.Charts.Data
{
  public class Line
  {
    public PointF Point1;
    public PointF Point2;

    /// <summary>
    /// Slope as rise over run: for (0,0) and (2,4) it is (0-4)/(0-2)=2. A vertical line divides by
    /// zero, which in float gives infinity or NaN rather than an exception, so the callers here
    /// test IsVertical first.
    /// </summary>
    public float K
    {
      get { return (Point1.Y - Point2.Y) / (Point1.X - Point2.X); }
    }
    /// <summary>
    /// Y-intercept taken from Point1: with K=2 and Point1=(0,0), B=0.
    /// </summary>
    public float B
    {
      get { return Point1.Y - (K * Point1.X); }
    }

    /// <summary>
    /// Mirrors both points across y=x, which turns a vertical line into a horizontal one so that
    /// Intersect can reuse the slope formula.
    /// </summary>
    public Line YXLine { get { return new Line { Point1 = new PointF(Point1.Y, Point1.X), Point2 = new PointF(Point2.Y, Point2.X)}; } }

    public PointF Intersect(Line line)
    {
      // Two equal points define no line, so a NaN point tells IntersectsWith there is no crossing.
      if (Point1.X == Point2.X && Point1.Y == Point2.Y)
        return new PointF(float.NaN, float.NaN);

      if (Point1.X == Point2.X) // this line is vertical
      {
        // Intersects the lines in swapped space, then swaps the result's coordinates back.
        var intersect = YXLine.Intersect(line.YXLine);
        return new PointF(intersect.Y, intersect.X);
      }

      // The other line's K is infinite when it is vertical; the crossing lies at its X.
      if (line.IsVertical)
        return new PointF(line.Point1.X, K * line.Point1.X + B);

      // Solves K*x+B = line.K*x+line.B. For y=2x and the line through (0,4) and (4,0), where K=-1
      // and B=4, this gives x=4/3 and y=8/3.
      var x = (line.B - B) / (K - line.K);
      var y = K * x + B;

      return new PointF(x, y);
    }

    public bool IsVertical { get { return Point1.X == Point2.X; } }
    public bool IsHorizontal { get { return Point1.Y == Point2.Y; } }
    public bool IsStraight { get { return IsVertical || IsHorizontal; } }

    public void MakeLeftToRight()
    {
      if (Point1.X > Point2.X)
      {
        var p = Point1;
        Point1 = Point2;
        Point2 = p;
      }
    }

    /// <summary>
    /// A vertical line is rejected when its X lies outside Left..Right, and otherwise its Y values
    /// are clamped into Top..Bottom. For any other line, an endpoint past Left or Right is moved
    /// onto that edge along the line with its Y truncated to a whole number, and Y is not clamped.
    /// The result says whether both ends now lie within Left..Right.
    /// </summary>
    public bool Clip(RectangleF rectangle)
    {
      if (IsVertical)
      {
        if (Point1.X < rectangle.Left || Point1.X > rectangle.Right)
          return false;

        Point1.Y = System.Math.Min(rectangle.Bottom, System.Math.Max(rectangle.Top, Point1.Y));
        Point2.Y = System.Math.Min(rectangle.Bottom, System.Math.Max(rectangle.Top, Point2.Y));

        return true;
      }
      
      // Point1 must be the left end, so only it can cross Left and only Point2 can cross Right.
      MakeLeftToRight();

      if (Point1.X < rectangle.Left)
      {
        Point1.Y = (int)(K * rectangle.Left + B);
        Point1.X = rectangle.Left;
      }

      if (Point2.X > rectangle.Right)
      {
        Point2.Y = (int)(K * rectangle.Right + B);
        Point2.X = rectangle.Right;
      }
      
      return Point1.X >= rectangle.Left && Point1.X <= rectangle.Right
        && Point2.X >= rectangle.Left && Point2.X <= rectangle.Right;
    }

    /// <summary>
    /// Moves the left end onto rectangle.Left along the line, which lengthens or shortens the line
    /// to that edge. A vertical line is left as it is.
    /// </summary>
    public void AddLeftRay(RectangleF rectangle)
    {
      if (IsVertical)
        return;

      MakeLeftToRight();

      Point1.Y = K * rectangle.Left + B;
      Point1.X = rectangle.Left;
    }

    public void AddRightRay(RectangleF rectangle)
    {
      if (IsVertical)
        return;

      MakeLeftToRight();

      Point2.Y = K * rectangle.Right + B;
      Point2.X = rectangle.Right;
    }

    /// <summary>
    /// Bounding-box test. For a point already on the line, such as the one Intersect returns, this
    /// tells whether the point lies on the segment.
    /// </summary>
    public bool IsInside(PointF point)
    {
      var x1 = System.Math.Min(Point1.X, Point2.X);
      if (point.X < x1) return false;
      var x2 = System.Math.Max(Point1.X, Point2.X);
      if (point.X > x2) return false;

      var y1 = System.Math.Min(Point1.Y, Point2.Y);
      if (point.Y < y1) return false;
      var y2 = System.Math.Max(Point1.Y, Point2.Y);
      if (point.Y > y2) return false;

      return true;
    }
    /// <summary>
    /// True when the infinite lines meet at a point that lies within both segments.
    /// </summary>
    public bool IntersectsWith(Line line)
    {
      var p = Intersect(line);

      if (float.IsNaN(p.X)) return false;
      if (float.IsNaN(p.Y)) return false;

      if (!IsInside(p))
        return false;

      if (!line.IsInside(p))
        return false;

      return true;
    }
    /// <summary>
    /// True as soon as any line from rectangle.Lines() crosses this segment.
    /// </summary>
    public bool IntersectsWith(Rectangle rectangle)
    {
      foreach (var line in rectangle.Lines())
      {
        if (line.IntersectsWith(this))
          return true;
      }
      return false;
    }
  }
}
