/*
 * Turns an MQL rectangle object into one rectangle primitive spanning its two time and price
 * corners in the object's color.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using EvlaLia.Windows.Charts;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Windows.Charts.Primitives;
using Rectangle = EvlaLia.Windows.Charts.Primitives.Primitive_Rectangle;

namespace EvlaLia.Windows.Converter.MQL.Objects
{
  public class MqlObject_Rectangle : MqlObject
  {
    public MqlObject_Rectangle(MqlChartObject obj) : base(obj) { }

    public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
    {
      // Filled is copied from the object and Clipped is always set true; NaN prices are not
      // checked here.
      yield return new Rectangle(chart, this.Obj.Color, this.Obj.Time1, this.Obj.Price1, this.Obj.Time2, this.Obj.Price2)
      {
        Filled = this.Obj.Filled, Clipped = true
      };
    }
  }
}
