/*
 * Base for chart indicators: each subclass turns the chart's bars into drawing primitives, and
 * this base caches them so that drawing, hit testing and range reporting all work from the same
 * set. Draw(Chart) must run before DrawPrimitives and HitTest, because both read the
 * CachedPrimitives that Draw fills. In the same way, DrawWindow must run before
 * DrawWindowPrimitives. Settings holds serialized field values, and Reload writes them back onto
 * the instance. ResetToDefaults fills Settings from a fresh instance of the concrete type.
 */
using EvlaLia.Analysis;
using EvlaLia.Data.Quotes;
using EvlaLia.Reflection;
using EvlaLia.Windows.Charts.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.Indicators
{
    public class IndicatorAttribute : ClassFactoryAttribute
    {
        public IndicatorAttribute(string name) : base(name) { }
    }

    public abstract class Indicator : ChartObject, IDisposable
    {
        /// <summary>
        /// Built over Indicator and IndicatorAttribute. TypeName and Name both ask it for this
        /// instance's name.
        /// </summary>
        public static readonly ClassFactory<Indicator> Factory = ClassFactory.Build<Indicator, IndicatorAttribute>();

        [TimeframesProperty("Timeframes", "Time frames")]
        public string Timeframes;

        [BoolProperty("Locked", "Locked")]
        public bool Locked;

        /// <summary>
        /// Draw recomputes this and MaxValue as the extremes across all cached primitives.
        /// </summary>
        public double MinValue;
        public double MaxValue;
        public string Settings;

        protected Primitive[] CachedPrimitives = new Primitive[0];
        /// <summary>
        /// Draw refills this with one entry per cached primitive whose CurrentValue is set, in
        /// primitive order.
        /// </summary>
        public double[] CurrentValues = new double[0];
        protected Primitive[] CachedWindowPrimitives = new Primitive[0];

        public abstract int MinBarCount { get; }

        public abstract IEnumerable<Primitive> Primitives(Chart chart, GDI gdi);

        public virtual string TypeName => Factory.GetName(this);

        public virtual string Name => Factory.GetName(this);

        /// <summary>
        /// Indicators draw per Chart through the overload below, so the MultiChart form is refused.
        /// </summary>
        public override void Draw(MultiChart multiChart, GDI gdi)
        {
            throw new NotSupportedException();
        }

        public virtual void Draw(Chart chart, GDI gdi)
        {
            // On either early return, CachedPrimitives, MinValue, MaxValue and CurrentValues keep
            // the results of the previous successful call.
            if (chart.MultiChart.Bars.Length == 0)
                return;
            if (!EvlaLia.Data.Quotes.Timeframes.TimeframeSet.Contains(Timeframes, chart.MultiChart.Timeframe))
                return;
            // ToArray runs the subclass iterator once, so its calculation is not repeated for the
            // hit test, the range loop or later DrawPrimitives calls.
            CachedPrimitives = Primitives(chart, gdi).ToArray();
            // HitTest reads the array just cached. Highlighting is skipped while the chart is
            // drawing and is turned off for locked indicators.
            if (HitTest(chart.MultiChart) && !chart.MultiChart.IsDrawing)
            {
                foreach (var primitive in CachedPrimitives)
                    primitive.Highlighted = !Locked;
            }
            // These starting values are replaced by the first primitive. With no primitives, both
            // keep them.
            MinValue = double.MaxValue;
            MaxValue = NA;
            List<double> allValues = new List<double>();
            foreach (var primitive in CachedPrimitives)
            {
                if (primitive.MinValue < MinValue)
                    MinValue = primitive.MinValue;
                if (primitive.MaxValue > MaxValue)
                    MaxValue = primitive.MaxValue;
                if (primitive.CurrentValue != null)
                    allValues.Add(primitive.CurrentValue.Value);
            }
            CurrentValues = allValues.ToArray();
        }

        public void DrawPrimitives(GDI gdi)
        {
            foreach (var primitive in CachedPrimitives)
                primitive.Draw(gdi);
        }

        public virtual void DrawWindow(Chart chart, GDI gdi, int windowIndex)
        {
            if (chart.MultiChart.Bars.Length == 0)
                return;
            if (!EvlaLia.Data.Quotes.Timeframes.TimeframeSet.Contains(Timeframes, chart.MultiChart.Timeframe))
                return;
            // Kept separate from CachedPrimitives, so the window pass and the main pass never
            // overwrite each other.
            CachedWindowPrimitives = WindowPrimitives(chart, gdi, windowIndex).ToArray();
            if (HitTest(chart.MultiChart) && !chart.MultiChart.IsDrawing)
            {
                foreach (var primitive in CachedWindowPrimitives)
                    primitive.Highlighted = !Locked;
            }
        }

        public void DrawWindowPrimitives(GDI gdi)
        {
            foreach (var primitive in CachedWindowPrimitives)
                primitive.Draw(gdi);
        }

        /// <summary>
        /// The default yields nothing, so DrawWindow caches an empty array for indicators that do
        /// not override it.
        /// </summary>
        public virtual IEnumerable<Primitive> WindowPrimitives(Chart chart, GDI gdi, int windowIndex)
        {
            yield break;
        }

        /// <summary>
        /// Checks only the main primitives, not the window ones. Before the first Draw the array is
        /// empty and the result is false.
        /// </summary>
        public override bool HitTest(MultiChart multiChart)
        {
            foreach (var primitive in CachedPrimitives)
            {
                if (primitive.HitTest(multiChart.MousePoint))
                    return true;
            }
            return false;
        }

        public virtual string State => null;

        public virtual bool UsesVolumes => false;

        public virtual void Reload()
        {
            ObjectProperties.Deserialize(this, Settings);
        }

        public virtual void ResetToDefaults()
        {
            // Serializing a newly constructed instance of the concrete type captures its field
            // initializers as the defaults. This needs a parameterless constructor. Reload then
            // applies them to this instance.
            Settings = ObjectProperties.Serialize(Activator.CreateInstance(GetType()));
            Reload();
        }

        public virtual void Dispose()
        { }
    }
}
