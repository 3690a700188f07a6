/*
 * Declares a chart indicator named "Max Profit/Drawdown" whose public fields give the property
 * editor a color, thickness and line style for a profit line and for a drawdown line. Primitives
 * yields an empty sequence, so no lines reach the chart, and a MinBarCount of 0 puts no bar
 * requirement on it.
 */
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;
using System.Collections.Generic;
using System.Drawing;

namespace EvlaLia.Windows.Charts.Indicators
{
    [Indicator("Max Profit/Drawdown")]
    public class Indicator_Account_MaxProfitDrawdown : Indicator
    {
        [ColorProperty("ProfitColor", "Profit Color")]
        public Color ProfitColor = Color.Green;

        [IntProperty("ProfitThickness", "Profit Thickness", true, MinValue = 1)]
        public int ProfitThickness = 1;

        [EnumProperty("ProfitStyle", "Profit Style")]
        public LineStyles ProfitStyle = LineStyles.Solid;

        [ColorProperty("DrawdownColor", "Drawdown Color")]
        public Color DrawdownColor = Color.Red;

        [IntProperty("DrawdownThickness", "Drawdown Thickness", true, MinValue = 1)]
        public int DrawdownThickness = 1;

        [EnumProperty("DrawdownStyle", "Drawdown Style")]
        public LineStyles DrawdownStyle = LineStyles.Solid;

        public override int MinBarCount => 0;

        /// <summary>
        /// Ends at once, so the chart gets no primitives whatever the settings are.
        /// </summary>
        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {
            yield break;
        }

        public override string ToString()
        {
            return "Max Profit/Drawdown";
        }
    }
}
