/*
 * Runs an MQL expert loaded from FilePath inside a chart and draws its output. GetWrapper builds
 * the expert wrapper on first use and connects it to the chart's simulation, account and a cache
 * of chart wrappers keyed by ticker and timeframe. Each draw or simulated frame refreshes those
 * cached charts with bars and the visible range, runs the expert's calculation, and turns its
 * buffers, chart objects and comment into primitives. When the chart's ticker or timeframe
 * changes, the wrapper is rebuilt. Serialized Settings carry input and buffer values across
 * rebuilds and are cleared once applied.
 */
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Volume;
using EvlaLia.Data.Wrappers.MQL;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Reflection;
using EvlaLia.Reflection.Properties;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Converter.MQL.Objects;
using EvlaLia.Windows.Converter.MQL.Wrappers;
using EvlaLia.Windows.Editors.Attributes;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using PropertyAttribute = EvlaLia.Reflection.PropertyAttribute;

namespace EvlaLia.Windows.Charts.Experts
{
    [Expert("MQL")]
    public class Expert_MQL : Expert
    {
        [StringProperty("FilePath", "File Path")] public string FilePath;
        /// <summary>
        /// Suffix appended to Name while volume calculation is running; set by GetPrimitives, null
        /// otherwise.
        /// </summary>
        private string Progress;

        public override string Name =>
            Wrapper == null ? FilePath.FileNameWithoutExtention() + Progress : Wrapper.Name + Progress;

        /// <summary>
        /// Each read calls MqlLoader.Load(FilePath) again, so GetWrapper and Error may trigger
        /// several loads per call.
        /// </summary>
        public MqlLoader Loader => MqlLoader.Load(FilePath);
        /// <summary>
        /// Chart wrappers keyed by "ticker.timeframe", shared by the main chart and any chart the
        /// expert requests through GetChartFunc; entries are only ever added.
        /// </summary>
        private readonly Dictionary<string, MqlChartWrapper> MqlCharts = new Dictionary<string, MqlChartWrapper>();
        private MqlWrapperExpert _wrapper;
        private bool _usesVolumes;

        /// <summary>
        /// Builds the wrapper once and returns the cached one afterwards. Returns null when the
        /// loader is missing, reports errors, needs a newer product version, has no expert, or
        /// construction throws; in those cases nothing is cached and the next call tries again.
        /// </summary>
        public MqlWrapperExpert GetWrapper(Chart chart)
        {
            if (_wrapper == null)
            {
                #region Validation

                if (Loader == null) return null;
                if (Loader.HasErrors) return null;
                // A positive result means the expert's declared version is newer than the running
                // product.
                if (Loader.Version.NaturalCompareTo(EvlaLia.Windows.Settings.Product.Version) > 0) return null;

                #endregion

                var expert = Loader.Expert;
                if (expert == null) return null;
                try
                {
                    _wrapper = new MqlWrapperExpert(FilePath, expert);
                    // Deserializing right after _wrapper is assigned matters: Properties yields
                    // input and buffer properties only while _wrapper is non-null, so earlier
                    // those saved values would have nowhere to go.
                    if (Settings.HasValue()) ObjectProperties.Deserialize(this, Settings);
                    _wrapper.Simulation = new MqlSimulationWrapper(chart.Simulation);
                    _wrapper.Account = new MqlAccountWrapper(chart.Simulation.Account);
                    // Symbol or timeframe requests made by the expert resolve through the same
                    // per-chart cache.
                    _wrapper.GetChartFunc = (tickerName, timeframe) => GetChart(chart, tickerName, timeframe);
                    _wrapper.Chart = GetChart(chart, chart.MultiChart.Ticker.Name, Extentions.ToMqlTimeframe(chart.Timeframe));
                    _wrapper.OrderTypes = OrderTypes;
                    _wrapper.Initialize(() =>
                    {
                        // Applied again from inside Initialize, before Settings is cleared below,
                        // so the saved values are in place during the expert's own initialization
                        // too.
                        if (Settings.HasValue()) ObjectProperties.Deserialize(this, Settings);
                    });
                    // Cleared so later calls and rebuilds do not reapply stale values; Reload
                    // repopulates it.
                    Settings = null;
                }
                catch
                {
                    // Drops any partly built wrapper so a failed build is never returned.
                    _wrapper = null;
                    return null;
                }
            }

            return _wrapper;
        }

