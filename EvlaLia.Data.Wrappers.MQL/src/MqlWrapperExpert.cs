/*
 * Runs a compiled MQL expert script through the shared Reflector and Functions of MqlWrapper.
 * Initialize binds the function delegates, applies the script's indicator_* properties to limits,
 * levels and buffer styles, runs the host's setup callback and then the script's init or OnInit.
 * Calculate is then called once per frame with an MqlBarFrame: it publishes symbol data and price
 * series into the script's predefined variables, sizes every buffer to the bar count, and calls
 * OnCalculate or start. The value returned by that call is kept and passed back as prev_calculated
 * on the next run, unless the chart reports no counted bars.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Types;
using EvlaLia.Reflection;

namespace EvlaLia.Data.Wrappers.MQL
{
    /// <summary>
    /// Expert counterpart of MqlWrapperIndicator; it shares the property handling but takes its
    /// series from an MqlBarFrame instead of Chart.Bars.
    /// </summary>
    public class MqlWrapperExpert : MqlWrapper
    {
        public bool IsInSeparateWindow => Reflector.Properties.ContainsKey("indicator_separate_window");

        public IEnumerable<string> UnimplementedFunctions =>
            Reflector.GetUnimplementedFunctions(Functions);

        public bool UsesVolumes => GetProperty("Volume") != null;

        /// <summary>
        /// Return value of the last OnCalculate or start call; it is fed back to the script as
        /// prev_calculated.
        /// </summary>
        private int PrevCalculated;
        public int Digits;
        /// <summary>
        /// The double extremes stand for "no bound" until indicator_minimum or indicator_maximum is
        /// read in Initialize.
        /// </summary>
        public double Minimum = double.MinValue;
        public double Maximum = double.MaxValue;
        public int Height;
        public bool Initialized;
        public readonly List<MqlIndicatorBuffer> Buffers = new List<MqlIndicatorBuffer>();
        public readonly List<MqlIndicatorLevel> Levels = new List<MqlIndicatorLevel>();
        public Color LevelColor = Color.Silver;
        public ENUM_LINE_STYLE LevelStyle = ENUM_LINE_STYLE.STYLE_DOT;
        public int LevelWidth = 1;

        public MqlWrapperExpert(string filePath, object script)
            : base(filePath, script)
        {
        }

        public override void Initialize(Action setup)
        {
            // Delegates are bound first, so the Functions call below and the script's own init can
            // reach the host functions.
            Reflector.AssignFunctionDelegates(Functions);

            // Runs before the property loop, because that loop looks up Buffers by position for
            // the color and width entries.
            var buffersProperty = Reflector.Properties.GetValue("indicator_buffers");
            if (buffersProperty != null)
                Functions.IndicatorBuffers(buffersProperty.Value);

            foreach (var wrapper in Reflector.Properties.Values)
            {
                // Every digit is stripped from the property name, which gives the base name used
                // by the switch; for "indicator_color2" that is "indicator_color".
                var name = wrapper.Name.RemoveStrings(new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" });
                // The text after the base name is the trailing number: 2 for "indicator_color2". A
                // name without digits leaves an empty suffix, and 0 is passed to ToInt32.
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
                        LevelColor = ((int)wrapper.Value).FromMqlColor();
                        break;

                    case "indicator_levelstyle":
                        LevelStyle = Reflector.GetEnumValue<ENUM_LINE_STYLE>((int)wrapper.Value, ENUM_LINE_STYLE.STYLE_DOT);
                        break;

                    case "indicator_level":
                        // Each level goes onto the first chart window, not into this wrapper's
                        // Levels list.
                        Chart.Windows[0].Levels.Add(((object)wrapper.Value).CastValue<double>());
                        break;

                    case "indicator_color":
                        // MQL numbers buffers from 1, so "indicator_color2" styles Buffers[1]. The
                        // null check skips a number that has no matching buffer.
                        var color = Buffers.GetAtOrDefault(index - 1);
                        if (color != null) color.Color = ((int)wrapper.Value).FromMqlColor();
                        break;

                    case "indicator_width":
                        var width = Buffers.GetAtOrDefault(index - 1);
                        if (width != null) width.LineWidth = wrapper.Value;
                        break;
                }
            }

            {
                // The setup callback runs after the properties are applied and before the script's
                // init, so it can see the parsed limits and buffer styles.
                setup();

                // init is tried first and OnInit only if init is absent. If neither exists,
                // Initialized is still set and nothing is thrown.
                if (!Reflector.InvokeIfExists("init", null))
                    Reflector.InvokeIfExists("OnInit", null);

                Initialized = true;
            }
        }

        public void Calculate(MqlBarFrame frame)
        {
            CalculationCache.Clear();

            int rates_total = frame.Bars.Count;
            // A Counted value of 0 forces a full recalculation from bar 0. Otherwise the script
            // gets the count it returned last time.
            int prev_calculated = Chart.Counted == 0 ? 0 : PrevCalculated;

            long[] _time = frame.MqlTime.Items;
            double[] _open = frame.MqlOpen.Items;
            double[] _high = frame.MqlHigh.Items;
            double[] _low = frame.MqlLow.Items;
            double[] _close = frame.MqlClose.Items;
            long[] _real_volume = frame.MqlVolume.Items;
            long[] _tick_volume = frame.MqlVolume.Items;
            var spread = frame.MqlSpread.Items;

            // These predefined values are rewritten before every run, so the script always sees
            // the current symbol quotes and series.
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

            foreach (var buffer in Buffers)
            {
                // Every buffer gets one slot per bar. A frame with 250 bars resizes a 200-slot
                // buffer to 250.
                if (buffer.Array.Count != rates_total)
                    buffer.Array.Resize(rates_total);
            }

            // OnCalculate takes precedence, and start is called only if OnCalculate is missing.
            // When neither exists, PrevCalculated keeps its old value.
            if (Reflector.MethodExists("OnCalculate"))
            {
                var args =
                    new object[]
                    {
                        rates_total,
                        prev_calculated,
                        _time,
                        _open,
                        _high,
                        _low,
                        _close,
                        _real_volume,
                        _tick_volume,
                        spread
                    };

                PrevCalculated = Reflector.Invoke("OnCalculate", args);
            }
            else if (Reflector.MethodExists("start"))
                PrevCalculated = Reflector.Invoke("start");
        }

        public void OnTick()
        {
            if (Reflector.MethodExists("OnTick"))
                Reflector.Invoke("OnTick");
        }

        public Type GetType(string type)
        {
            // Searches the public types of the script's assembly by simple name, without
            // namespace. It returns the first match, or null if there is none.
            return Reflector.TypeWrapper.Type.Assembly.ExportedTypes.FirstOrDefault(x => x.Name == type);
        }
    }
}
