/*
 * Base class that hosts one script. The constructor wraps the script in an MqlReflector and builds
 * an MqlFunctions bound to this instance, and subclasses supply Initialize. It holds the state the
 * script's functions draw on: chart, simulation clock, account, last error, global variables, and
 * caches of named arrays, calculation results and loaded custom indicators. A periodic timer, set
 * through EventTimerTimeSpan, calls the script's OnTimer, and Dispose stops it and disposes the
 * cached indicators.
 */
using EvlaLia.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Functions;
using EvlaLia.Data.Wrappers.MQL.Types;

namespace EvlaLia.Data.Wrappers.MQL
{
    public abstract class MqlWrapper : IDisposable
    {
        public readonly string FilePath;

        protected readonly MqlReflector Reflector;
        protected readonly MqlFunctions Functions;

        public MqlChart Chart = new MqlChart();
        /// <summary>
        /// Resolves charts for other symbols or timeframes; by default it ignores both arguments
        /// and returns the main chart.
        /// </summary>
        public Func<string, ENUM_TIMEFRAMES, MqlChart> GetChartFunc;

        public MqlSimulation Simulation = new MqlSimulation();
        public MqlAccount Account = new MqlAccount();
        public DateTime Started = DateTime.Now;

        /// <summary>
        /// Arrays created by GetMqlArray, keyed by name only.
        /// </summary>
        private readonly Dictionary<string, object> MqlArrays = new Dictionary<string, object>();

        protected readonly Dictionary<string, Dictionary<int, double>> CalculationCache = new Dictionary<string, Dictionary<int, double>>();

        public string Name;

        public int LastError;
        public int RandomSeed;

        public readonly Dictionary<string, MqlGlobalVariable> GlobalVariables = new Dictionary<string, MqlGlobalVariable>();

        private readonly Dictionary<string, MqlWrapperIndicator> CustomIndicators = new Dictionary<string, MqlWrapperIndicator>();

        protected MqlWrapper(string filePath, object script)
        {
            FilePath = filePath;
            Name = script.GetType().Name;

            Reflector = new MqlReflector(script);
            // Created after Reflector, and with this wrapper passed in.
            Functions = new MqlFunctions(this);

            GetChartFunc = (s, timeframes) => Chart;
        }

        public MqlChart GetChart(string ticker, ENUM_TIMEFRAMES timeframe)
        {
            // An empty ticker together with PERIOD_CURRENT always means the main chart, whatever
            // GetChartFunc is set to.
            if (!ticker.HasValue() && timeframe == ENUM_TIMEFRAMES.PERIOD_CURRENT) return Chart;

            return GetChartFunc(ticker, timeframe);
        }

        /// <summary>
        /// The chart id is not used; the main chart is always returned.
        /// </summary>
        public MqlChart GetChart(long chartID)
        {
            return Chart;
        }

        public T GetEnumValue<T>(int value, object defaultValue)
        {
            return Reflector.GetEnumValue<T>(value, defaultValue);
        }

        public int GetEnumIndex<T>(T value, int defaultIndex = -1)
        {
            return Reflector.GetEnumIndex(value, defaultIndex);
        }

        public PropertyWrapper GetProperty(string name)
        {
            return Reflector.GetPropertyWrapper(name);
        }

        public IEnumerable<PropertyWrapper> Properties
        {
            get
            {
                return Reflector.Properties.Values;
            }
        }

        /// <summary>
        /// Yields the input, static-input and extern properties in that order.
        /// </summary>
        public IEnumerable<PropertyWrapper> Inputs
        {
            get
            {
                foreach (var x in Reflector.Inputs.Values) yield return x;
                foreach (var x in Reflector.SInputs.Values) yield return x;
                foreach (var x in Reflector.Externs.Values) yield return x;
            }
        }

        /// <summary>
        /// Passes a chart event to the script's OnChartEvent, when it has one.
        /// </summary>
        public void RaiseChartEvent(int id, long lparam, double dparam, string sparam)
        {
            if (Reflector.MethodExists("OnChartEvent"))
                Reflector.Invoke("OnChartEvent", new object[] { id, lparam, dparam, sparam });
        }

        public object GetConstant(string name, object defaultValue = null)
        {
            // A missing name gives defaultValue; a name that is found returns the property's value
            // even when that value is null.
            var prop = Reflector.Constants.GetValue(name, null);
            if (prop == null) return defaultValue;
            return prop.Value;
        }

