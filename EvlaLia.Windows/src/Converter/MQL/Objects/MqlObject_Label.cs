/*
 * Draws an OBJ_LABEL as one text primitive anchored to a chart corner, using the pixel offsets of
 * the chart object.
 */
#region System
using System;
using System.Collections.Generic;
using System.Drawing;
#endregion
#region Project
using EvlaLia.Data.Wrappers.MQL;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.Primitives;
#endregion
namespace EvlaLia.Windows.Converter.MQL.Objects;
public class MqlObject_Label : MqlObject
{
    public MqlObject_Label(MqlChartObject obj) : base(obj)
    {
    }

    public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
    {
        // Font name falls back from Font to DescriptionFontName to the chart's font.
        var fontFamilyName = Obj.Font.DefaultValue(Obj.DescriptionFontName.DefaultValue(chart.Settings.ChartFont.Name));
        // Takes the largest of the chart font size and both object sizes, so the label is never
        // smaller than the chart font.
        var fontSize = Math.Max(chart.Settings.ChartFont.Size, Math.Max(Obj.FontSize, Obj.DescriptionFontSize));
        // "\\n" is the two-character sequence backslash-n, which is removed from the text rather
        // than turned into a line break.
        var text = Obj.Text.DefaultValue(Obj.Description.DefaultValue("")).Trim().Replace("\\n", "");
        var color = Obj.DescriptionTextColor;
        if (color == Color.Transparent)
        {
            color = Obj.Color;
        }

        var xDistance = Obj.XDistance;
        var yDistance = Obj.YDistance;

        // Inner margins of 20 px on three sides and 40 px at the bottom.
        var top = chart.Rect.Top + 20;
        var left = chart.Rect.Left + 20;
        var right = chart.Rect.Right - 20;
        var bottom = chart.Rect.Bottom - 40;

        var size = gdi.MeasureString(text, GDI.Font(fontFamilyName, fontSize), true);

        // Right and lower corners subtract the measured size so the text ends at the margin.
        // Example: Rect right 800, bottom 600, XDistance 10, YDistance 5, size 50x12 at
        // CORNER_RIGHT_LOWER gives x=780-10-50=720 and y=560-5-12=543.
        switch (Obj.Corner)
        {
            case ENUM_BASE_CORNER.CORNER_LEFT_UPPER:
                xDistance = left + xDistance;
                yDistance = top + yDistance;
                break;

            case ENUM_BASE_CORNER.CORNER_LEFT_LOWER:
                xDistance = left + xDistance;
                yDistance = bottom - yDistance - size.Height;
                break;

            case ENUM_BASE_CORNER.CORNER_RIGHT_LOWER:
                xDistance = right - xDistance - size.Width;
                yDistance = bottom - yDistance - size.Height;
                break;

            case ENUM_BASE_CORNER.CORNER_RIGHT_UPPER:
                xDistance = right - xDistance - size.Width;
                yDistance = top + yDistance;
                break;
        }

        // x stays absolute while y is made relative to the chart's top.
        yield return new Primitive_Text(chart, xDistance, yDistance - chart.Rect.Top, text, Locations.Right, GDI.Font(fontFamilyName, fontSize), color);
    }
}
