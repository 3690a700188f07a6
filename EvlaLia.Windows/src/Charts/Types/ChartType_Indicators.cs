/*
 * Draws a chart panel that holds only indicators. Draw first gathers the value range of every
 * indicator's primitives, then pads and adjusts it and sets the chart's value scale. It then draws
 * the grid, the level lines and each indicator, and finally writes one text line per indicator.
 * DefaultChartName gives the panel's default title, and MagnetPrice gives the value under a screen
 * point.
 */
using System.Runtime.CompilerServices;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Windows.Editors.Attributes;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace EvlaLia.Windows.Charts.Types
{
    public class ChartType_Indicators : ChartType
    {
        public override string DefaultChartName
        {
            get
            {
                // With no indicators, or a null first one, the name falls back to "Indicator".
                // Otherwise the first indicator's Name and TypeName are passed through
                // DefaultValue.
                if (Chart.Indicators.Count == 0) return "Indicator";

                var indicator = Chart.Indicators[0];

                return indicator != null ? EvlaLia.Extentions.DefaultValue(indicator.Name, indicator.TypeName) : "Indicator";
            }
        }

        public override void Draw(GDI gdi)
        {
            if (Chart.MultiChart.Ticker == null) return;

            if (Chart.MultiChart.Bars.Length == 0) return;

            double maxValue = double.MinValue;
            double minValue = double.MaxValue;

            foreach (var primitive in Chart.Indicators.SelectMany(indicator => indicator.Primitives(Chart, gdi)))
            {
                if (primitive.MinValue < minValue) minValue = primitive.MinValue;

                if (primitive.MaxValue > maxValue) maxValue = primitive.MaxValue;
            }

            Chart.MinValue = minValue;
            Chart.MaxValue = maxValue;

            // If no primitive reported a bound, the scale falls back to 0 to 1 and nothing is
            // drawn, not even the grid.
            if (Chart.MaxValue == double.MinValue || Chart.MinValue == double.MaxValue)
            {
                Chart.MaxValue = 1;
                Chart.MinValue = 0;

                return;
            }

            Chart.Precision = 0;

            // Padding adds a tenth of the zoomed range on each side. For example, min 20, max 80
            // and VerticalZoom 2 give a range of 30, a pad of 3 and bounds of 17 to 83. Fixed
            // bounds then override the padded ones.
            var valueDiff = (Chart.MaxValue - Chart.MinValue) / Chart.VerticalZoom;
            Chart.MaxValue += valueDiff / 10;
            Chart.MinValue -= valueDiff / 10;

            if (Chart.FixedMinimum.HasValue) Chart.MinValue = Chart.FixedMinimum.Value;

            if (Chart.FixedMaximum.HasValue) Chart.MaxValue = Chart.FixedMaximum.Value;

            valueDiff = Chart.MaxValue - Chart.MinValue;

            // A flat range would divide by zero below. For example, every value equal to 5 with no
            // fixed bounds becomes a scale of 0 to 6.
            if (valueDiff == 0)
            {
                Chart.MinValue = 0;
                Chart.MaxValue += 1;
                valueDiff = Chart.MaxValue - Chart.MinValue;
            }

            // ValueAspectRatio is pixels per value unit, so VerticalScroll in pixels shifts both
            // bounds by the same value distance.
            Chart.ValueAspectRatio = Chart.Rect.Height / valueDiff;
            Chart.MinValue += Chart.VerticalScroll / Chart.ValueAspectRatio;
            Chart.MaxValue += Chart.VerticalScroll / Chart.ValueAspectRatio;
            {
                using (gdi.Surface.BeginLayer()) Chart.DrawHorizontalGrid(gdi);

                foreach (var level in Chart.Levels)
                {
                    Chart.MultiChart.Add(new Primitives.Primitive_HorizontalLevel(Chart, Chart.LevelsPen(gdi), level, Chart.LevelsTextColor, null));
                }

                foreach (var indicator in Chart.Indicators)
                {
                    // Each indicator gets its own layer, with Draw called before DrawPrimitives.
                    using (gdi.Surface.BeginLayer())
                    {
                        indicator.Draw(Chart, gdi);
                        indicator.DrawPrimitives(gdi);
                    }
                }

                var debugText = "";
                foreach (var indicator in Chart.Indicators)
                {
                    debugText += indicator.Name;
                    // MaxSubstring cuts every current value to at most six characters. State
                    // follows directly after the values with no separator.
                    if (indicator.CurrentValues.Length > 0) debugText += " " + string.Join(" ", indicator.CurrentValues.Select(x => EvlaLia.Extentions.MaxSubstring(x.ToString(), 0, 6)));
                    debugText += indicator.State;
                    debugText += "\n";
                }

                Chart.DrawText(gdi, Chart.Settings.ChartFont, Chart.Settings.Colors.GridTextColor, 3, 3, debugText);
            }
        }

        public override double MagnetPrice(Point point)
        {
            // Returns the raw value at the pointer's Y, with no snapping to data.
            return Chart.YToValue(Chart.ScreenToY(point.Y));
        }
    }
}