        public abstract void Initialize(Action setup);

        public TimeSpan EventTimerTimeSpan
        {
            set
            {
                // A positive span replaces any running timer with one whose first tick and period
                // both equal the span, truncated to whole milliseconds (1.9 ms becomes 1 ms).
                if (value.TotalMilliseconds > 0)
                {
                    if (Timer != null) Timer.Dispose();
                    // The context is captured on the setting thread so that the callback can post
                    // OnTimer back to it.
                    TimerContext = SynchronizationContext.Current;
                    Timer = new Timer(EventTimerCallback, null, (int)value.TotalMilliseconds, (int)value.TotalMilliseconds);
                }
                else
                {
                    // Zero or negative spans stop the timer.
                    if (Timer != null)
                    {
                        Timer.Dispose();
                        Timer = null;
                    }
                }
            }
        }

        private Timer Timer;
        private SynchronizationContext TimerContext;

        private void EventTimerCallback(object state)
        {
            // OnTimer is posted to the thread that set the timer, where the script's other calls
            // run, so it never runs alongside them. Without a context it runs on the pool thread.
            if (TimerContext != null)
                TimerContext.Post(x => Reflector.Invoke("OnTimer", null), null);
            else
                Reflector.Invoke("OnTimer", null);
        }

        public virtual void Dispose()
        {
            if (Timer != null)
            {
                Timer.Dispose();
                Timer = null;
            }

            // Indicators loaded through GetCustomIndicator are owned by this wrapper and disposed
            // with it.
            foreach (var indicator in CustomIndicators.Values)
                indicator?.Dispose();
            CustomIndicators.Clear();
        }

        /// <summary>
        /// Returns the array already stored under name if there is one, ignoring the other
        /// arguments, so only the first call for a name sets its type, shape and contents.
        /// </summary>
        public object GetMqlArray(Type itemType, string name, int[] dimensions, object[] data)
        {
            object mql;
            if (!MqlArrays.TryGetValue(name, out mql))
            {
                if (itemType == typeof(string)) itemType = Reflector.MqlStringType;
                var type = Reflector.MqlArrayType;
                var generic = type.MakeGenericType(itemType);

                // A single zero dimension with data takes its size from the data: dimensions [0]
                // with 3 items become [3].
                if (dimensions.Length == 1 && dimensions[0] == 0 && data != null && data.Length > 0) dimensions = new int[] { data.Length };

                mql = Activator.CreateInstance(generic);
                var w = new MqlArrayWrapper(mql);
                w.Dimensions = dimensions;

                // The total size is the product of the dimensions: [2, 3] gives 6, and a zero
                // dimension gives 0.
                int size = 1;
                foreach (var x in dimensions) size *= x;

                if (size != w.Data.Count) w.Resize(size);

                if (data != null && data.Length > 0)
                {
                    var list = w.Data;
                    // Copies only as many items as both the array and data hold, casting each one
                    // with CastValue.
                    for (int i = 0; i < list.Count && i < data.Length; i++) list[i] = data[i].CastValue(w.Data.GetType().GetElementType());
                }

                MqlArrays[name] = mql;
            }

            return mql;
        }

        /// <summary>
        /// Returns the per-key table, creating and storing an empty one on the first request for
        /// that key.
        /// </summary>
        public Dictionary<int, double> GetCaclulationCache(string key)
        {
            return CalculationCache.GetValue(key, null) ?? (CalculationCache[key] = new Dictionary<int, double>());
        }

        public MqlWrapperIndicator GetCustomIndicator(string filePath, MqlChart chart, List<object> parameters)
        {
            // The key joins file path, symbol name, period in minutes and the parameters with
            // spaces, with null parameters written as empty text, for example "Ind EURUSD 60 14
            // 2".
            var k = filePath + " " + chart.Symbol.Name + " " + chart.PeriodInMinutes + " " + parameters.Select(x => (x ?? "").ToString()).Join(" ");
            MqlWrapperIndicator w;
            if (!CustomIndicators.TryGetValue(k, out w))
            {
                // Loaded once per key and reused afterwards; Dispose disposes it.
                w = chart.LoadCustomIndicator(filePath, parameters);
                CustomIndicators[k] = w;
            }
            return w;
        }

        /// <summary>
        /// Defaults to allowing both long and short orders.
        /// </summary>
        public ExpertOrderTypes OrderTypes = ExpertOrderTypes.LongAndShort;
    }
}
