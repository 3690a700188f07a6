/*
 * Keeps one timeframe's bars in a Bars frame and mirrors them into parallel MQL-style series (bar
 * records, time, open, high, low, close, volume, spread), all created with the same size and with
 * the newest entry at the left end. Whole bars enter through Add(Bar[]). Add(Tick) either extends
 * the newest bar or opens a new one, using a BarBuilder that persists between calls. Every add
 * writes all nine frames in the same order, so the same position in each frame describes the same
 * bar.
 */
using System.Linq;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Wrappers.MQL.Chart;

namespace EvlaLia.Data.Wrappers.MQL
{
    public class MqlBarFrame
    {
        public readonly int Size;
        public readonly Timeframe Timeframe;
        public readonly ArrayFrame<Bar> Bars;
        public readonly ArrayFrame<MqlChartBar> MqlBars;
        public readonly ArrayFrame<long> MqlTime;
        public readonly ArrayFrame<double> MqlOpen;
        public readonly ArrayFrame<double> MqlHigh;
        public readonly ArrayFrame<double> MqlLow;
        public readonly ArrayFrame<double> MqlClose;
        public readonly ArrayFrame<long> MqlVolume;
        public readonly ArrayFrame<int> MqlSpread;

        /// <summary>
        /// Aggregates ticks for the current period. It is null until the first tick, then replaced
        /// whenever a tick falls outside its period.
        /// </summary>
        private BarBuilder Builder;

        public MqlBarFrame(Timeframe timeframe, int size)
        {
            Timeframe = timeframe;
            Size = size;
            Bars = new ArrayFrame<Bar>(size);
            MqlBars = new ArrayFrame<MqlChartBar>(size);
            MqlTime = new ArrayFrame<long>(size);
            MqlOpen = new ArrayFrame<double>(size);
            MqlHigh = new ArrayFrame<double>(size);
            MqlLow = new ArrayFrame<double>(size);
            MqlClose = new ArrayFrame<double>(size);
            MqlVolume = new ArrayFrame<long>(size);
            MqlSpread = new ArrayFrame<int>(size);
        }

        /// <summary>
        /// Adds the history bars first, then fills each MQL series by projecting the items of Bars
        /// or MqlBars, so Bars has to be updated before the projections run.
        /// </summary>
        public void Add(Bar[] bars)
        {
            Bars.AddLeft(bars);
            MqlBars.AddLeft(Bars.Items.Select(x => x.ToMqlBar()).ToArray());
            MqlTime.AddLeft(MqlBars.Items.Select(x => x.Time.ToMqlDateTime()).ToArray());
            MqlOpen.AddLeft(MqlBars.Items.Select(x => x.Open).ToArray());
            MqlHigh.AddLeft(MqlBars.Items.Select(x => x.High).ToArray());
            MqlLow.AddLeft(MqlBars.Items.Select(x => x.Low).ToArray());
            MqlClose.AddLeft(MqlBars.Items.Select(x => x.Close).ToArray());
            MqlVolume.AddLeft(MqlBars.Items.Select(x => x.Volume).ToArray());
            MqlSpread.AddLeft(MqlBars.Items.Select(x => x.Spread).ToArray());
        }

        public Tick LastTick { get; private set; }
        public MqlTick LastMqlTick { get; private set; }
        
        public void Add(Tick tick)
        {
            LastTick = tick;
            LastMqlTick = tick.ToMqlTick();
            var bar = Bars.LastLeft;

            // On the first tick only, the builder starts at the period that contains the tick. If
            // the newest stored bar belongs to that same period, the builder takes over its open,
            // high, low, close and volume, so the tick extends that bar instead of restarting it.
            if (Builder == null)
            {
                Builder = new BarBuilder(Timeframe, Timeframe.Reset(tick.Ticker, tick.DateTime));
                if (bar != null && Timeframe.AreEqual(tick.Ticker, bar.DateTime, tick.DateTime))
                {
                    Builder.Open = bar.Open32;
                    Builder.High = bar.High32;
                    Builder.Low = bar.Low32;
                    Builder.Close = bar.Close32;
                    Builder.Volume = bar.Volume;
                }
            }

            // A rejected tick belongs to another period, so a fresh builder is started at that
            // tick's period and the tick becomes its first.
            if (!Builder.TryAdd(tick))
            {
                Builder = new BarBuilder(Timeframe, Timeframe.Reset(tick.Ticker, tick.DateTime));
                Builder.Add(tick);
            }

            // If there is no stored bar, or the builder's start time differs from the newest
            // bar's, a new period has begun and the built bar is pushed onto every frame.
            // Otherwise the newest bar is updated in place and each series' newest slot is
            // overwritten, which keeps the frames aligned.
            if (bar == null || bar.DateTime != Builder.DateTime)
            {
                Bars.AddLeft(Builder.ToBar());
                var mqlBar = Bars.LastLeft.ToMqlBar();
                MqlBars.AddLeft(mqlBar);
                MqlTime.AddLeft(mqlBar.Time.ToMqlDateTime());
                MqlOpen.AddLeft(mqlBar.Open);
                MqlHigh.AddLeft(mqlBar.High);
                MqlLow.AddLeft(mqlBar.Low);
                MqlClose.AddLeft(mqlBar.Close);
                MqlVolume.AddLeft(mqlBar.Volume);
                MqlSpread.AddLeft(mqlBar.Spread);
            }
            else
            {
                bar.Open32 = Builder.Open;
                bar.High32 = Builder.High;
                bar.Low32 = Builder.Low;
                bar.Close32 = Builder.Close;
                bar.Volume = Builder.Volume;
                var mqlBar = bar.ToMqlBar();
                MqlBars.LastLeft = bar.ToMqlBar();
                MqlTime.LastLeft = mqlBar.Time.ToMqlDateTime();
                MqlOpen.LastLeft = mqlBar.Open;
                MqlHigh.LastLeft = mqlBar.High;
                MqlLow.LastLeft = mqlBar.Low;
                MqlClose.LastLeft = mqlBar.Close;
                MqlVolume.LastLeft = mqlBar.Volume;
                MqlSpread.LastLeft = mqlBar.Spread;
            }
        }
    }
}
