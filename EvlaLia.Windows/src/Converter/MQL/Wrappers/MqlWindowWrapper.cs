/*
 * Exposes a chart's price range and its coordinate-to-time and coordinate-to-price conversions to
 * MQL code, returning zero or DateTime.MinValue from every member when no chart is given.
 */
using System;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Windows.Charts;


namespace EvlaLia.Windows.Converter.MQL.Wrappers
{
    public class MqlWindowWrapper : MqlChartWindow
    {
        private readonly Chart Chart;
        public MqlWindowWrapper(Chart chart)
        {
            Chart = chart;
        }

        public override double PriceMin => Chart == null ? 0 : Chart.MinValue;
        public override double PriceMax => Chart == null ? 0 : Chart.MaxValue;

        /// <summary>
        /// Also falls back to DateTime.MinValue when the multi-chart cannot map x to a time.
        /// </summary>
        public override DateTime XToDateTime(int x) => Chart == null ? DateTime.MinValue : Chart.MultiChart.XToDateTime(x) ?? DateTime.MinValue;
        public override double YToPrice(int y) => Chart == null ? 0 : Chart.YToValue(y);
    }
}