        public override void Dispose()
        {
            if (_wrapper != null)
            {
                _wrapper.Dispose();
                _wrapper = null;
            }

            base.Dispose();
        }

        public override int MinBarCount => 100;

        /// <summary>
        /// Last exception caught while drawing; Error reports it, with the loader's errors and
        /// version check taking precedence.
        /// </summary>
        private System.Exception Exception;

        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {
            // Locking on this keeps drawing and Reload from running at the same time on the shared
            // wrapper.
            lock (this)
            {
                Exception = null;
                try
                {
                    // GetPrimitives is a lazy iterator, so ToArray forces it to run inside the try
                    // and lets its exceptions be caught here.
                    return GetPrimitives(chart, gdi).ToArray();
                }
                catch (Exception e)
                {
                    // Reflection wraps exceptions thrown by the expert, so the inner one is kept
                    // for a readable message.
                    Exception = e is TargetInvocationException ? e.InnerException : e;
                }

                return new Primitive_Error[] {new Primitive_Error(chart, Error)};
            }
        }
        
        private MqlWrapperExpert Wrapper
        {
            get
            {
                return _wrapper;
            }
        }

        /// <summary>
        /// Becomes true after the first draw in which the wrapper reports volume use and is never
        /// reset to false.
        /// </summary>
        public override bool UsesVolumes => _usesVolumes;

