/*
 * Answers a script's chart queries from the wrapper's own chart objects. Each query resolves its
 * chart id through Wrapper.GetChart and reads a window's property store, with a fallback when
 * nothing is stored. EventChartCustom passes its event on through Wrapper.RaiseChartEvent. The
 * members marked [NotImplemented] throw NotImplementedException without reading their arguments.
 */
using System;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions
    {
        /// <summary>
        /// The price range comes from the window itself; other properties read back what
        /// ChartSetDouble stored, 0 when nothing was.
        /// </summary>
        public override double ChartGetDouble(params object[] p)
        {
            // Arguments are chart id (default 0), property (default CHART_SHIFT_SIZE) and
            // subwindow (default 0), read in that order.
            FunctionParameters parameters = Parameters(p);
            long chartId = parameters.Next(0L);
            ENUM_CHART_PROPERTY_DOUBLE property = parameters.Next(ENUM_CHART_PROPERTY_DOUBLE.CHART_SHIFT_SIZE);
            int subwindow = parameters.Next(0);
            MqlChart chart = Wrapper.GetChart(chartId);
            // When GetAtOrDefault finds no window at the index, the main window answers instead of
            // the call failing. For example, subwindow 3 on a chart with two windows reads window
            // 0.
            MqlChartWindow window = chart.Windows.GetAtOrDefault(subwindow) ?? chart.Windows[0];
            // These two are answered from the window's price fields before the property store is
            // consulted, so nothing stored under these keys is ever returned.
            switch (property)
            {
                case ENUM_CHART_PROPERTY_DOUBLE.CHART_PRICE_MIN:
                    return window.PriceMin;
                case ENUM_CHART_PROPERTY_DOUBLE.CHART_PRICE_MAX:
                    return window.PriceMax;
            }
            // The stored value is converted by CastValue, so a property stored as another numeric
            // type still comes back as a double.
            return window.GetProperty(property, 0.0).CastValue<double>();
        }

        /// <summary>
        /// Reads back what ChartSetString stored in the main window. An unset comment is the one
        /// Comment wrote on the chart.
        /// </summary>
        public override string ChartGetString(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            long chartId = parameters.Next(0L);
            ENUM_CHART_PROPERTY_STRING property = parameters.Next(ENUM_CHART_PROPERTY_STRING.CHART_COMMENT);
            MqlChart chart = Wrapper.GetChart(chartId);
            // The fallback is the chart's Comment, or "" when that is null, only for
            // CHART_COMMENT. Every other unset string property gives "".
            string none = property == ENUM_CHART_PROPERTY_STRING.CHART_COMMENT ? chart.Comment ?? "" : "";
            // No subwindow argument is read, so string properties always come from window 0.
            return (string)chart.Windows[0].GetProperty(property, none);
        }

        public override int ChartPeriod(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            long chartId = parameters.Next(0L);
            // The timeframe is whatever the chart found by this id reports, converted to minutes
            // by the chart itself.
            return Wrapper.GetChart(chartId).PeriodInMinutes;
        }

        /// <summary>
        /// The script sees one chart, the one ChartFirst returns, so there is never a next one.
        /// </summary>
        public override long ChartNext(params object[] p)
        {
            // -1 is returned whatever arguments are passed, so a loop over charts stops after the
            // first.
            return -1;
        }

        /// <summary>
        /// Same answer as WindowFind.
        /// </summary>
        public override int ChartWindowFind(params object[] p)
        {
            // The argument array is handed on unchanged, so both functions take the same
            // arguments.
            return WindowFind(p);
        }

        /// <summary>
        /// Hands the custom event straight to the script's OnChartEvent, with its id counted on
        /// from CHARTEVENT_CUSTOM.
        /// </summary>
        public override bool EventChartCustom(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            long chartId = parameters.Next(0L);
            // The chart id is read only to move past it; the event goes to the wrapper whatever
            // its value.
            int eventId = parameters.Next(0);
            long lparam = parameters.Next(0L);
            double dparam = parameters.Next(0.0);
            string sparam = parameters.Next("");
            // The id sent is CHARTEVENT_CUSTOM plus eventId, so eventId 5 arrives as
            // CHARTEVENT_CUSTOM + 5. A null text becomes "". The call returns true once
            // RaiseChartEvent returns.
            Wrapper.RaiseChartEvent((int)ENUM_CHART_EVENT.CHARTEVENT_CUSTOM + eventId, lparam, dparam, sparam ?? "");
            return true;
        }

        // Opening, switching, navigating and capturing charts, templates, the chart's indicator
        // list and drag-and-drop positions belong to the host's charts, which scripts can't reach.
        [NotImplemented]
        public override bool ChartApplyTemplate(params object[] p)
        {
            // This member and every [NotImplemented] one below throw on each call, before any
            // argument is read.
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool ChartSaveTemplate(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override long ChartOpen(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool ChartSetSymbolPeriod(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool ChartNavigate(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool ChartScreenShot(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool ChartTimePriceToXY(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool ChartIndicatorAdd(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override bool ChartIndicatorDelete(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int ChartIndicatorGet(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override string ChartIndicatorName(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int ChartIndicatorsTotal(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override double ChartPriceOnDropped(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override long ChartTimeOnDropped(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int ChartWindowOnDropped(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int ChartXOnDropped(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int ChartYOnDropped(params object[] p)
        {
            throw new NotImplementedException();
        }
    }
}
