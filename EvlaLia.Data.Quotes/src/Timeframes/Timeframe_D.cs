/*
 * Day timeframe that groups times into runs of Width days, counted from the first of each month,
 * and aggregates its bars from stored H1 or D1 bars.
 */
using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.IO;
using System;
using System.Collections.Generic;

namespace EvlaLia.Data.Quotes.Timeframes
{
    [Timeframe("D", "Days", 6)]
    public class Timeframe_D : Timeframe
    {
        public Timeframe_D(int id, int width) : base(id, width, TimeSpan.FromDays(width))
        {
            if (Width < 1 || Width > 30)
                throw new NotSupportedException("Day-based timeframe width must be lower than 30".Translate());
        }

        public override DateTime Reset(Ticker ticker, DateTime dateTime)
        {
            // Buckets restart each month. With Width 5, day 13 maps to (12 / 5) * 5 + 1 = day 11,
            // and the last bucket of a month can be shorter than Width days.
            return new DateTime(dateTime.Year, dateTime.Month, (dateTime.Day - 1) / Width * Width + 1, 0, 0, 0);
        }

        public override IEnumerable<Bar> Generate(Ticker ticker, Func<ProgressEnumerator, ProgressEnumerator> progress)
        {
            // D1 bars are aggregated from H1 bars; wider day widths are aggregated from D1 bars.
            if (Width == 1)
                return BarBuilder.Generate(this,
                    (IEnumerable<Bar>)progress(new BarFile.BarEnumerator(ticker.Bars[Timeframe.H1, ticker.TimeZoneConverter])));

            return BarBuilder.Generate(this,
                (IEnumerable<Bar>)progress(new BarFile.BarEnumerator(ticker.Bars[Timeframe.D1, ticker.TimeZoneConverter])));
        }
    }
}