        private IEnumerable<Primitive> GetPrimitives(Chart chart, GDI gdi)
        {
            var wrapper = GetWrapper(chart);
            if (!FilePath.HasValue() || wrapper == null)
            {
                yield return new Primitive_Error(chart, "Expert not loaded");
                yield break;
            }

            if (Error.HasValue())
            {
                yield return new Primitive_Error(chart, Error);
                yield break;
            }

            // The cached main chart no longer matches when the user switched ticker or timeframe;
            // the wrapper is discarded and rebuilt against the new chart.
            if (wrapper.Chart != GetChart(chart, chart.MultiChart.Ticker.Name, Extentions.ToMqlTimeframe(chart.Timeframe)))
            {
                _wrapper = null;
                wrapper = GetWrapper(chart);
            }

            ((MqlChartWrapper) wrapper.Chart).Chart = chart;
            UpdateMqlCharts(chart);

            var bars = chart.MultiChart.Bars.ToArray();

            wrapper.Calculate(Backtester.SimulationFrame);


            foreach (var buffer in wrapper.Buffers)
            {
                // Buffers drawn transparent or without an allocated array produce nothing.
                if (buffer.Color == Color.Transparent) continue;
                if (buffer.Array == null) continue;
                var pen = gdi.Pen(buffer.Color, buffer.LineStyle.FromMqlStyle(), buffer.LineWidth);
                switch (buffer.DrawingType)
                {
                    case ENUM_DRAW_TYPE.DRAW_LINE:
                        yield return new Primitive_Lines(chart, pen, ConvertOutput(bars, buffer));
                        break;
                    // Sections drop empty points entirely, so the line joins the remaining values
                    // across gaps instead of breaking.
                    case ENUM_DRAW_TYPE.DRAW_SECTION:
                        yield return new Primitive_Lines(chart, pen,
                            ConvertOutput(bars, buffer).Where(x => !x.Value.Equals(Primitive.EmptyValue)));
                        break;
                    case ENUM_DRAW_TYPE.DRAW_ARROW:
                        // Glyph is the character whose code is ArrowSymbol. Size is twice the
                        // width when the width exceeds 1, else 5: width 3 gives 6, width 1 gives
                        // 5.
                        yield return new Primitive_Arrows(chart, ConvertOutput(bars, buffer),
                            new string((char) buffer.ArrowSymbol, 1), buffer.LineWidth > 1 ? buffer.LineWidth * 2 : 5, buffer.Color);
                        break;
                    case ENUM_DRAW_TYPE.DRAW_HISTOGRAM2:
                        yield return new Primitive_Bars(chart, pen, ConvertOutput(bars, buffer));
                        break;
                }
            }

            // Plain histograms are handled after the loop. On the first chart of the multi-chart,
            // consecutive buffers are paired into one two-series bar primitive; elsewhere each is
            // drawn alone. With three histogram buffers on the first chart, buffers 0 and 1 form a
            // pair and buffer 2 stands alone, because i is also advanced inside the loop.
            var histogramms = wrapper.Buffers.Where(x => x.DrawingType == ENUM_DRAW_TYPE.DRAW_HISTOGRAM).ToArray();
            for (var i = 0; i < histogramms.Length; i++)
            {
                var buffer = histogramms[i];
                var pen = gdi.Pen(buffer.Color, buffer.LineStyle.FromMqlStyle(), buffer.LineWidth);
                if (i < histogramms.Length - 1 && chart.MultiChart.Charts.IndexOf(chart) == 0)
                {
                    var nextbuffer = histogramms[++i];
                    yield return new Primitive_Bars(chart, pen, ConvertOutput(bars, buffer), ConvertOutput(bars, nextbuffer));
                }
                else yield return new Primitive_Bars(chart, pen, ConvertOutput(bars, buffer));
            }

            // Only objects whose SubWindow is int.MinValue are drawn here.
            foreach (var obj in wrapper.Chart.Objects.Where(x => x.SubWindow == int.MinValue))
                foreach (var primitive in MqlObject.Parse(obj).Primitives(chart, gdi))
                    yield return primitive;

            if (wrapper.UsesVolumes)
            {
                _usesVolumes = true;
                var volumeCalculator = chart.MultiChart.FirstChart.Type.VolumeCalculator;
                // Progress appears only while the value is strictly between 0 and 100; 0 and 100
                // both clear it.
                if (volumeCalculator != null && volumeCalculator.CalculationProgress < 100 && volumeCalculator.CalculationProgress != 0)
                    Progress = " (calculating volume {0}%...)".R(volumeCalculator.CalculationProgress.ToString());
                else Progress = null;
            }

            // The expert's chart comment is drawn as text at offset 10,10 in the grid text colour.
            if (wrapper.Chart.Comment.HasValue())
                yield return new Primitive_Text(
                    chart,
                    10,
                    10,
                    wrapper.Chart.Comment,
                    Locations.RightBelow,
                    chart.Settings.ChartFont,
                    chart.Settings.Colors.GridTextColor);
        }

        /// <summary>
        /// PERIOD_CURRENT resolves to the chart's own timeframe. The ticker name passes through
        /// DefaultValue with the multi-chart's ticker as fallback. The first request for a ticker
        /// and timeframe pair creates and caches a wrapper over that ticker's quotes.
        /// </summary>
        private MqlChart GetChart(Chart chart, string tickerName, ENUM_TIMEFRAMES mqlTimeframe)
        {
            var timeframe = mqlTimeframe == ENUM_TIMEFRAMES.PERIOD_CURRENT ? chart.Timeframe : mqlTimeframe.FromMqlTimeframe();

            tickerName = tickerName.DefaultValue(chart.MultiChart.Ticker.Name);
            if (!MqlCharts.TryGetValue(tickerName + "." + timeframe, out var mqlchart))
            {
                mqlchart = MqlCharts[tickerName + "." + timeframe] =
                    new MqlChartWrapper(chart.Simulation, chart.Simulation.Quotes[tickerName], timeframe);
            }

            return mqlchart;
        }

