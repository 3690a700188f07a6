/*
 * Turns an MQL arrow chart object into one text primitive placed by pixel distances from a chart
 * corner, edge midpoint or center. It resolves a font, a size, a string and a color from the
 * object with chart-level fallbacks. It then maps the object's XDistance and YDistance through its
 * anchor into a point inside an inset chart area.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using EvlaLia.Windows.Charts;
using EvlaLia.Data.Wrappers.MQL;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Windows.Charts.Primitives;
using Drawing = System.Drawing;
using Primitive = EvlaLia.Windows.Charts.Primitives.Primitive;
using Text = EvlaLia.Windows.Charts.Primitives.Primitive_Text;

namespace EvlaLia.Windows.Converter.MQL.Objects
{
  public class MqlObject_Arrow : MqlObject
  {
    public MqlObject_Arrow(MqlChartObject obj) : base(obj) { }

    public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
    {
      // The font name comes from DefaultValue called on a fixed literal, with the object's Font,
      // then DescriptionFontName, then the chart font name nested as further fallbacks.
      string fontName = "Windings".DefaultValue(this.Obj.Font.DefaultValue(this.Obj.DescriptionFontName.DefaultValue(chart.Settings.ChartFont.Name)));
      // The largest of the three sizes wins, so chart 9, object 0 and description 12 gives 12.
      float fontSize = Math.Max(chart.Settings.ChartFont.Size, Math.Max(this.Obj.FontSize, this.Obj.DescriptionFontSize));
      // Text is preferred over Description, and the two-character sequence backslash-n is removed
      // rather than turned into a line break.
      string description = this.Obj.Text.DefaultValue(this.Obj.Description.DefaultValue("")).Trim().Replace("\\n", "");
      var descriptionColor = this.Obj.DescriptionTextColor;
      // A transparent description color counts as unset and falls back to the object's main color.
      if (descriptionColor == Drawing.Color.Transparent)
      {
        descriptionColor = this.Obj.Color;
      }

      int x = this.Obj.XDistance;
      int y = this.Obj.YDistance;
      // The usable area is inset 20 pixels at the top, left and right and 40 at the bottom; wx and
      // wy are half its width and height.
      int top = chart.Rect.Top + 20;
      int left = chart.Rect.Left + 20;
      int right = chart.Rect.Right - 20;
      int bottom = chart.Rect.Bottom - 40;
      int wx = (right - left) / 2;
      int wy = (bottom - top) / 2;
      // Right anchors measure x leftward from the right inset and lower anchors measure y upward
      // from the bottom inset, so with a 0,0,400,300 rect, ANCHOR_RIGHT_LOWER and distances 10,5
      // give x 370 and y 255; an anchor not listed leaves the raw distances.
      switch (this.Obj.Anchor)
      {
        case ENUM_ANCHOR_POINT.ANCHOR_LEFT_UPPER:
          x = left + x;
          y = top + y;
          break;
        case ENUM_ANCHOR_POINT.ANCHOR_UPPER:
          x = left + wx + x;
          y = top + y;
          break;
        case ENUM_ANCHOR_POINT.ANCHOR_RIGHT_UPPER:
          x = right - x;
          y = top + y;
          break;
        case ENUM_ANCHOR_POINT.ANCHOR_LEFT:
          x = left + x;
          y = top + wy + y;
          break;
        case ENUM_ANCHOR_POINT.ANCHOR_CENTER:
          x = left + wx + x;
          y = top + wy + y;
          break;
        case ENUM_ANCHOR_POINT.ANCHOR_RIGHT:
          x = right - x;
          y = top + wy + y;
          break;
        case ENUM_ANCHOR_POINT.ANCHOR_LEFT_LOWER:
          x = left + x;
          y = bottom - y;
          break;
        case ENUM_ANCHOR_POINT.ANCHOR_LOWER:
          x = left + wx + x;
          y = bottom - y;
          break;
        case ENUM_ANCHOR_POINT.ANCHOR_RIGHT_LOWER:
          x = right - x;
          y = bottom - y;
          break;
      }

      // The y passed is made relative to the chart's top edge by subtracting chart.Rect.Top.
      yield return new Text(chart, x, y - chart.Rect.Top, description, Locations.Right, GDI.Font(fontName, fontSize), descriptionColor);
    }
  }
}
