namespace EvlaLia.Data.Wrappers.MQL
{
    /// <summary>
    /// Moving average methods, with MQL4's numbers. MqlExtentions.FromMqlMethod maps them to the
    /// calculators' methods.
    /// </summary>
    public enum ENUM_MA_METHOD
    {
        MODE_SMA = 0,
        MODE_EMA = 1,
        MODE_SMMA = 2,
        MODE_LWMA = 3,
    }

    /// <summary>
    /// Line styles, with MQL4's numbers.
    /// </summary>
    public enum ENUM_LINE_STYLE
    {
        STYLE_SOLID = 0,
        STYLE_DASH = 1,
        STYLE_DOT = 2,
        STYLE_DASHDOT = 3,
        STYLE_DASHDOTDOT = 4,
    }

    /// <summary>
    /// How an indicator buffer is drawn. DRAW_HISTOGRAM2 has no MQL4 number and takes the first
    /// free one.
    /// </summary>
    public enum ENUM_DRAW_TYPE
    {
        DRAW_LINE = 0,
        DRAW_SECTION = 1,
        DRAW_HISTOGRAM = 2,
        DRAW_ARROW = 3,
        DRAW_HISTOGRAM2 = 5,
    }

    /// <summary>
    /// Role of an indicator buffer.
    /// </summary>
    public enum ENUM_INDEXBUFFER_TYPE
    {
        INDICATOR_DATA = 0,
        INDICATOR_CALCULATIONS = 2,
    }

    /// <summary>
    /// Line of a built-in indicator, as the mode argument of the i* functions. The same numbers
    /// name the Tenkan-sen (1), Kijun-sen (2) and Senkou Span A (3) lines of Ichimoku, and the jaw
    /// (1), teeth (2) and lips (3) lines of Alligator.
    /// </summary>
    public enum ENUM_INDICATOR_LINES
    {
        MODE_MAIN = 0,
        MODE_SIGNAL = 1,
        MODE_MINUSDI = 2,
        MODE_GATORLIPS = 3,
        MODE_SENKOUSPANB = 4,
        MODE_CHIKOUSPAN = 5,
    }

    /// <summary>
    /// Price series of a chart, as used by iHighest, iLowest and the series arrays.
    /// </summary>
    public enum ENUM_SERIES_ARRAY_IDENTIFIERS
    {
        MODE_OPEN = 0,
        MODE_LOW = 1,
        MODE_HIGH = 2,
        MODE_CLOSE = 3,
        MODE_VOLUME = 4,
        MODE_TIME = 5,
    }

    public enum ENUM_CUSTOMIND_PROPERTY_INTEGER
    {
        INDICATOR_DIGITS = 0,
        INDICATOR_HEIGHT,
        INDICATOR_LEVELS,
        INDICATOR_LEVELCOLOR,
        INDICATOR_LEVELSTYLE,
        INDICATOR_LEVELWIDTH,
    }

    public enum ENUM_CUSTOMIND_PROPERTY_DOUBLE
    {
        INDICATOR_MINIMUM = 0,
        INDICATOR_MAXIMUM,
        INDICATOR_LEVELVALUE,
    }

    public enum ENUM_CUSTOMIND_PROPERTY_STRING
    {
        INDICATOR_SHORTNAME = 0,
        INDICATOR_LEVELTEXT,
    }
}
