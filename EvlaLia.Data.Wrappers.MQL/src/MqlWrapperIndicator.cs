/*
 * Runs a compiled MQL indicator script against the bars of its chart. Initialize applies the
 * script's indicator_* properties, runs the host setup, fills the predefined price series from
 * Chart.Bars and requires an init or OnInit method. Calculate is throttled by wall-clock time: it
 * copies the bars in reverse order, periodically refills every buffer with its empty value, and
 * passes the series to OnCalculate as series-flagged MQL arrays built by ToMqlArray, or calls
 * start instead. The mouse handlers forward chart events to OnChartEvent when the script defines
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Types;
using EvlaLia.Reflection;

namespace EvlaLia.Data.Wrappers.MQL
{
    /// <summary>
    /// Indicator counterpart of MqlWrapperExpert. It reads its bars from Chart.Bars and adds
    /// throttling, buffer resets and chart-event forwarding.
    /// </summary>
    public class MqlWrapperIndicator : MqlWrapper
    {
        public bool IsInSeparateWindow => Reflector.Properties.ContainsKey("indicator_separate_window");

        public IEnumerable<string> UnimplementedFunctions =>
            Reflector.GetUnimplementedFunctions(Functions);

        public bool UsesVolumes => GetProperty("Volume") != null;

        /// <summary>
        /// Value returned by the previous OnCalculate or start call, passed back as
        /// prev_calculated.
        /// </summary>
        private int PrevCalculated;
        public int Digits;
        public double Minimum = double.MinValue;
        public double Maximum = double.MaxValue;
        public int Height;
        public bool Initialized;
        public readonly List<MqlIndicatorBuffer> Buffers = new List<MqlIndicatorBuffer>();
        public readonly List<MqlIndicatorLevel> Levels = new List<MqlIndicatorLevel>();
        public Color LevelColor = Color.Silver;
        public ENUM_LINE_STYLE LevelStyle = ENUM_LINE_STYLE.STYLE_DOT;
        public int LevelWidth = 1;

        public MqlWrapperIndicator(string filePath, object script)
            : base(filePath, script)
        {
        }

        public override void Initialize(Action setup)
        {
            // Delegates are bound first so that IndicatorBuffers and the script's init can call
            // host functions.
            Reflector.AssignFunctionDelegates(Functions);

            // Must run before the loop, which finds buffers by position for the color and width
            // properties.
            var buffersProperty = Reflector.Properties.GetValue("indicator_buffers");
            if (buffersProperty != null)
                Functions.IndicatorBuffers(buffersProperty.Value);

            foreach (var wrapper in Reflector.Properties.Values)
            {
                // All digits are removed to get the switch key, and the trailing digits become
                // index: "indicator_width3" gives key "indicator_width" and index 3.
                var name = wrapper.Name.RemoveStrings(new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" });
                var index = wrapper.Name.Substring(name.Length).ToInt32(0);

                switch (name)
                {
                    case "indicator_minimum":
                        Minimum = ((object)wrapper.Value).CastValue<double>();
                        break;

                    case "indicator_maximum":
                        Maximum = ((object)wrapper.Value).CastValue<double>();
                        break;

                    case "indicator_levelcolor":
                        // Unlike the expert version, the value goes through CastValue<int> instead
                        // of a direct cast.
                        LevelColor = ((object)wrapper.Value).CastValue<int>().FromMqlColor();
                        break;

                    case "indicator_levelstyle":
                        LevelStyle = Reflector.GetEnumValue<ENUM_LINE_STYLE>((int)wrapper.Value, ENUM_LINE_STYLE.STYLE_DOT);
                        break;

                    case "indicator_level":
                        // Levels are added to the first chart window, not to this wrapper's Levels
                        // list.
                        Chart.Windows[0].Levels.Add(((object)wrapper.Value).CastValue<double>());
                        break;

                    case "indicator_color":
                        // Property numbers start at 1, so index 1 maps to Buffers[0]. If no buffer
                        // is found, the property is ignored.
                        var color = Buffers.GetAtOrDefault(index - 1);
                        if (color != null) color.Color = ((object)wrapper.Value).CastValue<int>().FromMqlColor();
                        break;

                    case "indicator_width":
                        var width = Buffers.GetAtOrDefault(index - 1);
                        if (width != null) width.LineWidth = ((object)wrapper.Value).CastValue<int>();
                        break;
                }
            }

            {
                setup();

                // Series are built from Chart.Bars before init runs, so init can already read
                // Close, Time and the other predefined arrays.
                var _time = Chart.Bars.Select(x => x.Time.ToMqlDateTime()).ToArray();
                var _open = Chart.Bars.Select(x => x.Open).ToArray();
                var _high = Chart.Bars.Select(x => x.High).ToArray();
                var _low = Chart.Bars.Select(x => x.Low).ToArray();
                var _close = Chart.Bars.Select(x => x.Close).ToArray();
                var _tick_volume = Chart.Bars.Select(x => x.Volume).ToArray();

                Reflector._Digits = Chart.Symbol.Digits;
                Reflector._Point = Chart.Symbol.Point;
                Reflector._LastError = LastError;
                Reflector._Period = Chart.PeriodInMinutes;
                Reflector._RandomSeed = RandomSeed;
                Reflector._StopFlag = false;
                Reflector._Symbol = Chart.Symbol.Name;
                Reflector._UninitReason = 0;
                Reflector.Ask = Chart.Symbol.Ask;
                Reflector.Bid = Chart.Symbol.Bid;
                Reflector.Close = _close;
                Reflector.High = _high;
                Reflector.Low = _low;
                Reflector.Open = _open;

                Reflector.Time = _time;
                Reflector.Volume = _tick_volume;

                // An indicator has to define init or OnInit. If both are missing, Initialize
                // throws and Initialized stays false.
                if (!Reflector.InvokeIfExists("init", null))
                    if (!Reflector.InvokeIfExists("OnInit", null))
                        throw new NotSupportedException("init or OnInit methods not found");

                Initialized = true;
            }
        }

        /// <summary>
        /// Throttle state for Calculate: the time of the last finished run, the first bar's time at
        /// that run, and the time of the last buffer refill. The MinValue start makes the first
        /// call refill the buffers.
        /// </summary>
        private DateTime LastCalculated = DateTime.Now;
        private DateTime LastBarDate = DateTime.MinValue;
        private DateTime LastBuffersReset = DateTime.MinValue;

        public void Calculate()
        {
            // The bars are copied before reversing so that Chart.Bars keeps its order. After
            // Array.Reverse, bars[0] is the last element of Chart.Bars, and at least one bar is
            // needed because bars[0] is read right away.
            var bars = new MqlChartBar[Chart.Bars.Length];
            Array.Copy(Chart.Bars, bars, Chart.Bars.Length);
            Array.Reverse(bars);

            // The call is skipped if less than 300 ms have passed and bars[0] has the same time as
            // before. For example, a call 120 ms after the last run on the same bar returns at
            // once, while a new bar time always runs.
            if ((DateTime.Now - LastCalculated).TotalMilliseconds < 300 && bars[0].Time == LastBarDate) return;
            LastBarDate = bars[0].Time;

            // LastBarDate has just been set to bars[0].Time, so the date test holds and outdated
            // depends only on more than 1000 ms passing since the last refill.
            var outdated = (DateTime.Now - LastBuffersReset).TotalMilliseconds > 1000 && bars[0].Time == LastBarDate;
            if (outdated) LastBuffersReset = DateTime.Now;

            CalculationCache.Clear();

            int rates_total = bars.Length;
            // A Counted of 0 makes the script recalculate everything. Otherwise it gets back the
            // count it returned last time.
            int prev_calculated = Chart.Counted == 0 ? 0 : PrevCalculated;

            // These arrays follow the reversed bars order and are what OnCalculate receives.
            long[] _time = bars.Select(x => x.Time.ToMqlDateTime()).ToArray();
            double[] _open = bars.Select(x => x.Open).ToArray();
            double[] _high = bars.Select(x => x.High).ToArray();
            double[] _low = bars.Select(x => x.Low).ToArray();
            double[] _close = bars.Select(x => x.Close).ToArray();
            long[] _real_volume = bars.Select(x => x.TickVolume).ToArray();
            long[] _tick_volume = bars.Select(x => x.Volume).ToArray();
            int[] spread = bars.Select(x => x.Spread).ToArray();

            Reflector._Digits = Chart.Symbol.Digits;
            Reflector._Point = Chart.Symbol.Point;
            Reflector._LastError = LastError;
            Reflector._Period = Chart.PeriodInMinutes;
            Reflector._RandomSeed = RandomSeed;
            Reflector._StopFlag = false;
            Reflector._Symbol = Chart.Symbol.Name;
            Reflector._UninitReason = 0;
            Reflector.Ask = Chart.Symbol.Ask;
            Reflector.Bid = Chart.Symbol.Bid;
            // Reversing again puts the predefined Close, High, Low, Open, Time and Volume arrays
            // back into Chart.Bars order.
            Reflector.Close = _close.Reverse().ToArray();
            Reflector.High = _high.Reverse().ToArray();
            Reflector.Low = _low.Reverse().ToArray();
            Reflector.Open = _open.Reverse().ToArray();
            Reflector.Time = _time.Reverse().ToArray();
            Reflector.Volume = _tick_volume.Reverse().ToArray();

            foreach (var buffer in Buffers)
            {
                // Buffers with no backing array are skipped entirely, both for resizing and for
                // refilling.
                if (buffer.Array == null) continue;
                if (buffer.Array.Count != rates_total)
                    buffer.Array.Resize(rates_total);

                // On a refill pass every slot is set to the buffer's EmptyValue, so values from
                // earlier runs are cleared before the script writes new ones.
                if (outdated)
                {
                    var items = buffer.Array.Data;
                    for (int i = 0; i < items.Count; i++)
                        items[i] = buffer.EmptyValue;
                }
            }

            // OnCalculate is preferred; start is used only if OnCalculate is missing. The start
            // result is converted with CastValue<int>.
            if (Reflector.MethodExists("OnCalculate"))
            {
                var args =
                    new object[]
                    {
                        rates_total,
                        prev_calculated,
                        ToMqlArray(_time),
                        ToMqlArray(_open),
                        ToMqlArray(_high),
                        ToMqlArray(_low),
                        ToMqlArray(_close),
                        ToMqlArray(_real_volume),
                        ToMqlArray(_tick_volume),
                        ToMqlArray(spread)
                    };

                PrevCalculated = Reflector.Invoke("OnCalculate", args);
            }
            else if (Reflector.MethodExists("start"))
                PrevCalculated = ((object)Reflector.Invoke("start")).CastValue<int>();

            // The time is stamped only after a run that was not skipped, so the 300 ms window
            // starts from the last real calculation.
            LastCalculated = DateTime.Now;
        }

        /// <summary>
        /// Builds an instance of the script's generic MQL array type closed over T, and returns it
        /// as object so it can go into the reflective argument list.
        /// </summary>
        private object ToMqlArray<T>(T[] items)
        {
            var wrapper = Reflector.MqlArrayType;
            var type = wrapper.MakeGenericType(typeof(T));
            var instance = Activator.CreateInstance(type);

            // The wrapper is used only to set members on instance and is not kept. Setting Data
            // also resets Dimensions to the item count, so both end up as a single dimension of
            // items.Length.
            new MqlArrayWrapper(instance)
            {
                Dimensions = new[] { items.Length },
                Data = items,
                IsSeries = true
            };

            return instance;
        }

        public void OnMouseMove(Point point, MqlMouseState state)
        {
            if (Reflector.MethodExists("OnChartEvent"))
            {
                // The arguments follow OnChartEvent's id, lparam, dparam and sparam order: the
                // event id, X as a long, Y as a double and the mouse bit mask as text.
                var args = new object[] { 1, (long)point.X, (double)point.Y, state.BitMask.ToString() };
                Reflector.Invoke("OnChartEvent", args);
            }
        }

        public void OnMouseClick(Point point, MqlMouseState state)
        {
            if (Reflector.MethodExists("OnChartEvent"))
            {
                // Same layout as OnMouseMove, but with a different event id for a click.
                var args = new object[] { 5, (long)point.X, (double)point.Y, state.BitMask.ToString() };
                Reflector.Invoke("OnChartEvent", args);
            }
        }
    }
}