        public void UpdateMqlCharts(Chart chart, MqlChartBar[] mqlBars = null)
        {
            // Bars are converted and reversed so index 0 holds the newest bar; callers with an
            // already prepared frame pass mqlBars and skip the conversion.
            var bars = mqlBars ?? chart.MultiChart.Bars.Select(x => x.ToMqlBar()).Reverse().ToArray();
            foreach (var mqlchart in MqlCharts.Values)
            {
                mqlchart.BarCount = chart.MultiChart.Bars.Length;
                mqlchart._barsPerChart = chart.MultiChart.PointCount;
                mqlchart._firstVisibleBarIndex = 0;
                var diff = chart.MultiChart.LeftVisibleBarDateTime;
                // Defaults to PointCount when no bar matches the left visible time; the loop below
                // searches from the newest bar. With 500 bars and the left visible bar at array
                // index 449, i = 50.
                mqlchart._firstVisibleBarIndex = chart.MultiChart.PointCount;
                for (int count = chart.MultiChart.Bars.Length, i = 0; i < count; i++)
                    if (chart.MultiChart.Bars[count - i - 1].DateTime == diff)
                    {
                        mqlchart._firstVisibleBarIndex = i;
                        break;
                    }

                // Only the cache entry matching the multi-chart's ticker and timeframe receives
                // bars; the others are updated with null.
                if (mqlchart.Ticker == chart.MultiChart.Ticker && mqlchart.Timeframe == chart.MultiChart.Timeframe)
                    mqlchart.Update(chart.MultiChart.DateTime, bars);
                else mqlchart.Update(chart.MultiChart.DateTime, null);
            }
        }
        
        /// <summary>
        /// Same flow as drawing but driven by a simulated frame: rebuild the wrapper if needed, set
        /// the symbol's current tick, feed the frame's bars, then calculate. Returns quietly when
        /// no wrapper can be built.
        /// </summary>
        public override void SimulateDrawing(Chart chart, MqlBarFrame barFrame)
        {
            if (Wrapper == null)
                GetWrapper(chart);
            if (Wrapper == null) return;
            if (Wrapper.Chart != GetChart(chart, chart.MultiChart.Ticker.Name, Extentions.ToMqlTimeframe(chart.Timeframe)))
            {
                _wrapper = null;
                GetWrapper(chart);
            }

            if (Wrapper == null) return;
            ((MqlChartWrapper) Wrapper.Chart).Chart = chart;
            ((MqlChartWrapper) Wrapper.Chart).Symbol.CurrentTick = barFrame.LastMqlTick;

            UpdateMqlCharts(chart, barFrame.MqlBars.Items);

            if (chart.Type is ChartType_Bars chartType)
            {
                // For bar charts, the chart's bars are replaced by the frame's bars so chart and
                // expert see the same data.
                chartType.Bars = barFrame.Bars.Items;
                chart.MultiChart.Bars = chartType.Bars;
            }

            Wrapper.Calculate(barFrame);
        }

        /// <summary>
        /// Exclusive bounds: a buffer value equal to double.MinValue or double.MaxValue is treated
        /// as empty.
        /// </summary>
        private const double MinValueOutput = double.MinValue;
        private const double MaxValueOutput = double.MaxValue;

        /// <summary>
        /// Aligns buffer values with the last count bars. With 300 bars and 250 values, count is
        /// 250 and offset 50, so values[0] pairs with bars[50]. Values at or before DrawBegin,
        /// equal to the buffer's empty value, or at the double limits become Primitive.EmptyValue,
        /// which keeps one point per bar.
        /// </summary>
        private IEnumerable<KeyValuePair<DateTime, double>> ConvertOutput(Bar[] bars, MqlIndicatorBuffer buffer)
        {
            var values = (double[]) buffer.Array.Data;
            int drawBegin = buffer.DrawBegin, count = Math.Min(bars.Length, values.Length), offset = bars.Length - count;
            double emptyValue = buffer.EmptyValue;
            for (var i = 0; i < count; i++)
            {
                var value = values[i];
                if (i > drawBegin && value != emptyValue && value > MinValueOutput && value < MaxValueOutput)
                    yield return new KeyValuePair<DateTime, double>(bars[offset + i].DateTime, value);
                else yield return new KeyValuePair<DateTime, double>(bars[offset + i].DateTime, Primitive.EmptyValue);
            }
        }

