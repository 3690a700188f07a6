/*
 * Turns an MQL horizontal line object into at most one horizontal level primitive at its first
 * price. The pen is built from the object's color, converted line style and width.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using EvlaLia.Windows.Charts;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Windows.Charts.Primitives;
using Drawing = System.Drawing;
using HorizontalLine = EvlaLia.Windows.Charts.Primitives.Primitive_HorizontalLevel;

namespace EvlaLia.Windows.Converter.MQL.Objects
{
  public class MqlObject_HorizontalLine : MqlObject
  {
    public MqlObject_HorizontalLine(MqlChartObject obj) : base(obj) { }

    public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
    {
      Drawing.Pen pen = gdi.Pen(this.Obj.Color, this.Obj.Style.FromMqlStyle(), this.Obj.Width);

      // A NaN first price yields an empty sequence, so nothing is drawn.
      if (!double.IsNaN(this.Obj.Price1))
      {
        // The level label uses the program-wide grid text color, not the object's color.
        yield return new HorizontalLine(chart, pen, this.Obj.Price1, Program.Settings.ColorScheme.GridTextColor);
      }
    }
  }
}
