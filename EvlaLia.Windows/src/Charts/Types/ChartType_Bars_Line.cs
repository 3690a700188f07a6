/*
 * Draws bars as a line joining consecutive closes and names the chart after the selected Price
 * source.
 */
using System.Runtime.CompilerServices;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Windows.Charts.Cache;
using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;
using global::System;
using global::System.Collections.Generic;
using global::System.Drawing;
using global::System.Linq;
using global::System.Runtime.CompilerServices;

namespace EvlaLia.Windows.Charts.Types
{
    [ChartType("Bars_Line", "Line", 4)]
    public class ChartType_Bars_Line : ChartType_Bars
    {
        [EnumProperty("Price", "Price")]
        public ChartObject.Sources Price;

        /// <summary>
        /// The name fills the translated "{0} Line" pattern with the translated text of the Price
        /// value. The second argument to Translate is the enum type name and the value joined by a
        /// dot.
        /// </summary>
        public override string Name => Format.R(EvlaLia.Extentions.Translate("{0} Line"), EvlaLia.Extentions.Translate(Price.ToString(), Price.GetType().Name + "." + Price));

        protected override void DrawBar(GDI gdi, Bar bar, int x, Bar prevBar)
        {
            // The first bar has no predecessor and draws nothing. Otherwise the previous close is
            // placed one bar step, BarWidth plus BarSpacing, to the right of x.
            if (prevBar != null)
                Chart.DrawLine(gdi, gdi.LineChartPen, x + Chart.Settings.BarWidth + Chart.Settings.BarSpacing, Chart.ValueToY(prevBar.Close), x, Chart.ValueToY(bar.Close));
        }
    }
}
