/*
 * Hour timeframe whose bars start at multiples of Width hours from midnight and are aggregated
 * from M1 or H1 bars.
 */
using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.IO;
using System;
using System.Collections.Generic;

namespace EvlaLia.Data.Quotes.Timeframes
{
    [Timeframe("H", "Hours", 5)]
    public class Timeframe_H : Timeframe
    {
        public Timeframe_H(int id, int width) : base(id, width, TimeSpan.FromHours(width))
        {
            // Requiring Width to divide 24 keeps every bucket inside one day; for example, 5 is
            // rejected because 24 % 5 is 4.
            if (Width < 1 || 24%Width > 0)
                throw new NotSupportedException(
                    "Hour-based timeframes must be a divider of 24, like 2, 3, 4, 6, 8, etc".Translate());
        }

        public override DateTime Reset(Ticker ticker, DateTime dateTime)
        {
            // With Width 4, 14:37 maps to 14 / 4 * 4 = 12:00; minutes and seconds are dropped.
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour/Width*Width, 0, 0);
        }

        public override IEnumerable<Bar> Generate(Ticker ticker, Func<ProgressEnumerator, ProgressEnumerator> progress)
        {
            // H1 is built from M1 bars; wider hour widths reuse H1 bars.
            if (Width == 1)
                return BarBuilder.Generate(this,
                    (IEnumerable<Bar>)progress(new BarFile.BarEnumerator(ticker.Bars[Timeframe.M1, ticker.TimeZoneConverter])));

            return BarBuilder.Generate(this,
                (IEnumerable<Bar>)progress(new BarFile.BarEnumerator(ticker.Bars[Timeframe.H1, ticker.TimeZoneConverter])));
        }
    }
}
