/*
 * Base class for chart experts. Subclasses supply the primitives to draw and their per-tick
 * behaviour. Draw(Chart, GDI) caches those primitives, and DrawPrimitives and HitTest then read
 * that cache, so Draw must run first. Settings holds a serialized property string that Reload
 * applies once and then clears.
 */
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Wrappers.MQL;
using EvlaLia.Misc;
using EvlaLia.Reflection;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EvlaLia.Windows.Charts.Experts
{
  public class ExpertAttribute : ClassFactoryAttribute
  {
    public ExpertAttribute(string name) : base(name)
    {
    }
  }

  public abstract class Expert : ChartObject, IDisposable
  {
    [TimeframesProperty("Timeframes", "Time frames")]
    public string Timeframes;

    [BoolProperty("Locked", "Locked", null, null)]
    public bool Locked;

    public double MinValue;
    public double MaxValue;
    public Backtester Backtester;
    public string Settings;

    [EnumProperty("OrderTypes", "Order Types")]
    public ExpertOrderTypes OrderTypes;

    /// <summary>
    /// Built from classes marked with ExpertAttribute, and it supplies the default TypeName and
    /// Name.
    /// </summary>
    public static readonly ClassFactory<Expert> Factory = ClassFactory.Build<Expert, ExpertAttribute>(null);

    protected Primitive[] CachedPrimitives = new Primitive[0];
    public double[] CurrentValues = new double[0];

    public abstract int MinBarCount
    {
      get;
    }

    public abstract IEnumerable<Primitive> Primitives(Chart chart, GDI gdi);
    public abstract void SimulateDrawing(Chart chart, MqlBarFrame mqlBarFrame);

    public virtual string TypeName
    {
      get
      {
        return Factory.GetName(this);
      }
    }

    public virtual string Name
    {
      get
      {
        return Factory.GetName(this);
      }
    }

    /// <summary>
    /// Experts draw only against a Chart, so the MultiChart overload is refused.
    /// </summary>
    public override void Draw(MultiChart multiChart, GDI gdi)
    {
      throw new NotSupportedException();
    }

    public virtual void Draw(Chart chart, GDI gdi)
    {
      if (chart.MultiChart.Bars.Length == 0)
      {
        return;
      }

      // Experts are drawn only on the timeframes listed in Timeframes.
      if (!TimeframeSet.Contains(Timeframes, chart.MultiChart.Timeframe))
      {
        return;
      }

      CachedPrimitives = Primitives(chart, gdi).ToArray();

      // HitTest checks the primitives just cached. Highlighting is skipped while the chart is
      // drawing, and locked experts stay unhighlighted.
      if (HitTest(chart.MultiChart) && !chart.MultiChart.IsDrawing)
      {
        foreach (var primitive in CachedPrimitives)
        {
          primitive.Highlighted = !Locked;
        }
      }

      // The starting values let the first primitive set both bounds. With no primitives, both
      // bounds keep these starting values.
      MinValue = double.MaxValue;
      MaxValue = NA;

      var values = new List<double>();
      foreach (var primitive in CachedPrimitives)
      {
        if (primitive.MinValue < MinValue)
        {
          MinValue = primitive.MinValue;
        }

        if (primitive.MaxValue > MaxValue)
        {
          MaxValue = primitive.MaxValue;
        }

        // Only primitives that report a current value are added, so CurrentValues may be shorter
        // than CachedPrimitives.
        if (primitive.CurrentValue != null)
        {
          values.Add(primitive.CurrentValue.Value);
        }
      }

      CurrentValues = values.ToArray();
    }

    public void DrawPrimitives(GDI gdi)
    {
      foreach (var primitive in CachedPrimitives)
      {
        primitive.Draw(gdi);
      }
    }

    public override bool HitTest(MultiChart multiChart)
    {
      foreach (var primitive in CachedPrimitives)
      {
        if (primitive.HitTest(multiChart.MousePoint))
        {
          return true;
        }
      }
      return false;
    }

    public virtual string State
    {
      get
      {
        return null;
      }
    }

    public virtual void Reload()
    {
      // When there are no settings, the current properties are serialized, so the deserialize
      // below reapplies them unchanged.
      if (!Settings.HasValue())
      {
        Settings = ObjectProperties.Serialize(this);
      }
      ObjectProperties.Deserialize(this, Settings);
      // Cleared so the settings are applied only once.
      Settings = null;
    }

    public virtual void ResetToDefaults()
    {
      // Defaults come from a fresh instance of the concrete type, which therefore needs a
      // parameterless constructor.
      Settings = ObjectProperties.Serialize(Activator.CreateInstance(GetType()));
      Reload();
    }

    public virtual bool UsesVolumes
    {
      get
      {
        return false;
      }
    }

    public virtual void Dispose()
    {
    }

    public virtual void OnTick()
    {
      return;
    }
  }
}
