/*
 * Turns an MQL trend line object into a clipped trend line primitive between its two time and
 * price points and reads the line's value at a given time. GetValueAt works in pixel space,
 * through chart time-to-x and value-to-y conversions, and converts the result back to a value.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using EvlaLia.Windows.Charts;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Windows.Charts.Data;
using EvlaLia.Windows.Charts.Primitives;
using Drawing = System.Drawing;
using TrendLine = EvlaLia.Windows.Charts.Primitives.Primitive_TrendLine;

namespace EvlaLia.Windows.Converter.MQL.Objects
{
  public class MqlObject_TrendLine : MqlObject
  {
    public MqlObject_TrendLine(MqlChartObject obj) : base(obj) { }

    public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
    {
      // Either price being NaN yields no primitive.
      if (double.IsNaN(this.Obj.Price1) || double.IsNaN(this.Obj.Price2))
      {
        yield break;
      }

      Drawing.Pen pen = gdi.Pen(this.Obj.Color, this.Obj.Style.FromMqlStyle(), this.Obj.Width);

      // Clipped is set true and RightRay false for the drawn line.
      yield return new TrendLine(chart, pen, this.Obj.Time1, this.Obj.Price1, this.Obj.Time2, this.Obj.Price2)
      {
        Clipped = true, RightRay = false
      };
    }

    public override double GetValueAt(Chart chart, System.DateTime dateTime)
    {
      // Both endpoints are converted to pixel coordinates, x from the shared MultiChart time axis
      // and y from this chart.
      Line line = new Line();
      line.Point1 = new Drawing.PointF(chart.MultiChart.DateTimeToX(this.Obj.Time1), chart.ValueToY(this.Obj.Price1));
      line.Point2 = new Drawing.PointF(chart.MultiChart.DateTimeToX(this.Obj.Time2), chart.ValueToY(this.Obj.Price2));
      // A vertical line at the requested time's x; the y values 0 and 100 only fix its direction.
      Line currLine = new Line()
      {
        Point1 = new Drawing.PointF(chart.MultiChart.DateTimeToX(dateTime), 0),
        Point2 = new Drawing.PointF(chart.MultiChart.DateTimeToX(dateTime), 100)
      };
      // With endpoints at y 80 and y 40 and the time halfway between them, the crossing is at y
      // 60, which YToValue turns back into a price.
      Drawing.PointF point = line.Intersect(currLine);
      // The pixel y is cast to int, so the returned value has pixel resolution.
      return chart.YToValue((int)point.Y);
    }
  }
}
