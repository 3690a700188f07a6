/*
 * Draws an ellipse annotation inside the box spanned by two chart points, either filled
 * semi-transparently or outlined. The constructor converts the points to screen coordinates once,
 * so Draw and the hit tests work in screen pixels. Hit testing uses the two corner points and the
 * bounding box, not the ellipse curve.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvlaLia.Windows.Charts.Primitives
{
  public class Primitive_Circle : Primitive
  {
    public enum HitTestResults
    {
      None,
      Point1, Point2,
      Middle
    }
    public readonly Color Color;
    public readonly Point Point1;
    public readonly Point Point2;
    public bool Filled = true;

    public Primitive_Circle(Chart chart, Color color, Point point1, Point point2)
      : base(chart)
    {
      Color = color;
      // X goes through MultiChart and Y through the chart, so from here on Point1 and Point2 hold
      // screen pixels.
      Point1 = new Point(chart.MultiChart.XToScreen(point1.X), chart.YToScreen(point1.Y));
      Point2 = new Point(chart.MultiChart.XToScreen(point2.X), chart.YToScreen(point2.Y));
    }

    public Primitive_Circle(Chart chart, Color color, DateTime dateTime1, double price1, DateTime dateTime2, double price2)
      : this(chart, color, new Point(chart.MultiChart.DateTimeToX(dateTime1), chart.ValueToY(price1)), new Point(chart.MultiChart.DateTimeToX(dateTime2), chart.ValueToY(price2)))
    {
      MinMax(price1);
      MinMax(price2);
    }
    public override void Draw(GDI gdi)
    {
      // Drawing is skipped only when both points lie beyond the same edge of MultiChart.Rect. A
      // box that straddles the rect is still drawn.
      var rect = MultiChart.Rect;
      if (Point1.X < rect.Left && Point2.X < rect.Left) return;
      if (Point1.X > rect.Right && Point2.X > rect.Right) return;

      if (Point1.Y < rect.Top && Point2.Y < rect.Top) return;
      if (Point1.Y > rect.Bottom && Point2.Y > rect.Bottom) return;
      
      Draw(gdi, Point1.X, Point1.Y, Point2.X, Point2.Y);
    }

    /// <summary>
    /// Orders the X values and clamps them to the rect's horizontal span, so a partly offscreen
    /// ellipse is drawn in the narrowed box. Y is not clamped and is left to the clipping region.
    /// The smaller Y becomes the top of the rectangle, so its height is never negative.
    /// </summary>
    private void Draw(GDI gdi, int x1, int y1, int x2, int y2)
    {
      if (x2 < x1) { var t = x1; x1 = x2; x2 = t; }
      if (x1 < MultiChart.Rect.Left)
        x1 = MultiChart.Rect.Left;
      if (x2 > MultiChart.Rect.Right)
        x2 = MultiChart.Rect.Right;
      var brush = Highlight(gdi, gdi.SolidBrush(SemiTransparentFill(Color)));
      var pen = Highlight(gdi, gdi.Pen(Color, DashStyle.Solid));
      using (AntiAliasing(gdi, true))
      using (Clipping(gdi))
        if (Filled)
          gdi.Surface.FillEllipse(brush, y1 < y2
            ? new Rectangle(x1, y1, x2 - x1, y2 - y1)
            : new Rectangle(x1, y2, x2 - x1, y1 - y2)
          );
        else
          gdi.Surface.DrawEllipse(pen, y1 < y2 
            ? new Rectangle(x1, y1, x2 - x1, y2 - y1)
            : new Rectangle(x1, y2, x2 - x1, y1 - y2)
          );
    }

    /// <summary>
    /// The corner points are tested before the box, and Point1 before Point2. A point near a corner
    /// therefore reports that corner rather than Middle.
    /// </summary>
    public HitTestResults DetailedHitTest(Point point)
    {
      if (PointHitTest(Point1, point))
        return HitTestResults.Point1;
      if (PointHitTest(Point2, point))
        return HitTestResults.Point2;
      if (RectangleHitTest(point))
        return HitTestResults.Middle;

      return HitTestResults.None;
    }

    private bool RectangleHitTest(Point point)
    {
      // Box spanned by the two points; any point inside it counts as a hit, including points
      // outside the ellipse.
      return Extentions.Rectangle(Point1, Point2).Normalize().Contains(point);
    }

    public override bool HitTest(Point point)
    {
      return DetailedHitTest(point) != HitTestResults.None;
    }

    public override bool HitTest(Rectangle rectangle)
    {
      return Extentions.Rectangle(Point1, Point2).Normalize().IntersectsWith(rectangle);
    }
  }
}
