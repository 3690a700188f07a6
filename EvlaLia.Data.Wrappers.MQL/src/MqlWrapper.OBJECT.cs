namespace EvlaLia.Data.Wrappers.MQL
{
    /// <summary>
    /// Graphical object types. Scripts pass the type as a raw int, so the numbers are MQL4's.
    /// </summary>
    public enum ENUM_OBJECT
    {
        OBJ_VLINE = 0,
        OBJ_HLINE = 1,
        OBJ_TREND = 2,
        OBJ_TRENDBYANGLE = 3,
        OBJ_REGRESSION = 4,
        OBJ_CHANNEL = 5,
        OBJ_STDDEVCHANNEL = 6,
        OBJ_GANNLINE = 7,
        OBJ_GANNFAN = 8,
        OBJ_GANNGRID = 9,
        OBJ_FIBO = 10,
        OBJ_FIBOTIMES = 11,
        OBJ_FIBOFAN = 12,
        OBJ_FIBOARC = 13,
        OBJ_EXPANSION = 14,
        OBJ_FIBOCHANNEL = 15,
        OBJ_RECTANGLE = 16,
        OBJ_TRIANGLE = 17,
        OBJ_ELLIPSE = 18,
        OBJ_PITCHFORK = 19,
        OBJ_CYCLES = 20,
        OBJ_TEXT = 21,
        OBJ_ARROW = 22,
        OBJ_LABEL = 23,
        OBJ_BITMAP_LABEL = 24,
        OBJ_BUTTON = 25,
        OBJ_BITMAP = 26,
        OBJ_EDIT = 27,
        OBJ_RECTANGLE_LABEL = 28,
        OBJ_ARROW_THUMB_UP = 29,
        OBJ_ARROW_THUMB_DOWN = 30,
        OBJ_ARROW_UP = 31,
        OBJ_ARROW_DOWN = 32,
        OBJ_ARROW_STOP = 33,
        OBJ_ARROW_CHECK = 34,
        OBJ_ARROW_LEFT_PRICE = 35,
        OBJ_ARROW_RIGHT_PRICE = 36,
        OBJ_ARROW_BUY = 37,
        OBJ_ARROW_SELL = 38,
        OBJ_EVENT = 42,
    }

    /// <summary>
    /// MQL4's ObjectSet and ObjectGet property indexes. Chart objects key their properties by
    /// member name, so OBJPROP_COLOR here and in ENUM_OBJECT_PROPERTY_INTEGER share one slot; both
    /// carry the number 6.
    /// </summary>
    public enum ENUM_OBJECT_PROPERTY
    {
        OBJPROP_TIME1 = 0,
        OBJPROP_PRICE1 = 1,
        OBJPROP_TIME2 = 2,
        OBJPROP_PRICE2 = 3,
        OBJPROP_TIME3 = 4,
        OBJPROP_PRICE3 = 5,
        OBJPROP_COLOR = 6,
        OBJPROP_STYLE = 7,
        OBJPROP_WIDTH = 8,
        OBJPROP_BACK = 9,
        OBJPROP_FIRSTLEVEL = 210,
    }

    public enum ENUM_OBJECT_PROPERTY_INTEGER
    {
        OBJPROP_COLOR = 6,
        OBJPROP_SELECTED = 17,
        OBJPROP_FONTSIZE = 100,
        OBJPROP_CORNER = 101,
        OBJPROP_XDISTANCE = 102,
        OBJPROP_YDISTANCE = 103,
        OBJPROP_ZORDER = 207,
        OBJPROP_HIDDEN = 208,
        OBJPROP_SELECTABLE = 1000,
        OBJPROP_ANCHOR = 1011,
        OBJPROP_FILL = 1025,
    }

    public enum ENUM_OBJECT_PROPERTY_DOUBLE
    {
        OBJPROP_ANGLE = 13,
        OBJPROP_PRICE = 20,
    }

    public enum ENUM_OBJECT_PROPERTY_STRING
    {
        OBJPROP_TEXT = 999,
        OBJPROP_FONT = 1001,
        OBJPROP_NAME = 1037,
    }
}
