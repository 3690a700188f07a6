/*
 * Defines the abstract base for chart renderers and the attribute that registers each one with a
 * shared factory. A chart calls PrepareDraw to load its data, then Draw to paint it, and
 * MagnetPrice to turn a mouse point into a value; Ticker and Timeframe come from the owning
 * MultiChart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Quotes.Volume;
using EvlaLia.Reflection;
using EvlaLia.Windows.Charts.Cache;

namespace EvlaLia.Windows.Charts.Types
{
    public abstract class ChartType
    {
        /// <summary>
        /// Built from the subclasses tagged with ChartTypeAttribute, so a type can be created by
        /// its attribute name.
        /// </summary>
        public static readonly ClassFactory<ChartType> Factory = ClassFactory.Build<ChartType, ChartTypeAttribute>();

        public Chart Chart;

        public VolumeCalculator VolumeCalculator;
        public abstract string DefaultChartName { get; }

        public string _name;
        public abstract void Draw(GDI gdi);

        public virtual void PrepareDraw()
        {
        }
        public abstract double MagnetPrice(Point point);

        protected MultiChart MultiChart => Chart.MultiChart;

        protected Ticker Ticker => MultiChart.Ticker;

        public virtual Timeframe Timeframe => MultiChart.Timeframe;

        public virtual string Name
        {
            // Read once from the attribute's Description, translated, and cached in _name; a
            // subclass without the attribute must override Name.
            get { return _name ?? (_name = Factory.GetAttribute<ChartTypeAttribute>(GetType()).Description.Translate(null)); }
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// By default a chart type supplies no time axis points; bar-based types override both
        /// lookups.
        /// </summary>
        public virtual IEnumerable<DateIndexPair> GetDateTimesFrom(Ticker    ticker,
                                                                   Timeframe timeframe,
                                                                   DateTime  dateTime)
        {
            yield break;
        }

        public virtual IEnumerable<DateIndexPair> GetDateTimesTo(Ticker    ticker,
                                                                 Timeframe timeframe,
                                                                 DateTime  dateTime)
        {
            yield break;
        }
    }

    public class ChartTypeAttribute : ClassFactoryAttribute
    {
        public readonly string Description;
        public readonly int    Order;

        /// <summary>
        /// name is the factory key, description the display text behind Name, and order is kept for
        /// callers.
        /// </summary>
        public ChartTypeAttribute(string name, string description, int order) : base(name)
        {
            Description = description;
            Order       = order;
        }
    }
}
