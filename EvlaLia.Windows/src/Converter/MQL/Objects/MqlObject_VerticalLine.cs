/*
 * Turns an MQL vertical line object into one vertical line primitive at its first time, drawn with
 * a pen from the object's color, converted style and width.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using EvlaLia.Windows.Charts;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Windows.Charts.Primitives;
using Drawing = System.Drawing;
using VerticalLine = EvlaLia.Windows.Charts.Primitives.Primitive_VerticalLine;

namespace EvlaLia.Windows.Converter.MQL.Objects
{
  public class MqlObject_VerticalLine : MqlObject
  {
    public MqlObject_VerticalLine(MqlChartObject obj) : base(obj) { }

    public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
    {
      Drawing.Pen pen = gdi.Pen(this.Obj.Color, this.Obj.Style.FromMqlStyle(), this.Obj.Width);

      // Time1 is used as given; no check on it is made here.
      yield return new VerticalLine(chart, pen, this.Obj.Time1);
    }
  }
}
