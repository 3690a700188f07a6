/*
 * Represents one chart window. It holds that window's graphical objects, its level values and a
 * property bag keyed by enum member name. The price range, the integer properties and the
 * pixel-to-time and pixel-to-price conversions return zero or the minimum date until a derived
 * window overrides them.
 */
using System;
using System.Collections.Generic;

namespace EvlaLia.Data.Wrappers.MQL.Chart
{
    public class MqlChartWindow
    {
        readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        public MqlChartObjects Objects = new MqlChartObjects();

        public readonly List<double> Levels = new List<double>();

        public virtual double PriceMin
            => 0.0;

        public virtual double PriceMax
            => 0.0;

        public void SetProperty<TKey>(TKey key, object value)
        {
            if (!typeof(TKey).IsEnum) throw new NotSupportedException("Object property key must be of an enum type");
            // An enum value with no defined name is stored under "".
            var keyName = Enum.GetName(typeof(TKey), key).DefaultValue("");
            Properties[keyName] = value;
        }

        /// <summary>
        /// Reads back what SetProperty stored under the member's name, or defaultValue.
        /// </summary>
        public object GetProperty<TKey>(TKey key, object defaultValue)
        {
            // No enum-type check is done here, but names are built the same way SetProperty builds
            // them, so the two match, and a stored null falls back to the default.
            return Properties.GetValue(Enum.GetName(typeof(TKey), key).DefaultValue(""), null) ?? defaultValue;
        }

        public virtual long GetPropertyInteger(ENUM_CHART_PROPERTY_INTEGER property_id)
            => 0;

        public virtual DateTime XToDateTime(int x)
            => DateTime.MinValue;

        public virtual double YToPrice(int y)
            => 0.0;
    }
}
