/*
 * Draws price bars for a ticker and timeframe, with each subclass choosing the glyph for a single
 * bar. PrepareDraw pulls bars from GetBars, right-most first, through UpdateDateTimes, which
 * records each bar time in the shared MultiChart.DateTimes list, then reverses them so Bars runs
 * oldest to newest and fills in missing volumes. Draw fits the value axis to the newest visible
 * bars, paints grid and bars from RightBarX leftward, draws chart and multi-chart indicators, runs
 * the lazily built Backtester up to the simulation time and lastly draws the experts with it.
 * MagnetPrice and GetBarAt find bars through Bars and the MultiChart bar cache.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Windows.Charts.Experts;
using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Charts.Cache;

namespace EvlaLia.Windows.Charts.Types
{
    public abstract class ChartType_Bars : ChartType
    {
        public override string DefaultChartName => Ticker.Name;

        public override void PrepareDraw()
        {
            Ticks = new Tick[0];
            // ToArray drains the lazy UpdateDateTimes iterator, so its lock on DateTimes is held
            // for the whole GetBars enumeration and released here; DateTimes ends up right to left
            // while Bars is left to right.
            Bars  = UpdateDateTimes(GetBars()).Reverse().ToArray();

            if (MultiChart.UsesVolumes)
            {
                // Only when the multi-chart shows volumes is the calculator fetched; bars whose
                // Volume is 0 then take the calculator's value for their DateTime.
                VolumeCalculator = MultiChart.Ticker.GetVolumeCalculator(Timeframe);
                for (var i = 0; i < Bars.Length; ++i)
                {
                    if (Bars[i].Volume == 0)
                    {
                        Bars[i].Volume = VolumeCalculator[Bars[i].DateTime];
                    }
                }
            }
        }
        EvlaLia.Windows.Charts.Experts.Backtester _backtester;
        EvlaLia.Windows.Charts.Experts.Backtester Backtester
        {
            get
            {
                // Created on first use with a snapshot of the chart's experts, simulation, ticker
                // and timeframe; Draw discards it when the expert count changes.
                return _backtester
                       ?? (_backtester
                           = new EvlaLia.Windows.Charts.Experts.Backtester
                           {
                               Experts    = Chart.Experts.ToArray(),
                               Simulation = MultiChart.Simulation,
                               Ticker     = Ticker,
                               Timeframe  = Timeframe
                           });
            }
        }

        public Bar[]     Bars  = new Bar[0];
        public Tick[]    Ticks = new Tick[0];

        /// <summary>
        /// Renko bricks are boxes as wide as BarWidth plus BarSpacing, with the fill inset by one
        /// pixel and two shadow lines offset by one pixel on the right and bottom edges. Example:
        /// BarWidth 8 and BarSpacing 2 give a box from x-5 to x+5.
        /// </summary>
        void DrawRenkoBar(GDI gdi, Bar bar, int x)
        {
            // A rising brick spans Close at the top to Open at the bottom; Open equal to Close
            // falls to the falling branch.
            if (bar.Open < bar.Close)
            {
                Chart.DrawRectangle(gdi,
                                    gdi.BullBarPen,
                                    x - Chart.Settings.BarWidth / 2 - Chart.Settings.BarSpacing / 2,
                                    Chart.ValueToY(bar.Close),
                                    x + Chart.Settings.BarWidth / 2 + Chart.Settings.BarSpacing / 2,
                                    Chart.ValueToY(bar.Open));

                Chart.FillRectangle(gdi,
                                    gdi.BullCandleBrush,
                                    x                                      - Chart.Settings.BarWidth / 2 + 1 -
                                    Chart.Settings.BarSpacing / 2,
                                    Chart.ValueToY(bar.Close) + 1,
                                    x                                      + Chart.Settings.BarWidth / 2 - 1 +
                                    Chart.Settings.BarSpacing / 2,
                                    Chart.ValueToY(bar.Open)  - 1);

                Chart.DrawLine(gdi,
                               gdi.BullBarShadowPen,
                               x + Chart.Settings.BarWidth / 2 + 1 + Chart.Settings.BarSpacing / 2,
                               Chart.ValueToY(bar.Close) + 1,
                               x + Chart.Settings.BarWidth / 2 + 1 + Chart.Settings.BarSpacing / 2,
                               Chart.ValueToY(bar.Open) + 1
                              );

                Chart.DrawLine(gdi,
                               gdi.BullBarShadowPen,
                               x - Chart.Settings.BarWidth / 2 + 1 - Chart.Settings.BarSpacing / 2,
                               Chart.ValueToY(bar.Open) + 1,
                               x + Chart.Settings.BarWidth / 2 + Chart.Settings.BarSpacing / 2,
                               Chart.ValueToY(bar.Open) + 1
                              );
            }
            else
            {
                // A falling brick spans Open at the top to Close at the bottom, and its bottom
                // shadow follows Close.
                Chart.DrawRectangle(gdi,
                                    gdi.BearBarPen,
                                    x - Chart.Settings.BarWidth / 2 - Chart.Settings.BarSpacing / 2,
                                    Chart.ValueToY(bar.Open),
                                    x + Chart.Settings.BarWidth / 2 + Chart.Settings.BarSpacing / 2,
                                    Chart.ValueToY(bar.Close));
                Chart.FillRectangle(gdi,
                                    gdi.BearCandleBrush,
                                    x                                      - Chart.Settings.BarWidth / 2 + 1 -
                                    Chart.Settings.BarSpacing / 2,
                                    Chart.ValueToY(bar.Open)  + 1,
                                    x                                      + Chart.Settings.BarWidth / 2 - 1 +
                                    Chart.Settings.BarSpacing / 2,
                                    Chart.ValueToY(bar.Close) - 1);

                Chart.DrawLine(gdi,
                               gdi.BearBarShadowPen,
                               x + Chart.Settings.BarWidth / 2 + 1 + Chart.Settings.BarSpacing / 2,
                               Chart.ValueToY(bar.Close) + 1,
                               x + Chart.Settings.BarWidth / 2 + 1 + Chart.Settings.BarSpacing / 2,
                               Chart.ValueToY(bar.Open) + 1
                              );
                Chart.DrawLine(gdi,
                               gdi.BearBarShadowPen,
                               x - Chart.Settings.BarWidth / 2 + 1 - Chart.Settings.BarSpacing / 2,
                               Chart.ValueToY(bar.Close) + 1,
                               x + Chart.Settings.BarWidth / 2 + Chart.Settings.BarSpacing / 2,
                               Chart.ValueToY(bar.Close) + 1
                              );
            }
        }

        /// <summary>
        /// Called once per visible bar with its center x and the bar drawn just before it, which
        /// sits one slot to the right.
        /// </summary>
        protected abstract void DrawBar(GDI gdi, Bar bar, int x, Bar prevBar);

        public override void Draw(GDI gdi)
        {
            // Only the count is compared, so the backtester is rebuilt when experts are added or
            // removed.
            if (Backtester.Experts.Length != Chart.Experts.Count)
            {
                _backtester = null;
            }

            // MaxValue of 0 marks that no bar has been seen yet, so the first visible bar seeds
            // both bounds and the maximum volume.
            Chart.MaxValue = 0;
            Chart.MinValue = 0;
            var maxVolume = 0L;
            Chart.Precision    = 0;
            Bar[] forwardBars =   Bars;

            // Only the newest PointCount bars decide the scale; older bars in Bars may still be
            // drawn below.
            int length = Math.Min(MultiChart.PointCount, forwardBars.Length);
            for (var i = 0; i < length; ++i)
            {
                var bar = forwardBars[forwardBars.Length - 1 - i]; // Reverse
                Chart.Precision = Math.Max(bar.Precision, Chart.Precision);
                if (Chart.MaxValue == 0)
                {
                    Chart.MaxValue = bar.High;
                    Chart.MinValue   = bar.Low;
                    maxVolume        = bar.Volume;
                }
                if (bar.High > Chart.MaxValue)
                {
                    Chart.MaxValue = bar.High;
                }
                if (bar.Low < Chart.MinValue)
                {
                    Chart.MinValue = bar.Low;
                }
                if (bar.Volume > maxVolume)
                {
                    maxVolume = bar.Volume;
                }
            }
            // Example: lows 100 and highs 110 at zoom 1 give a span of 10, padded by 2 to 98..112;
            // at zoom 2 the span is 5, the bounds shrink by 2.5 each to 102.5..107.5, then pad by
            // 1 to 101.5..108.5.
            var valueRange =  Chart.MaxValue - Chart.MinValue;
            valueRange       /= Chart.VerticalZoom;
            if (Chart.VerticalZoom > 1)
            {
                Chart.MaxValue -= valueRange * (Chart.VerticalZoom - 1) / 2;
                Chart.MinValue += valueRange * (Chart.VerticalZoom - 1) / 2;
            }
            Chart.MaxValue += valueRange / 5;
            Chart.MinValue -= valueRange / 5;

            valueRange = Chart.MaxValue - Chart.MinValue;
            // A flat or empty set of bars leaves a zero span; the axis then becomes 0 up to
            // MaxValue + 1 to avoid dividing by zero below. With no bars at all it is 0..1.
            if (valueRange == 0)
            {
                Chart.MinValue = 0;
                Chart.MaxValue++;
                valueRange = Chart.MaxValue - Chart.MinValue;
            }
            // Pixels per value unit; VerticalScroll is in pixels, so it is divided by this ratio
            // before shifting both bounds.
            Chart.ValueAspectRatio = Chart.Rect.Height / valueRange;
            Chart.MinValue += Chart.VerticalScroll / Chart.ValueAspectRatio;
            Chart.MaxValue += Chart.VerticalScroll / Chart.ValueAspectRatio;

            using (gdi.Surface.BeginLayer())
            {
                Chart.DrawHorizontalGrid(gdi);
            }

            using (gdi.Surface.BeginLayer())
            {
                Chart.SetClipRect(gdi);
                // Bars are laid out right to left: the newest sits at RightBarX and each older one
                // one BarDistance further left.
                var barCenterX      = MultiChart.RightBarX;
                Bar   previousForwardBar = null;
                for (var i = 0; i < forwardBars.Length; ++i)
                {
                    var forwardBar = forwardBars[forwardBars.Length - 1 - i]; // Reverse
                    
                    // Drawing stops once the center is within 5 pixels of the left edge, so bars
                    // past it are not painted.
                    if (barCenterX < 5)
                        break;

                    // A null entry draws nothing but still takes up a slot.
                    if (forwardBar != null)
                    {
                        // The Renko timeframe overrides the subclass glyph, so every Bars chart
                        // shows bricks for it.
                        if (Timeframe is Timeframe_RENKO)
                        {
                            DrawRenkoBar(gdi, forwardBar, barCenterX);
                        }
                        else
                        {
                            DrawBar(gdi, forwardBar, barCenterX, previousForwardBar);
                        }
                    }
                    previousForwardBar =  forwardBar;
                    barCenterX         -= MultiChart.BarDistance;
                }
                Chart.ResetClipRect(gdi);
            }

            // Each indicator gets its own layer, first those on this chart, then those on the
            // whole multi-chart, which draw their window part here.
            foreach (var indicator in Chart.Indicators)
            {
                using (gdi.Surface.BeginLayer())
                {
                    indicator.Draw(Chart,
                                   gdi);
                    indicator.DrawPrimitives(gdi);
                }
            }
            foreach (var indicator in Chart.MultiChart.Indicators)
            {
                using (gdi.Surface.BeginLayer())
                {
                    indicator.DrawWindow(Chart,
                                         gdi, 
                                         0);
                    indicator.DrawWindowPrimitives(gdi);
                }
            }

            // The simulation is advanced to the tick at the multi-chart's simulation time before
            // any expert draws, so experts see up-to-date results.
            Backtester.Simulate(Ticker.GetTick(MultiChart.Simulation.DateTime));

            foreach (var expert in Chart.Experts)
            {
                using (gdi.Surface.BeginLayer())
                {
                    // Experts are handed the shared backtester just before drawing rather than
                    // when they are added.
                    expert.Backtester = Backtester;
                    expert.Draw(Chart, gdi);
                    expert.DrawPrimitives(gdi);
                }
            }
        }

        /// <summary>
        /// Yields bars right to left: first the still-forming last bar when it sits at
        /// RightBarDateTime, then up to SourceBarCount cached bars ending at that time.
        /// </summary>
        protected virtual IEnumerable<Bar> GetBars()
        {
            var timeframe = Timeframe;
            var barCache  = MultiChart.GetBarCache(Ticker, timeframe, this);

            var lastBar = timeframe.GetLastBar(Ticker, MultiChart.DateTime, new List<Bar>());
            // A last bar with DateTime.MinValue is treated as none.
            if (lastBar != null && MultiChart.RightBarDateTime == lastBar.DateTime && lastBar.DateTime != DateTime.MinValue)
            {
                yield return lastBar;
            }
            foreach (var closeDateTime in barCache.GetDateTimesTo(MultiChart.RightBarDateTime, SourceBarCount))
            {
                Bar bar;
                // On a cache miss up to 200 bars ending at that time are loaded from the ticker
                // into the cache, then the lookup is retried; if it still fails the time is
                // skipped.
                if (!barCache.TryGetBar(closeDateTime, out bar))
                {
                    barCache.AddBars(Ticker.GetBarsTo(timeframe, closeDateTime).Take(200));
                    barCache.TryGetBar(closeDateTime, out bar);
                }
                if (bar != null)
                {
                    // The right-most slot is filled only by lastBar above while the chart shows the
                    // current time; scrolled back, the cached bar there is a finished one.
                    if (bar.DateTime == MultiChart.RightBarDateTime && MultiChart.HorizontalScroll <= 0) continue;

                    // Skips a cached bar with the same time as the last bar already yielded, so
                    // that slot is not drawn twice.
                    if (lastBar == null || lastBar.DateTime != bar.DateTime)
                        yield return bar;
                }
            }
        }

        /// <summary>
        /// Lazy: DateTimes is cleared and the lock taken only when enumeration starts, and the lock
        /// is held until the sequence ends or is disposed.
        /// </summary>
        protected IEnumerable<Bar> UpdateDateTimes(IEnumerable<Bar> bars)
        {
            lock (MultiChart.DateTimes)
            {
                MultiChart.DateTimes.Clear();
                foreach (var bar in bars)
                {
                    MultiChart.DateTimes.Add(bar.DateTime);
                    yield return bar;
                }
            }
        }


        /// <summary>
        /// Snaps the cursor value to the nearest open, high, low or close of the bar under the
        /// cursor when it lies within MagnetStrength pixels of it.
        /// </summary>
        public override double MagnetPrice(Point point)
        {
            var price = Chart.YToValue(Chart.ScreenToY(point.Y));
            // A MagnetStrength of 0 turns snapping off.
            if (Chart.Settings.MagnetStrength == 0) return price;

            var dateTime = Chart.MultiChart.XToDateTime(Chart.MultiChart.ScreenToX(point.X));
            if (!dateTime.HasValue) return price;

            var bar = GetBarAt(dateTime.Value);
            // A non-positive ValueAspectRatio would make the pixel-to-value conversion below
            // meaningless, so snapping is skipped.
            if (bar != null && Chart.ValueAspectRatio>0)
            {
                var magnetLevels = new List<KeyValuePair<double, double>>();
                // MagnetStrength / ValueAspectRatio is the snap distance in value units. Example:
                // strength 10 at 20 pixels per unit gives 0.5; a cursor at 101.3 with High 101.5
                // and Close 101.0 finds both in reach, and High wins at 0.2 against 0.3.
                if (Math.Abs(price - bar.Open) <= Chart.Settings.MagnetStrength / Chart.ValueAspectRatio)
                    magnetLevels.Add(new KeyValuePair<double, double>(Math.Abs(price - bar.Open), bar.Open));
                if (Math.Abs(price - bar.High) <= Chart.Settings.MagnetStrength / Chart.ValueAspectRatio)
                    magnetLevels.Add(new KeyValuePair<double, double>(Math.Abs(price - bar.High), bar.High));
                if (Math.Abs(price - bar.Low) <= Chart.Settings.MagnetStrength / Chart.ValueAspectRatio)
                    magnetLevels.Add(new KeyValuePair<double, double>(Math.Abs(price - bar.Low), bar.Low));
                if (Math.Abs(price - bar.Close) <= Chart.Settings.MagnetStrength / Chart.ValueAspectRatio)
                    magnetLevels.Add(new KeyValuePair<double, double>(Math.Abs(price - bar.Close), bar.Close));

                if (magnetLevels.Count > 0)
                {
                    // Sorting by distance puts the closest level first.
                    magnetLevels.Sort((x, y) => x.Key.CompareTo(y.Key));
                    return magnetLevels[0].Value;
                }
            }

            return price;
        }

        public override void Update() { }

        /// <summary>
        /// How many cached bars GetBars walks back; subclasses may change it.
        /// </summary>
        protected virtual int SourceBarCount =>
            Chart.MultiChart.SourceBarCount;

        /// <summary>
        /// Checks the last bar in Bars, the right-most one, before asking the bar cache; unlike
        /// GetBars it never loads missing bars, so a miss returns null.
        /// </summary>
        public Bar GetBarAt(DateTime dateTime)
        {
            var cachedBar = Bars.Length == 0
                                ? null
                                : Bars[Bars.Length - 1];
            if (cachedBar != null && cachedBar.DateTime == dateTime) return cachedBar;

            var barCache = MultiChart.GetBarCache(Ticker, Timeframe, this);
            Bar bar;
            if (barCache.TryGetBar(dateTime, out bar)) return bar;

            return null;
        }

        /// <summary>
        /// Maps the ticker's bars from the given time onward to time and index pairs for the axis.
        /// </summary>
        public override IEnumerable<DateIndexPair> GetDateTimesFrom(Ticker    ticker,
                                                                    Timeframe timeframe,
                                                                    DateTime  dateTime)
        {
            return ticker.GetBarsFrom(timeframe, dateTime)
                         .Select(x => new DateIndexPair(x.DateTime, x.Index));
        }

        /// <summary>
        /// Same mapping for bars up to the given time.
        /// </summary>
        public override IEnumerable<DateIndexPair> GetDateTimesTo(Ticker    ticker,
                                                                  Timeframe timeframe,
                                                                  DateTime  dateTime)
        {
            return ticker.GetBarsTo(timeframe, dateTime)
                         .Select(x => new DateIndexPair(x.DateTime, x.Index));
        }
    }

    /// <summary>
    /// Draws a high-low line with a close tick to the right, in the bull pen when Close is above
    /// Open and the bear pen otherwise.
    /// </summary>
    [ChartTypeAttribute("Bars_HLC", "HLC", 5)]
    public class ChartType_Bars_BarHLC : ChartType_Bars
    {
        protected override void DrawBar(GDI gdi, Bar bar, int x, Bar prevBar)
        {
            if (bar.Open < bar.Close)
            {
                Chart.DrawLine(gdi, gdi.BullBarPen, x, Chart.ValueToY(bar.High), x, Chart.ValueToY(bar.Low));
                Chart.DrawLine(gdi, gdi.BullBarPen,
                               x + Chart.Settings.BarWidth / 2, Chart.ValueToY(bar.Close),
                               x, Chart.ValueToY(bar.Close));
            }
            else
            {
                Chart.DrawLine(gdi, gdi.BearBarPen, x, Chart.ValueToY(bar.High), x, Chart.ValueToY(bar.Low));
                Chart.DrawLine(gdi, gdi.BearBarPen,
                               x + Chart.Settings.BarWidth / 2, Chart.ValueToY(bar.Close),
                               x, Chart.ValueToY(bar.Close));
            }
        }
    }

    /// <summary>
    /// Draws only the open-to-close range, with an open tick on the left and a close tick on the
    /// right.
    /// </summary>
    [ChartTypeAttribute("Bars_BarOC", "OC", 6)]
    public class ChartType_Bars_BarOC : ChartType_Bars
    {
        protected override void DrawBar(GDI gdi, Bar bar, int x, Bar prevBar)
        {
            if (bar.Open < bar.Close)
            {
                Chart.DrawLine(gdi, gdi.BullBarPen, x, Chart.ValueToY(bar.Open), x, Chart.ValueToY(bar.Close));
                Chart.DrawLine(gdi, gdi.BullBarPen,
                               x - Chart.Settings.BarWidth / 2, Chart.ValueToY(bar.Open),
                               x, Chart.ValueToY(bar.Open));
                Chart.DrawLine(gdi, gdi.BullBarPen,
                               x + Chart.Settings.BarWidth / 2, Chart.ValueToY(bar.Close),
                               x, Chart.ValueToY(bar.Close));
            }
            else
            {
                Chart.DrawLine(gdi, gdi.BearBarPen, x, Chart.ValueToY(bar.Open), x, Chart.ValueToY(bar.Close));
                Chart.DrawLine(gdi, gdi.BearBarPen,
                               x - Chart.Settings.BarWidth / 2, Chart.ValueToY(bar.Open),
                               x, Chart.ValueToY(bar.Open));
                Chart.DrawLine(gdi, gdi.BearBarPen,
                               x + Chart.Settings.BarWidth / 2, Chart.ValueToY(bar.Close),
                               x, Chart.ValueToY(bar.Close));
            }
        }
    }

    /// <summary>
    /// Draws the high-low line with an open tick on the left and a close tick on the right, each
    /// half a BarWidth long.
    /// </summary>
    [ChartTypeAttribute("Bars_OHLC", "Bar", 1)]
    public class ChartType_Bars_BarOHLC : ChartType_Bars
    {
        protected override void DrawBar(GDI gdi, Bar bar, int x, Bar prevBar)
        {
            if (bar.Open < bar.Close)
            {
                Chart.DrawLine(gdi, gdi.BullBarPen, x, Chart.ValueToY(bar.High), x, Chart.ValueToY(bar.Low));
                Chart.DrawLine(gdi, gdi.BullBarPen,
                               x - Chart.Settings.BarWidth / 2, Chart.ValueToY(bar.Open),
                               x, Chart.ValueToY(bar.Open));
                Chart.DrawLine(gdi, gdi.BullBarPen,
                               x + Chart.Settings.BarWidth / 2, Chart.ValueToY(bar.Close),
                               x, Chart.ValueToY(bar.Close));
            }
            else
            {
                Chart.DrawLine(gdi, gdi.BearBarPen, x, Chart.ValueToY(bar.High), x, Chart.ValueToY(bar.Low));
                Chart.DrawLine(gdi, gdi.BearBarPen,
                               x - Chart.Settings.BarWidth / 2, Chart.ValueToY(bar.Open),
                               x, Chart.ValueToY(bar.Open));
                Chart.DrawLine(gdi, gdi.BearBarPen,
                               x + Chart.Settings.BarWidth / 2, Chart.ValueToY(bar.Close),
                               x, Chart.ValueToY(bar.Close));
            }
        }
    }
}