        /// <summary>
        /// Exposes the expert's inputs plus colour, width and style for each buffer. Yields nothing
        /// while no wrapper exists, so serialization at that point captures none of these values.
        /// </summary>
        [Reflection.Properties.Properties]
        public IEnumerable<Reflection.Properties.Property> Properties
        {
            get
            {
                if (FilePath.HasValue())
                {
                    if (_wrapper == null)
                        yield break;
                    foreach (var input in _wrapper.Inputs)
                    {
                        // Inputs of a type GetAttribute does not support get no property.
                        var attribute = GetAttribute(input);
                        if (attribute != null)
                            yield return new Property_Dynamic(
                                this,
                                input.Name,
                                attribute,
                                input.Type,
                                indicator => Get(input),
                                (indicator, value) => Set(input, value));
                    }

                    for (var i = 0; i < _wrapper.Buffers.Count; i++)
                    {
                        // The loop variable is copied so each getter and setter lambda keeps its
                        // own buffer index.
                        var index = i;
                        // Attribute ids use "Line0Color" style keys, while the property names are
                        // built from the display form "Line #0Color".
                        var baseID = "Line" + index;
                        var baseName = "Line #{0}".R(index.ToString());
                        yield return new Property_Dynamic(
                            this,
                            baseName + "Color",
                            new ColorPropertyAttribute(baseID + "Color", (_wrapper.Buffers[index].Label).DefaultValue(baseName) + " Color"),
                            typeof(Color),
                            indicator => _wrapper.Buffers[index].Color,
                            (indicator, value) => _wrapper.Buffers[index].Color = (Color) value);
                        yield return new Property_Dynamic(
                            this,
                            baseName + "Width",
                            new IntPropertyAttribute(baseID + "Width", (_wrapper.Buffers[index].Label).DefaultValue(baseName) + " Width", true),
                            typeof(int),
                            indicator => _wrapper.Buffers[index].LineWidth,
                            (indicator, value) => _wrapper.Buffers[index].LineWidth = (int) value);
                        yield return
                            new Property_Dynamic(
                                this,
                                baseName + "Style",
                                new EnumPropertyAttribute(baseID + "Style", (_wrapper.Buffers[index].Label).DefaultValue(baseName) + " Style"),
                                typeof(LineStyles),
                                indicator => Convert(_wrapper.Buffers[index].LineStyle),
                                (indicator, value) => _wrapper.Buffers[index].LineStyle = Convert((LineStyles) value));
                    }
                }
            }
        }

        /// <summary>
        /// Styles outside the four matched ones fall back to solid in both directions.
        /// </summary>
        private ENUM_LINE_STYLE Convert(LineStyles style)
        {
            switch (style)
            {
                case LineStyles.Solid: return ENUM_LINE_STYLE.STYLE_SOLID;
                case LineStyles.Dot: return ENUM_LINE_STYLE.STYLE_DOT;
                case LineStyles.DashDot: return ENUM_LINE_STYLE.STYLE_DASHDOT;
                case LineStyles.Dash: return ENUM_LINE_STYLE.STYLE_DASH;
            }

            return ENUM_LINE_STYLE.STYLE_SOLID;
        }

        private LineStyles Convert(ENUM_LINE_STYLE style)
        {
            switch (style)
            {
                case ENUM_LINE_STYLE.STYLE_SOLID: return LineStyles.Solid;
                case ENUM_LINE_STYLE.STYLE_DOT: return LineStyles.Dot;
                case ENUM_LINE_STYLE.STYLE_DASHDOT: return LineStyles.DashDot;
                case ENUM_LINE_STYLE.STYLE_DASH: return LineStyles.Dash;
            }

            return LineStyles.Solid;
        }

