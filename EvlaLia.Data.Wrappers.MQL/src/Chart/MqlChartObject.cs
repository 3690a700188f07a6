/*
 * Describes one graphical object whose properties live in a dictionary. Each key is the enum
 * member's name, or that name plus "." and a modifier. The typed accessors read from this
 * dictionary, apply a fallback when an entry is missing or null, and convert the value. Times are
 * stored as longs through ToMqlDateTime and turned back into dates with FromMqlDateTime.
 * Description and its font and color fields are plain fields outside the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace EvlaLia.Data.Wrappers.MQL.Chart
{
    public class MqlChartObject
    {
        /// <summary>
        /// Members of different enum types that share a name map to the same entry.
        /// </summary>
        readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        public ENUM_OBJECT Type;

        public string Name
        {
            get => (string)GetProperty(ENUM_OBJECT_PROPERTY_STRING.OBJPROP_NAME, null);
            set => SetProperty(ENUM_OBJECT_PROPERTY_STRING.OBJPROP_NAME, value);
        }

        public DateTime Time1
        {
            // When nothing is stored, the default 0 also goes through FromMqlDateTime.
            get => GetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_TIME1, 0).CastValue<long>().FromMqlDateTime();
            set => SetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_TIME1, value.ToMqlDateTime());
        }

        public double Price1
        {
            // The direct cast needs a boxed double. A stored int or long would throw
            // InvalidCastException, while the time and colour accessors convert through CastValue
            // instead.
            get => (double)GetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_PRICE1, 0.0);
            set => SetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_PRICE1, value);
        }

        public DateTime Time2
        {
            get => GetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_TIME2, 0).CastValue<long>().FromMqlDateTime();
            set => SetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_TIME2, value.ToMqlDateTime());
        }

        public double Price2
        {
            get => (double)GetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_PRICE2, 0.0);
            set => SetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_PRICE2, value);
        }

        public DateTime Time3
        {
            get => GetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_TIME3, 0).CastValue<long>().FromMqlDateTime();
            set => SetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_TIME3, value.ToMqlDateTime());
        }

        public double Price3
        {
            get => (double)GetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_PRICE3, 0.0);
            set => SetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_PRICE3, value);
        }

        public int SubWindow = int.MinValue;

        public void SetProperty<TKey>(TKey key, object value)
        {
            // The enum requirement is checked at run time, because the generic parameter has no
            // constraint.
            if (!typeof(TKey).IsEnum) throw new NotSupportedException("Object property key must be of an enum type");
            var keyName = Enum.GetName(typeof(TKey), key).DefaultValue("");
            Properties[keyName] = value;
        }

        /// <summary>
        /// Writes a separate entry from the plain key. For example, OBJPROP_PRICE1 with modifier 2
        /// is stored under "OBJPROP_PRICE1.2" and leaves "OBJPROP_PRICE1" alone.
        /// </summary>
        public void SetProperty<TKey>(TKey key, int modifier, object value)
        {
            if (!typeof(TKey).IsEnum) throw new NotSupportedException("Object property key must be of an enum type");
            var keyName = Enum.GetName(typeof(TKey), key) + "." + modifier.ToString();
            Properties[keyName] = value;
        }

        public object GetProperty<TKey>(TKey key, object defaultValue)
        {
            if (!typeof(TKey).IsEnum) throw new NotSupportedException("Object property key must be of an enum type");
            var keyName = Enum.GetName(typeof(TKey), key);
            var o = Properties.GetValue(keyName, null);
            // A stored null counts the same as a missing entry, so the default is returned.
            if (o == null) return defaultValue;
            return o;
        }

        public object GetProperty<TKey>(TKey key, int modifier, object defaultValue)
        {
            if (!typeof(TKey).IsEnum) throw new NotSupportedException("Object property key must be of an enum type");
            var keyName = Enum.GetName(typeof(TKey), key) + "." + modifier.ToString();
            var o = Properties.GetValue(keyName, null);
            if (o == null) return defaultValue;
            return o;
        }

        /// <summary>
        /// When no colour is set, -1 is passed through FromMqlColor.
        /// </summary>
        public Color Color => GetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_COLOR, -1).CastValue<int>().FromMqlColor();

        /// <summary>
        /// The enum default is boxed, so it is converted through CastValue&lt;int&gt; before the
        /// cast to the line style.
        /// </summary>
        public ENUM_LINE_STYLE Style => (ENUM_LINE_STYLE)GetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_STYLE, ENUM_LINE_STYLE.STYLE_SOLID).CastValue<int>();

        public int Width => GetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_WIDTH, 1).CastValue<int>();

        /// <summary>
        /// These flags unbox straight to int, so the stored value must be a boxed int. Any nonzero
        /// value reads as true.
        /// </summary>
        public bool Background => (int)GetProperty(ENUM_OBJECT_PROPERTY.OBJPROP_BACK, 0) != 0;

        public bool Selectable => (int)GetProperty(ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_SELECTABLE, 0) != 0;

        public bool Selected => (int)GetProperty(ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_SELECTED, 0) != 0;

        public bool Hidden => (int)GetProperty(ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_HIDDEN, 0) != 0;

        public int ZOrder => (int)GetProperty(ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_ZORDER, 0);

        public bool Filled => (int)GetProperty(ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_FILL, 0) != 0;

        public string Text => (string)GetProperty(ENUM_OBJECT_PROPERTY_STRING.OBJPROP_TEXT, "");

        public string Font => (string)GetProperty(ENUM_OBJECT_PROPERTY_STRING.OBJPROP_FONT, "");

        public int FontSize => GetProperty(ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_FONTSIZE, 0).CastValue<int>();

        public double TextAngle => (double)GetProperty(ENUM_OBJECT_PROPERTY_DOUBLE.OBJPROP_ANGLE, 0.0);

        public ENUM_ANCHOR_POINT Anchor => (ENUM_ANCHOR_POINT)GetProperty(ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_ANCHOR, ENUM_ANCHOR_POINT.ANCHOR_LEFT_UPPER).CastValue<int>();

        public ENUM_BASE_CORNER Corner => (ENUM_BASE_CORNER)GetProperty(ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_CORNER, ENUM_BASE_CORNER.CORNER_LEFT_UPPER).CastValue<int>();

        public int XDistance => (int)GetProperty(ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_XDISTANCE, 0);

        public int YDistance => (int)GetProperty(ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_YDISTANCE, 0);


        /// <summary>
        /// These fields sit outside the property dictionary, so SetProperty does not change them.
        /// </summary>
        public string Description;

        public int DescriptionFontSize;

        public string DescriptionFontName;

        public Color DescriptionTextColor = Color.Transparent;

        public override string ToString()
            => "{0} {1} [{2},{3}] [{4},{5}] [{6},{7}]".R(Name, Type.ToString(), Time1.ToString(), Price1.ToString(), Time2.ToString(), Price2.ToString(), Time3.ToString(), Price3.ToString());
    }
}
