/*
 * Exposes a chart's name, fixed value bounds and level lines to the property editor, reading and
 * writing straight through to the wrapped Chart. Numeric settings travel as strings: input that
 * cannot be parsed clears a bound, and the levels list keeps only the numbers it can parse.
 */
using EvlaLia.Windows.Editors.Attributes;
using System;
using System.Drawing;
using System.Linq;

namespace EvlaLia.Windows.Charts.Types
{
    public class IndicatorChartProperties
    {
        private readonly Chart Chart;

        public IndicatorChartProperties(Chart chart)
        {
            Chart = chart;
        }

        [StringProperty("Name", "Chart name")]
        public string Name
        {
            get => Chart.Name;
            set => Chart.Name = value;
        }

        [StringProperty("FixedMinimum", "Fixed Minimum")]
        public string FixedMinimum
        {
            // A null bound shows as an empty string, and entering an empty or non-numeric string
            // sets it back to null.
            get => Chart.FixedMinimum == null ? "" : Chart.FixedMinimum.ToString();
            set
            {
                if (Format.IsDouble(value))
                    Chart.FixedMinimum = Format.ToDouble(value, 0d);
                else
                    Chart.FixedMinimum = null;
            }
        }

        [StringProperty("FixedMaximum", "Fixed Maximum")]
        public string FixedMaximum
        {
            // Uses the same string mapping as FixedMinimum.
            get => Chart.FixedMaximum == null ? "" : Chart.FixedMaximum.ToString();
            set
            {
                if (Format.IsDouble(value))
                    Chart.FixedMaximum = Format.ToDouble(value, 0d);
                else
                    Chart.FixedMaximum = null;
            }
        }

        [StringProperty("Levels", "Levels")]
        public string Levels
        {
            // Levels round-trip as space-separated numbers; "30 abc 70" is stored as 30 and 70,
            // because the token that fails Format.IsDouble is dropped.
            get => string.Join(" ", Chart.Levels);
            set => Chart.Levels = value.SplitWithoutEmptyEntries(" ", System.StringSplitOptions.RemoveEmptyEntries)
                .Where(x => Format.IsDouble(x)).Select(x => Format.ToDouble(x, 0d)).ToArray();
        }

        [ColorProperty("LevelsLineColor", "Levels Line Color")]
        public Color LevelsLineColor
        {
            get => Chart.LevelsLineColor;
            set => Chart.LevelsLineColor = value;
        }

        [ColorProperty("LevelsTextColor", "Levels Text Color")]
        public Color LevelsTextColor
        {
            get => Chart.LevelsTextColor;
            set => Chart.LevelsTextColor = value;
        }

        [EnumProperty("LevelsStyle", "Levels Style")]
        public LineStyles LevelsStyle
        {
            get => Chart.LevelsStyle;
            set => Chart.LevelsStyle = value;
        }

        /// <summary>
        /// The editor attribute sets a minimum of 1 for the level line thickness.
        /// </summary>
        [IntProperty("LevelsThickness", "Levels Thickness", true, MinValue = 1)]
        public int LevelsThickness
        {
            get => Chart.LevelsThickness;
            set => Chart.LevelsThickness = value;
        }
    }
}
