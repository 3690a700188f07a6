/*
 * Holds a chart that has no price data of its own: the symbol is a default one, the period is one
 * minute, and there are no bars, counted bars or visible bars. Derived charts replace these
 * defaults by overriding the virtual members. Graphical objects belong to windows, and lookup,
 * enumeration and deletion all go through every entry of Windows in order. Loading or calculating
 * a custom indicator throws unless an override supplies it.
 */
using EvlaLia.Data;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Simulations;
using System;
using System.Collections.Generic;

namespace EvlaLia.Data.Wrappers.MQL.Chart
{
    /// <summary>
    /// Normal chart has no Symbol, TimeFrame nor bars.
    /// MQL does not connect price data to Charts.
    /// </summary>
    public class MqlChart
    {
        public string Comment;

        public MqlChart()
        {
        }

        public virtual MqlSymbol Symbol
            => new MqlSymbol();

        public virtual int PeriodInMinutes
            => 1;

        public virtual MqlChartBar[] Bars
            => new MqlChartBar[0];

        public virtual int Counted
            => 0;

        MqlChartWindow[] _windows;
        /// <summary>
        /// The array is built once on first read and then reused, so there is a single window by
        /// default.
        /// </summary>
        public virtual MqlChartWindow[] Windows
            => _windows ?? (_windows = new[] { new MqlChartWindow() });

        /// <summary>
        /// Returns the first match in window order, or null when no window holds that name.
        /// </summary>
        public MqlChartObject GetObject(string name)
        {
            foreach (var window in Windows)
            {
                var obj = window.Objects.Get(name);
                if (obj != null) return obj;
            }
            return null;
        }

        /// <summary>
        /// Objects are yielded lazily, so changing a window's objects while enumerating may break
        /// the loop.
        /// </summary>
        public IEnumerable<MqlChartObject> Objects
        {
            get
            {
                foreach (var window in Windows)
                foreach (var obj in window.Objects)
                    yield return obj;
            }
        }

        public virtual int BarsPerChart
            => 0;

        public virtual int FirstVisibleBarIndex
            => 0;

        /// <summary>
        /// Removes the object from every window, since the caller does not say which window owns
        /// it.
        /// </summary>
        public void DeleteObject(MqlChartObject obj)
        {
            foreach (var window in Windows)
                window.Objects.Remove(obj);
        }

        public virtual double GetObjectValueAt(MqlChartObject obj, DateTime time)
        {
            return 0.0;
        }

        public virtual MqlWrapperIndicator LoadCustomIndicator(string name, List<object> customParameters)
        {
            throw new NotSupportedException("Must be overloaded");
        }

        public virtual void CalculateCustomIndicator(MqlWrapperIndicator wrapper)
        {
            throw new NotSupportedException("Must be overloaded");
        }

        public List<string> Alerts = new List<string>();
        public List<string> ExpertAdvisorLog = new List<string>();
    }
}