        /// <summary>
        /// With saved Settings present they are applied to this object; otherwise the current
        /// properties, including wrapper inputs, are captured into Settings. Disposing the wrapper
        /// then makes the next GetWrapper rebuild it and restore those values.
        /// </summary>
        public override void Reload()
        {
            lock (this)
            {
                if (Settings.HasValue()) ObjectProperties.Deserialize(this, Settings);
                else Settings = ObjectProperties.Serialize(this);
                if (_wrapper != null)
                {
                    _wrapper.Dispose();
                    _wrapper = null;
                }
            }
        }

        public override void ResetToDefaults()
        {
            // FilePath survives the base reset so the same expert file stays loaded.
            var path = FilePath;
            base.ResetToDefaults();
            FilePath = path;
            // Clearing Settings makes Reload capture the reset values instead of reapplying the
            // old ones.
            Settings = null;
            Reload();
        }

        /// <summary>
        /// Looks the input up by name in the current wrapper, so property accessors keep working
        /// after a rebuild; returns null when the name is gone.
        /// </summary>
        private object Get(PropertyWrapper sourceInput)
        {
            return _wrapper.Inputs.FirstOrDefault(x => x.Name == sourceInput.Name)?.Value;
        }

        private void Set(PropertyWrapper sourceInput, object value)
        {
            // Unknown names are ignored, so a stale property cannot throw on assignment.
            var input = _wrapper.Inputs.FirstOrDefault(x => x.Name == sourceInput.Name);
            if (input != null) input.Value = value;
        }

        /// <summary>
        /// Supported input types are colour, date, double, enums, string and int; anything else
        /// returns null and is not exposed.
        /// </summary>
        private PropertyAttribute GetAttribute(PropertyWrapper input)
        {
            if (input.Type == typeof(Color)) return new ColorPropertyAttribute(input.Name, PropertyDescription(input));
            if (input.Type == typeof(DateTime)) return new DateTimePropertyAttribute(input.Name, PropertyDescription(input));
            if (input.Type == typeof(double)) return new DoublePropertyAttribute(input.Name, PropertyDescription(input));
            if (input.Type.IsEnum) return new EnumPropertyAttribute(input.Name, PropertyDescription(input));
            if (input.Type == typeof(string)) return new StringPropertyAttribute(input.Name, PropertyDescription(input));
            if (input.Type == typeof(int)) return new IntPropertyAttribute(input.Name, PropertyDescription(input), true);
            return null;
        }

        /// <summary>
        /// The first attribute exposing a Description wins; an empty description, or no such
        /// attribute, falls back to the input name.
        /// </summary>
        private string PropertyDescription(PropertyWrapper input)
        {
            foreach (var o in (from x in (input.Attributes)
                select new ObjectWrapper(x)))
            {
                if (o.GetPropertyWrapper("Description") != null)
                    return ((string) o.GetPropertyWrapper("Description").Value).DefaultValue(input.Name);
            }

            return input.Name;
        }

        private string Error
        {
            get
            {
                // Loader errors come first, then the version requirement, then a drawing
                // exception.
                if (Loader.HasErrors)
                    return string.Join("\r\n", Loader.Errors.Select(x => x.ToString()));
                if (Loader.Version.NaturalCompareTo(EvlaLia.Windows.Settings.Product.Version) > 0)
                    return "This expert requires {0} v{1} or higher".R(
                        EvlaLia.Windows.Settings.Product.Name,
                        Loader.Version);
                
                if (Exception != null)
                    return "Exception: " + Exception.GetType() + "\r\n" + Exception.Message + "\r\n" +
                           Exception.StackTrace.Replace(Loader.TempSourcePath, FilePath);
                return null;
            }
        }

        public override void OnTick()
        {
            // Ticks are forwarded only when a wrapper already exists; this call never builds one.
            if (Wrapper != null)
                Wrapper.OnTick();
        }
    }
}
