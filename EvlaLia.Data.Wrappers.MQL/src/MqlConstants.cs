/*
 * Builds a name-to-value table of MQL constants. It holds every member of each enum in the
 * assembly whose type name starts with ENUM, the named colors from the text table, math and
 * numeric-limit values, and a few fixed codes. Each entry records its name, its boxed value and
 * the static type it was added with, and a later addition under the same name overwrites an
 * earlier one. A shared instance, Static, backs the typed GetValue lookup, and a small extension
 * marks order types as buy-side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Data.Wrappers.MQL.Chart;
using DotNetColorParser;

namespace EvlaLia.Data.Wrappers.MQL
{
    /// <summary>
    /// One table entry. Type is the compile-time type passed to Add, which is also the exact type
    /// held boxed in Value.
    /// </summary>
    public class MqlConstant
    {
        public Type Type;
        public string Name;
        public object Value;
    }

    public class MqlConstants : Dictionary<string, MqlConstant>
    {
        /// <summary>
        /// The constructor also registers these codes in the table, so callers can use either the
        /// constant or a lookup.
        /// </summary>
        public const int EMPTY = -1;
        public const int WHOLE_ARRAY = 0;
        public const int ERR_SYMBOL_NOT_FOUND = 4051;
        public const int clrNONE = -1;
        public const int TIME_DATE = 1;
        public const int TIME_MINUTES = 2;
        public const int TIME_SECONDS = 4;
        /// <summary>
        /// The Unix epoch, created with DateTimeKind.Unspecified.
        /// </summary>
        public static readonly DateTime ZeroDateTime = new DateTime(1970, 1, 1);

        /// <summary>
        /// Built when the type is initialized, so its __DATE__ and __DATETIME__ entries hold the
        /// time of that initialization.
        /// </summary>
        public static readonly MqlConstants Static = new MqlConstants();


        /// <summary>
        /// Each line holds a hex color and its clr name, separated by a space. The constructor
        /// ignores lines that do not split into exactly two tokens.
        /// </summary>
        private const string Colors = @"
#000000 clrBlack
#004000 clrDarkGreen
#303D8B clrDarkSlateGray
#808000 clrOlive
#018000 clrGreen
#008080 clrTeal
#000080 clrNavy
#800080 clrPurple
#800000 clrMaroon
#4B0082 clrIndigo
#191970 clrMidnightBlue
#00008B clrDarkBlue
#556B2F clrDarkOliveGreen
#8B4513 clrSaddleBrown
#228B22 clrForestGreen
#6B8E23 clrOliveDrab
#2E8B57 clrSeaGreen
#B8860B clrDarkGoldenrod
#483D8B clrDarkSlateBlue
#A0522D clrSienna
#0000CD clrMediumBlue
#A52A2A clrBrown
#00CED1 clrDarkTurquoise
#696969 clrDimGray
#20B2AA clrLightSeaGreen
#9400D3 clrDarkViolet
#B22222 clrFireBrick
#C71585 clrMediumVioletRed
#3CB371 clrMediumSeaGreen
#D2691E clrChocolate
#DC143C clrCrimson
#4682B4 clrSteelBlue
#DAA520 clrGoldenrod
#00FA9A clrMediumSpringGreen
#7CFC00 clrLawnGreen
#5F9EA0 clrCadetBlue
#9932CC clrDarkOrchid
#9ACD32 clrYellowGreen
#32CD32 clrLimeGreen
#FF4500 clrOrangeRed
#FF8C00 clrDarkOrange
#FFA500 clrOrange
#FFD700 clrGold
#FFFF00 clrYellow
#7FFF00 clrChartreuse
#00FF00 clrLime
#00FF7F clrSpringGreen
#00FFFF clrAqua
#00BFFF clrDeepSkyBlue
#0000FF clrBlue
#FF00FF clrMagenta
#FF0000 clrRed
#808080 clrGray
#708080 clrSlateGray
#CD853F clrPeru
#8A2BE2 clrBlueViolet
#778899 clrLightSlateGray
#FF1493 clrDeepPink
#48D1CC clrMediumTurquoise
#1E90FF clrDodgerBlue
#40E0D0 clrTurquoise
#4169E1 clrRoyalBlue
#6A5ACD clrSlateBlue
#BDB76B clrDarkKhaki
#CD5C5C clrIndianRed
#BA55D3 clrMediumOrchid
#ADFF2F clrGreenYellow
#66CDAA clrMediumAquamarine
#8FBC8F clrDarkSeaGreen
#FF6347 clrTomato
#BC8F8F clrRosyBrown
#DA70D6 clrOrchid
#9370DB clrMediumPurple
#DB7093 clrPaleVioletRed
#FF7F50 clrCoral
#6495ED clrCornflowerBlue
#A9A9A9 clrDarkGray
#F4A460 clrSandyBrown
#7B68EE clrMediumSlateBlue
#D2B48C clrTan
#E9967A clrDarkSalmon
#DEB887 clrBurlyWood
#FF69B4 clrHotPink
#FA8072 clrSalmon
#EE82EE clrViolet
#F08080 clrLightCoral
#87CEEB clrSkyBlue
#FFA07A clrLightSalmon
#DDA0DD clrPlum
#F0E68C clrKhaki
#90EE90 clrLightGreen
#7FFFD4 clrAquamarine
#C0C0C0 clrSilver
#87CEFA clrLightSkyBlue
#B0C4DE clrLightSteelBlue
#ADD8E6 clrLightBlue
#98FB98 clrPaleGreen
#D8BFD8 clrThistle
#B0E0E6 clrPowderBlue
#EEE8AA clrPaleGoldenrod
#AFEEEE clrPaleTurquoise
#F0F8FF clrLightGray
#F5DEB3 clrWheat
#FFDEAD clrNavajoWhite
#FFE4B5 clrMoccasin
#FFB6C1 clrLightPink
#DCDCDC clrGainsboro
#FFDAB9 clrPeachPuff
#FFC0CB clrPink
#FFE4C4 clrBisque
#EEDC82 clrLightGoldenrod
#FFEBCD clrBlanchedAlmond
#FFFACD clrLemonChiffon
#F5F5DC clrBeige
#FAEBD7 clrAntiqueWhite
#FFEFD5 clrPapayaWhip
#FFF8DC clrCornsilk
#FFFFE0 clrLightYellow
#E0FFFF clrLightCyan
#FAF0E6 clrLinen
#E6E6FA clrLavender
#FFE4E1 clrMistyRose
#FDF5E6 clrOldLace
#F5F5F5 clrWhiteSmoke
#FFF5EE clrSeashell
#FFFFF0 clrIvory
#F0FFF0 clrHoneydew
#F0F8FF clrAliceBlue
#FFF0F5 clrLavenderBlush
#F5FFFA clrMintCream
#FFFAFA clrSnow
#FFFFFF clrWhite
#00FFFF clrCyan
#FF00FF clrFuchsia
#8b0000 clrDarkRed
";
        
        public MqlConstants()
        {
            // Enum.Parse returns a boxed enum, and the cast to int succeeds only when the enum's
            // underlying type is int. If two enums share a member name, the value from the last
            // enum scanned is kept. GetType() is the runtime type, so a subclass scans its own
            // assembly.
            foreach (var enumType in GetType().Assembly.GetTypes()
                .Where(x => x.IsEnum && x.Name.StartsWith("ENUM")))
                foreach (var name in Enum.GetNames(enumType))
                    Add(name, (int)Enum.Parse(enumType, name));

            // Each line is trimmed, which also strips any carriage return, then split on spaces.
            // Each color is stored twice, for example as clrRed and as Red, both with the same
            // packed int.
            foreach (var col in Colors
                .SplitWithoutEmptyEntries("\n", StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim())
                .Select(x => x.SplitWithoutEmptyEntries(" ", StringSplitOptions.RemoveEmptyEntries))
                .Where(x => x.Length == 2))
            {
                Add(col[1], ToColor(col[0]));
                Add(col[1].Replace("clr", ""), ToColor(col[0]));
            }

            // Stored types follow each literal. The fractional M_, DBL_ and FLT_ values are double
            // or float, UINT_MAX and the LONG_ and ULONG_ entries keep their own integer types,
            // and plain integer literals such as DBL_DIG are int. This matters because GetValue
            // casts without converting.
            Add("M_E", Math.E);
            Add("M_LOG2E", 1.4426950408889634);
            Add("M_LOG10E", 0.4342944819032518);
            Add("M_LN2", 0.6931471805599453);
            Add("M_LN10", 2.302585092994046);
            Add("M_PI", Math.PI);
            Add("M_PI_2", Math.PI / 2);
            Add("M_PI_4", Math.PI / 4);
            Add("M_1_PI", 1 / Math.PI);
            Add("M_2_PI", 2 / Math.PI);
            Add("M_2_SQRTPI", 1.1283791670955126);
            Add("M_SQRT2", 1.4142135623730951);
            Add("M_SQRT1_2", 0.7071067811865476);
            // __DATE__ and __DATETIME__ read the clock once, when this instance is built. The
            // other double-underscore entries hold fixed values: __LINE__ is 1 and the rest are
            // empty strings.
            Add("__DATE__", DateTime.Now.ToDateString());
            Add("__DATETIME__", DateTime.Now.ToMqlDateTime());
            Add("__LINE__", 1);
            Add("__FILE__", "");
            Add("__PATH__", "");
            Add("__FUNCTION__", "");
            Add("__FUNCSIG__", "");
            Add("__MQLBUILD__", "");
            Add("__MQL4BUILD__", "");
            Add("CHAR_MIN", -128);
            Add("CHAR_MAX", 127);
            Add("UCHAR_MAX", 255);
            Add("SHORT_MIN", -32768);
            Add("SHORT_MAX", 32767);
            Add("USHORT_MAX", 65535);
            Add("INT_MIN", Int32.MinValue);
            Add("INT_MAX", Int32.MaxValue);
            Add("UINT_MAX", UInt32.MaxValue);
            Add("LONG_MIN", Int64.MinValue);
            Add("LONG_MAX", Int64.MaxValue);
            Add("ULONG_MAX", UInt64.MaxValue);
            Add("DBL_MIN", 2.2250738585072014e-308);
            Add("DBL_MAX", 1.79769313486231e+308);
            Add("DBL_EPSILON", 2.220446049250313e-16);
            Add("DBL_DIG", 15);
            Add("DBL_MANT_DIG", 53);
            Add("DBL_MAX_10_EXP", 308);
            Add("DBL_MAX_EXP", 1024);
            Add("DBL_MIN_10_EXP", -307);
            Add("DBL_MIN_EXP", -1021);
            Add("FLT_MIN", 1.1754944e-38f);
            Add("FLT_MAX", Single.MaxValue);
            Add("FLT_EPSILON", 1.1920929e-07f);
            Add("FLT_DIG", 6);
            Add("FLT_MANT_DIG", 24);
            Add("FLT_MAX_10_EXP", 38);
            Add("FLT_MAX_EXP", 128);
            Add("FLT_MIN_10_EXP", -37);
            Add("FLT_MIN_EXP", -125);
            // Entries added from here on replace any enum member of the same name, since Add
            // assigns through the indexer.
            Add("NULL", 0);
            Add("EMPTY", EMPTY);
            Add("EMPTY_VALUE", Int32.MaxValue);
            Add("CLR_NONE", clrNONE);
            Add("clrNONE", clrNONE);
            Add("CHARTS_MAX", 100);
            Add("INVALID_HANDLE", -1);
            Add("IS_DEBUG_MODE", 0);
            Add("IS_PROFILE_MODE", 0);
            Add("WHOLE_ARRAY", WHOLE_ARRAY);
            Add("WRONG_VALUE", EMPTY);
            Add("MODE_CHINKOUSPAN", 5);
            Add("CCI_Trend", 0);
            Add("ZPERIOD", 0);
        }

        /// <summary>
        /// Assigning through the indexer instead of Dictionary.Add means a repeated name overwrites
        /// the old entry silently rather than throwing.
        /// </summary>
        private void Add<T>(string name, T value = default(T))
        {
            this[name] = new MqlConstant {Name = name, Type = typeof(T), Value = value};
        }

        /// <summary>
        /// Packs the parsed color with red in bits 16-23, green in bits 8-15 and blue in bits 0-7,
        /// so #102030 gives 0x102030. Text the parser rejects yields 0xFF0000, with only the red
        /// byte set.
        /// </summary>
        protected int ToColor(string text)
        {
            if (ColorParser.TryParse(text, out var color))
                return (color.R << 16) | (color.G << 8) | color.B;
            return 0xFF << 16;
        }

        /// <summary>
        /// Returns defaultValue when the lookup in Static yields null. Otherwise it unboxes Value
        /// to T, which throws InvalidCastException unless T is exactly the stored type; for
        /// example, reading NULL, which is stored as int, as a double fails.
        /// </summary>
        public static T GetValue<T>(string name, T defaultValue)
        {
            var item = Static.GetValue(name, default(MqlConstant));
            if (item != null)
                return (T)item.Value;
            return defaultValue;
        }
    }

    public static class EnumExtentions
    {
        /// <summary>
        /// True for the four buy kinds listed, including ORDER_TYPE_BUY_STOP_LIMIT. Every other
        /// value, sells included, gives false.
        /// </summary>
        public static bool IsLong(this ENUM_ORDER_TYPE type)
        {
            switch (type)
            {
                case ENUM_ORDER_TYPE.OP_BUY:
                case ENUM_ORDER_TYPE.OP_BUYLIMIT:
                case ENUM_ORDER_TYPE.OP_BUYSTOP:
                case ENUM_ORDER_TYPE.ORDER_TYPE_BUY_STOP_LIMIT:
                    return true;
            }
            return false;
        }
    }
}
