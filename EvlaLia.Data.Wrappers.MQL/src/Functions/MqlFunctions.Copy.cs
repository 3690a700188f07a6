using System;
using System.Collections;
using System.Linq;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;
using EvlaLia.Data.Wrappers.MQL.Types;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions
    {
        /// <summary>
        /// The Copy* functions take symbol, timeframe, a start and a count or stop, and the array
        /// to fill. A start held as a long is a time, otherwise a bar position (0 is the newest
        /// bar). After a start time, a long is the stop time and anything else the count. The
        /// array gets the bars in time order, oldest first, and its size is the number copied,
        /// which is also returned; -1 when the array is missing.
        /// </summary>
        public override int CopyClose(params object[] p)
        {
            return CopySeries(p, x => x.Close);
        }

        public override int CopyHigh(params object[] p)
        {
            return CopySeries(p, x => x.High);
        }

        public override int CopyLow(params object[] p)
        {
            return CopySeries(p, x => x.Low);
        }

        public override int CopyOpen(params object[] p)
        {
            return CopySeries(p, x => x.Open);
        }

        public override int CopyTime(params object[] p)
        {
            return CopySeries(p, x => x.Time.ToMqlDateTime());
        }

        public override int CopyTickVolume(params object[] p)
        {
            return CopySeries(p, x => x.TickVolume);
        }

        public override int CopyRealVolume(params object[] p)
        {
            return CopySeries(p, x => x.Volume);
        }

        public override int CopySpread(params object[] p)
        {
            return CopySeries(p, x => x.Spread);
        }

        /// <summary>
        /// Fills the script's rates structures, creating the ones the array doesn't hold yet.
        /// </summary>
        public override int CopyRates(params object[] p)
        {
            MqlChartBar[] bars;
            object array;
            if (!SelectBars(p, out bars, out array))
                return -1;

            MqlArrayWrapper arr = new MqlArrayWrapper(array);
            arr.Resize(bars.Length);
            IList list = arr.Data;
            Type itemType = list.GetType().GetElementType() ?? list.GetType().GetGenericArguments()[0];
            for (int i = 0; i < bars.Length; i++)
            {
                object item = list[i] ?? Activator.CreateInstance(itemType);
                new MqlRatesWrapper(item)
                {
                    time = bars[i].Time.ToMqlDateTime(),
                    open = bars[i].Open,
                    high = bars[i].High,
                    low = bars[i].Low,
                    close = bars[i].Close,
                    tick_volume = bars[i].TickVolume,
                    real_volume = bars[i].Volume,
                    spread = bars[i].Spread,
                };
                list[i] = item;
            }
            return bars.Length;
        }

        /// <summary>
        /// Needs the tick history of a symbol, which the charts don't keep; only the last tick is
        /// known.
        /// </summary>
        [NotImplemented]
        public override int CopyTicks(params object[] p)
        {
            throw new NotImplementedException();
        }

        private int CopySeries(object[] p, Func<MqlChartBar, object> value)
        {
            MqlChartBar[] bars;
            object array;
            if (!SelectBars(p, out bars, out array))
                return -1;

            MqlArrayWrapper arr = new MqlArrayWrapper(array);
            arr.Resize(bars.Length);
            IList list = arr.Data;
            Type itemType = list.GetType().GetElementType() ?? list.GetType().GetGenericArguments()[0];
            for (int i = 0; i < bars.Length; i++)
                list[i] = value(bars[i]).CastValue(itemType);
            return bars.Length;
        }

        /// <summary>
        /// Reads the arguments the Copy* functions share and returns the chosen bars oldest first.
        /// </summary>
        private bool SelectBars(object[] p, out MqlChartBar[] bars, out object array)
        {
            FunctionParameters parameters = Parameters(p);
            string symbol = parameters.Next("");
            ENUM_TIMEFRAMES timeframe = parameters.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
            bool byTime = parameters[2].Is<long>();
            bool byStop = byTime && parameters[3].Is<long>();
            long start = parameters.Next(0L);
            long countOrStop = parameters.Next(0L);
            array = parameters.Next<object>(null);
            bars = null;
            if (array == null)
                return false;

            MqlChartBar[] all = Wrapper.GetChart(symbol, timeframe).Bars;
            if (byStop)
            {
                // Both times are inclusive, and either may come first.
                long from = Math.Min(start, countOrStop);
                long to = Math.Max(start, countOrStop);
                bars = all.Where(x => x.Time.ToMqlDateTime() >= from && x.Time.ToMqlDateTime() <= to).Reverse().ToArray();
                return true;
            }

            // A start time is turned into the position of the first bar not later than it.
            int position = byTime ? Array.FindIndex(all, x => x.Time.ToMqlDateTime() <= start) : (int)start;
            if (position < 0)
                position = all.Length;
            int count = (int)Math.Max(0, Math.Min(countOrStop, all.Length - position));
            bars = all.Skip(position).Take(count).Reverse().ToArray();
            return true;
        }
    }
}
