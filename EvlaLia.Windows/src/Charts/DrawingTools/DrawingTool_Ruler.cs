/*
 * Measures between two points on one chart. It shows the distance in bars, the value difference
 * and, on the first chart, the money value of that difference for the set order volume. While
 * drawing, the first point follows the mouse until the button goes down, which fixes it and
 * creates the second point. The second point then follows the mouse until the button is released,
 * which saves the tool. Draw paints directly through the chart and yields no primitives, so its
 * body runs only when the result is enumerated. Each point gets a vertical marker, a date label
 * under the chart area and a horizontal level added to the multi-chart.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Windows.Charts.Primitives;

#endregion

namespace EvlaLia.Windows.Charts.DrawingTools
{
    public class DrawingTool_Ruler : DrawingTool<DrawingTool_Ruler.CurrentContext>
    {
        /// <summary>
        /// Order size used to turn the value difference into money on the first chart.
        /// </summary>
        public double OrderVolume;

        protected ChartPoint Point1;
        protected ChartPoint Point2;

        protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
        {
            if (Point1 == null)
                yield break;
            DrawPoint(multiChart, gdi, Point1);
            // Points on different charts get only their own markers, since the connecting line and
            // the label use one pane's value scale.
            if (Point2 == null || Point1.ChartIndex != Point2.ChartIndex)
                yield break;
            DrawPoint(multiChart, gdi, Point2);
            var chart = multiChart.Charts[Point1.ChartIndex];
            var x1 = multiChart.DateTimeToX(Point1.DateTime);
            var y1 = chart.ValueToY(Point1.Value);
            var x2 = multiChart.DateTimeToX(Point2.DateTime);
            var y2 = chart.ValueToY(Point2.Value);
            chart.DrawSmoothLine(gdi, gdi.DrawingToolSelectedPen, x1, y1, x2, y2);
            // Pixel distance divided by one bar's pitch gives the bar count, e.g. 60 pixels with
            // spacing 2 and width 4 gives 10.
            var bars = (x2 - x1) / (multiChart.Settings.BarSpacing + multiChart.Settings.BarWidth);
            var diff = Point2.Value - Point1.Value;
            var s = bars + " bars ";
            s += chart.ValueDiffToString(diff) + " ";
            if (chart == multiChart.FirstChart)
            {
                var volume = OrderVolume;
                var lotSize = multiChart.Simulation.Account.GetLotSize(multiChart.Ticker.Name);
                // Money is volume times the account's lot size for the ticker times the value
                // difference.
                var price = volume * lotSize * diff;
                s += Format.FormatMoney(price, multiChart.Simulation.Account.CurrencyFormatting);
            }
            // The label is drawn only when both the bar count and the value difference are
            // nonzero.
            if (bars != 0 && diff != 0)
            {
                var size1 = gdi.MeasureString(s, chart.Settings.ChartFont, false);
                var size2 = gdi.MeasureString(s, chart.Settings.ChartFont, true);
                // The box starts at the second point, and the text is centered in it by half the
                // width difference between the two measurements.
                chart.FillRectangle(gdi, gdi.DrawingToolInverseBrush, x2, y2, x2 + 1 + size2.Width,
                    y2 + 1 + size2.Height);
                chart.DrawText(gdi, chart.Settings.ChartFont, chart.Settings.Colors.DrawingToolTextColor,
                    x2 + 1 + (size2.Width - size1.Width) / 2, y2 + 1, s);
            }
        }

        private void DrawPoint(MultiChart multiChart, GDI gdi, ChartPoint point)
        {
            var x = multiChart.DateTimeToX(point.DateTime);
            // A result of -1 skips the whole marker, including the horizontal level.
            if(x == -1) return;
            // The line runs down to the client height plus 3 pixels, where the date label below it
            // begins.
            multiChart.DrawLine(gdi, gdi.DrawingToolSelectedPen, x, 1, x, multiChart.ClientRect.Height + 3);
            var s = multiChart.DateTimeToString(point.DateTime);
            var size1 = gdi.MeasureString(s, multiChart.Settings.ChartFont, false);
            var size2 = gdi.MeasureString(s, multiChart.Settings.ChartFont, true);
            multiChart.FillRectangle(gdi, gdi.DrawingToolInverseBrush, x - size2.Width/2, multiChart.ClientRect.Height + 3,
                x + size2.Width/2, multiChart.ClientRect.Height + 3 + size1.Height);
            multiChart.DrawText(gdi, multiChart.Settings.ChartFont, multiChart.Settings.Colors.DrawingToolTextColor,
                x - size1.Width/2, multiChart.ClientRect.Height + 3, s);
            // The index is range-checked before GetChart, and the level is skipped when it falls
            // outside the chart list.
            if (point.ChartIndex < 0 || point.ChartIndex >= multiChart.Charts.Count)
                return;
            var chart = multiChart.GetChart(point.ChartIndex);
            if(chart == null) return;
            multiChart.Add(new Primitive_HorizontalLevel(chart, gdi.DrawingToolSelectedPen, point.Value,
                chart.Settings.Colors.DrawingToolTextColor, null));
        }

        protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
        {
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null)
                return null;
            switch (context.Mode)
            {
                case Modes.Drawing:

                    var dt = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (dt == null)
                        return null;

                    // Before the button goes down, Point2 is null and Point1 is replaced on every
                    // move. After that, the same Point2 object is updated in place.
                    if (Point2 == null)
                        Point1 = new ChartPoint
                        {
                            DateTime = dt.Value,
                            ChartIndex = multiChart.Charts.IndexOf(chart),
                            Value = chart.YToValue(chart.ScreenToY(multiChart.MousePoint.Y))
                        };
                    else
                    {
                        Point2.DateTime = dt.Value;
                        Point2.ChartIndex = multiChart.Charts.IndexOf(chart);
                        Point2.Value = chart.YToValue(chart.ScreenToY(multiChart.MousePoint.Y));
                    }
                    return Cursors.Cross;
            }
            return null;
        }

        protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
        {
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null)
                return null;
            switch (context.Mode)
            {
                case Modes.Drawing:
                    var dt = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (dt == null)
                        return null;
                    Point2 = new ChartPoint
                    {
                        DateTime = dt.Value,
                        ChartIndex = multiChart.Charts.IndexOf(chart),
                        Value = chart.YToValue(chart.ScreenToY(multiChart.MousePoint.Y))
                    };
                    return Cursors.Cross;
            }
            return null;
        }

        protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
        {
            // Any release ends measuring, whatever the current mode.
            context.Mode = Modes.Saved;
            return null;
        }

        public override void Clone(DrawingTool tool)
        {
        }

        #region Overrides of DrawingTool

        public override string Name => "Ruler".Translate();

        #endregion

        /// <summary>
        /// One end of the measurement: the pane index in the multi-chart, the bar time and the
        /// value on that pane's scale.
        /// </summary>
        protected class ChartPoint
        {
            public int ChartIndex;
            public DateTime DateTime;
            public double Value;
        }

        public class CurrentContext : Context
        {
        }
    }
}
