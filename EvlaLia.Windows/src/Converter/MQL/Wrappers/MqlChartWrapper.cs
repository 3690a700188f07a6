using System;
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Wrappers.MQL;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Converter.MQL.Objects;


namespace EvlaLia.Windows.Converter.MQL.Wrappers
{
    /// <summary>
    /// One ticker and timeframe of the simulation as an MQL chart. Bars run newest first, as MQL's
    /// series do. The host gives the bars of the chart on screen to Update; for any other ticker or
    /// timeframe a script asks for, Update reads BarCount bars up to the simulation time from the
    /// quotes, the newest one built from ticks so far.
    /// </summary>
    public class MqlChartWrapper : MqlChart
    {
        private readonly Simulation Simulation;
        public readonly Ticker Ticker;
        public readonly Timeframe Timeframe;

        public int BarCount;
        public int _barsPerChart;
        public int _firstVisibleBarIndex;

        private MqlChartBar[] _bars = new MqlChartBar[0];
        private int _counted;
        private MqlSymbolWrapper _symbol;
        private MqlChartWindow[] _windows;
        private Chart _chart;

        public MqlChartWrapper(Simulation simulation, Ticker ticker, Timeframe timeframe)
        {
            Simulation = simulation;
            Ticker = ticker;
            Timeframe = timeframe;
        }

        /// <summary>
        /// The chart on screen, for prices and times at screen points. A new chart gets a new
        /// window that keeps the objects and levels the script made.
        /// </summary>
        public Chart Chart
        {
            get => _chart;
            set
            {
                if (value == _chart) return;
                var old = Windows[0];
                _chart = value;
                var window = new MqlWindowWrapper(value) { Objects = old.Objects };
                window.Levels.AddRange(old.Levels);
                _windows = new MqlChartWindow[] { window };
            }
        }

        public override MqlChartWindow[] Windows => _windows ?? (_windows = new MqlChartWindow[] { new MqlWindowWrapper(_chart) });

        /// <summary>
        /// One symbol per chart, so a tick set on it stays for the script's next reads.
        /// </summary>
        public override MqlSymbol Symbol => _symbol ?? (_symbol = new MqlSymbolWrapper(Simulation.Account, Ticker));

        public override int PeriodInMinutes => (int)Timeframe.BarWidth.TotalMinutes;

        public override MqlChartBar[] Bars => _bars;

        /// <summary>
        /// All but the newest bar while only that one can have changed since the last Update; 0,
        /// so scripts count everything again, once bars were added or the history moved.
        /// </summary>
        public override int Counted => _counted;

        public override int BarsPerChart => _barsPerChart;

        public override int FirstVisibleBarIndex => _firstVisibleBarIndex;

        /// <summary>
        /// bars are newest first; null reads them from the quotes.
        /// </summary>
        public void Update(DateTime dateTime, MqlChartBar[] bars)
        {
            bars = bars ?? ReadBars(dateTime);

            var sameBars = bars.Length > 0 && bars.Length == _bars.Length &&
                           bars[0].Time == _bars[0].Time && bars[bars.Length - 1].Time == _bars[_bars.Length - 1].Time;
            _counted = sameBars ? bars.Length - 1 : 0;
            _bars = bars;
        }

        private MqlChartBar[] ReadBars(DateTime dateTime)
        {
            // The stored bar of the period in progress already holds the whole period, so it is
            // left out and that bar is built from the ticks up to dateTime instead.
            var start = Timeframe.Reset(Ticker, dateTime);
            var last = Timeframe.GetLastBar(Ticker, dateTime, new List<Bar>());
            var history = Ticker.GetBarsTo(Timeframe, dateTime).Where(x => x.DateTime < start);

            return (last != null ? new[] { last }.Concat(history) : history)
                .Take(BarCount)
                .Select(x => x.ToMqlBar())
                .ToArray();
        }

        public override double GetObjectValueAt(MqlChartObject obj, DateTime time)
        {
            return MqlObject.Parse(obj).GetValueAt(Chart, time);
        }

        /// <summary>
        /// A converted indicator for iCustom, run on this chart with the given inputs in the order
        /// the script declares them. Null when it does not compile or needs a newer version.
        /// </summary>
        public override MqlWrapperIndicator LoadCustomIndicator(string name, List<object> customParameters)
        {
            var loader = MqlLoader.Load(name);
            if (loader == null || loader.HasErrors) return null;
            if (loader.Version.NaturalCompareTo(Settings.Product.Version) > 0) return null;

            var script = loader.Indicator;
            if (script == null) return null;

            var wrapper = new MqlWrapperIndicator(name, script)
            {
                Simulation = new MqlSimulationWrapper(Simulation),
                Account = new MqlAccountWrapper(Simulation.Account),
                Chart = this,
            };
            wrapper.Initialize(() =>
            {
                var inputs = wrapper.Inputs.ToArray();
                for (var i = 0; i < inputs.Length && i < customParameters.Count; i++)
                    if (customParameters[i] != null)
                        inputs[i].Value = customParameters[i].CastValue(inputs[i].Type);
            });
            return wrapper;
        }

        public override void CalculateCustomIndicator(MqlWrapperIndicator wrapper)
        {
            wrapper.Calculate();
        }
    }
}
