/*
 * Builds a crosshair at the mouse. It yields a dashed horizontal level at the price under the
 * cursor on the chart the cursor is over. It also yields a dashed vertical line at the date under
 * the cursor, when the x position maps to a date.
 */
using EvlaLia.Windows.Charts.Primitives;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace EvlaLia.Windows.Charts.Helpers
{
    public class Helper_Cross : Helper
    {
        /// <summary>
        /// Copied into the DrawLine flag of both crosshair primitives.
        /// </summary>
        public bool DrawLines = true;
        public override IEnumerable<Primitive> Primitives(MultiChart multiChart, GDI gdi)
        {
            if (multiChart.Ticker == null)
            {
                yield break;
            }

            // Returns early when the mouse is over no chart.
            Chart chart = multiChart.GetChart(multiChart.MousePoint);
            if (chart == null)
            {
                yield break;
            }

            // Mouse Y goes to chart Y and then to a price on the hovered chart.
            double value = chart.YToValue(chart.ScreenToY(multiChart.MousePoint.Y));
            yield return new Primitive_HorizontalLevel(chart, gdi.Pen(multiChart.Settings.Colors.CrossColor, DashStyle.Dash), value, chart.Settings.Colors.DrawingToolTextColor, null) { DrawLine = DrawLines};

            var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
            // The vertical line is skipped when the x position has no matching date.
            if (dateTime.HasValue)
            {
                yield return new Primitive_VerticalLine(chart, gdi.Pen(multiChart.Settings.Colors.CrossColor, DashStyle.Dash), dateTime.Value) { DrawLine = DrawLines};
            }
        }

        /// <summary>
        /// Always false, so the crosshair is never highlighted.
        /// </summary>
        public override bool HitTest(MultiChart multiChart)
        {
            return false;
        }
    }
}
