/*
 * Plots on-balance volume as one line. The running total adds a bar's volume when its source price
 * rises from the previous bar and subtracts it when the price falls. Missing volumes are filled
 * from the ticker's volume calculator before use.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.Indicators
{
    [Indicator("On Balance Volume")]
    public class Indicator_OnBalanceVolume : Indicator
    {
        [EnumProperty("Source", "Source")]
        public Sources Source;

        [ColorProperty("Color", "Color")]
        public Color Color = Color.LightSeaGreen;

        [EnumProperty("Style", "Style")]
        public LineStyles Style;

        [IntProperty("Thickness", "Thickness", true, MinValue = 1)]
        public int Thickness = 1;

        public override int MinBarCount 
        { 
            get { return 0; } 
        }

        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {
            var bars = chart.MultiChart.Bars;
            var allDates = bars.Select(x => x.DateTime).ToArray();
            var allValues = new double[allDates.Length];
            var value = 0d;
            // prevPrice starts at zero, so bar 1 adds its volume whenever its price is above zero.
            // Bar 0 is skipped and keeps the value zero.
            var prevPrice = 0d;
            var volumeCalculator = chart.MultiChart.Ticker.GetVolumeCalculator(chart.Timeframe);
            for (var barNumber = 1; barNumber < bars.Length; barNumber++)
            {
                var bar = bars[barNumber];
                // The filled volume is written into the bar itself, so any later reader of this
                // bar sees the calculator's value.
                if (bar.Volume == 0) bar.Volume = volumeCalculator[bar.DateTime];
                var price = GetPriceFromSource(bar, Source);
                // An unchanged price leaves the total as it is. Example: a total of 500 and a rise
                // with volume 200 give 700. A later fall with volume 50 gives 650.
                if (price > prevPrice) value += bar.Volume;
                else if (price < prevPrice) value -= bar.Volume;
                allValues[barNumber] = value;
                prevPrice = price;
            }
            yield return new Primitive_Lines(chart, gdi.Pen(Color, Thickness, Style), ToPoints(allDates, allValues));
        }

        public override string ToString()
        {
            return "On Balance Volume";
        }
    }
}
