/*
 * Turns an MQL text object into one text primitive anchored at its first time and price. The font,
 * size, string and color come from the object with chart-level fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using EvlaLia.Windows.Charts;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Windows.Charts.Primitives;
using Drawing = System.Drawing;
using Primitive = EvlaLia.Windows.Charts.Primitives.Primitive;
using Text = EvlaLia.Windows.Charts.Primitives.Primitive_Text;

namespace EvlaLia.Windows.Converter.MQL.Objects
{
  public class MqlObject_Text : MqlObject
  {
    public MqlObject_Text(MqlChartObject obj) : base(obj) { }

    public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
    {
      // With a NaN first price the object yields no primitive at all.
      if (double.IsNaN(this.Obj.Price1))
      {
        yield break;
      }

      string fontName = this.Obj.Font.DefaultValue(this.Obj.DescriptionFontName.DefaultValue(chart.Settings.ChartFont.Name));
      float fontSize = Math.Max(chart.Settings.ChartFont.Size, Math.Max(this.Obj.FontSize, this.Obj.DescriptionFontSize));
      // The string falls back from Text to Description to the object's Name, then to empty, and is
      // trimmed.
      string description = this.Obj.Text.DefaultValue(this.Obj.Description.DefaultValue(this.Obj.Name.DefaultValue(""))).Trim();
      var descriptionColor = this.Obj.DescriptionTextColor;
      // A transparent description color counts as unset and falls back to the object's main color.
      if (descriptionColor == Drawing.Color.Transparent)
      {
        descriptionColor = this.Obj.Color;
      }

      // The MQL anchor is converted to a chart location, so the text sits at that side of the time
      // and price point.
      yield return new Text(chart, this.Obj.Time1, this.Obj.Price1, description, this.Obj.Anchor.FromMqlType(), GDI.Font(fontName, fontSize), descriptionColor);
    }
  }
}
