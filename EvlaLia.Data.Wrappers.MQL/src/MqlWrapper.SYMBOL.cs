/*
 * Symbol property numbers for the MQL wrapper: MarketInfo's fixed MQL4 mode numbers, the
 * SymbolInfo double, integer and string property lists numbered from zero, and four single-value
 * mode enums.
 */
namespace EvlaLia.Data.Wrappers.MQL
{
    /// <summary>
    /// MarketInfo properties. Scripts pass them as raw ints, so the numbers are MQL4's MODE_*
    /// values. MODE_LOW, MODE_HIGH and MODE_TIME share their numbers with the series identifiers.
    /// </summary>
    public enum ENUM_SYMBOL_PROPERTIES
    {
        /// <summary>
        /// Numbers 0, 3, 4 and 6 to 8 have no member, so Enum.IsDefined is false for an int cast
        /// from them; from MODE_BID on, the numbers run without gaps up to 34.
        /// </summary>
        MODE_LOW = 1,
        MODE_HIGH = 2,
        MODE_TIME = 5,
        MODE_BID = 9,
        MODE_ASK = 10,
        MODE_POINT = 11,
        MODE_DIGITS = 12,
        MODE_SPREAD = 13,
        MODE_STOPLEVEL = 14,
        MODE_LOTSIZE = 15,
        MODE_TICKVALUE = 16,
        MODE_TICKSIZE = 17,
        MODE_SWAPLONG = 18,
        MODE_SWAPSHORT = 19,
        MODE_STARTING = 20,
        MODE_EXPIRATION = 21,
        MODE_TRADEALLOWED = 22,
        MODE_MINLOT = 23,
        MODE_LOTSTEP = 24,
        MODE_MAXLOT = 25,
        MODE_SWAPTYPE = 26,
        MODE_PROFITCALCMODE = 27,
        MODE_MARGINCALCMODE = 28,
        MODE_MARGININIT = 29,
        MODE_MARGINMAINTENANCE = 30,
        MODE_MARGINHEDGED = 31,
        MODE_MARGINREQUIRED = 32,
        MODE_FREEZELEVEL = 33,
        MODE_CLOSEBY_ALLOWED = 34,
    }

    /// <summary>
    /// Numbered from 0 in listed order, like the account property enums.
    /// </summary>
    public enum ENUM_SYMBOL_INFO_DOUBLE
    {
        /// <summary>
        /// Implicit numbering means inserting a member shifts every later one: SYMBOL_VOLUME_MIN is
        /// 6 because six members come before it, counted from SYMBOL_BID = 0.
        /// </summary>
        SYMBOL_BID = 0,
        SYMBOL_ASK,
        SYMBOL_POINT,
        SYMBOL_TRADE_TICK_VALUE,
        SYMBOL_TRADE_TICK_SIZE,
        SYMBOL_TRADE_CONTRACT_SIZE,
        SYMBOL_VOLUME_MIN,
        SYMBOL_VOLUME_MAX,
        SYMBOL_VOLUME_STEP,
        SYMBOL_SWAP_LONG,
        SYMBOL_SWAP_SHORT,
        SYMBOL_MARGIN_INITIAL,
        SYMBOL_MARGIN_MAINTENANCE,
    }

    /// <summary>
    /// Also numbered from 0 in listed order, so SYMBOL_DIGITS is 3 and SYMBOL_SWAP_ROLLOVER3DAYS is
    /// 14; members added at the end keep these numbers.
    /// </summary>
    public enum ENUM_SYMBOL_INFO_INTEGER
    {
        SYMBOL_SELECT = 0,
        SYMBOL_VISIBLE,
        SYMBOL_TIME,
        SYMBOL_DIGITS,
        SYMBOL_SPREAD_FLOAT,
        SYMBOL_SPREAD,
        SYMBOL_TRADE_CALC_MODE,
        SYMBOL_TRADE_MODE,
        SYMBOL_START_TIME,
        SYMBOL_EXPIRATION_TIME,
        SYMBOL_TRADE_STOPS_LEVEL,
        SYMBOL_TRADE_FREEZE_LEVEL,
        SYMBOL_TRADE_EXEMODE,
        SYMBOL_SWAP_MODE,
        SYMBOL_SWAP_ROLLOVER3DAYS,
    }

    /// <summary>
    /// Same zero-based order: SYMBOL_CURRENCY_BASE is 0 and SYMBOL_PATH is 4.
    /// </summary>
    public enum ENUM_SYMBOL_INFO_STRING
    {
        SYMBOL_CURRENCY_BASE = 0,
        SYMBOL_CURRENCY_PROFIT,
        SYMBOL_CURRENCY_MARGIN,
        SYMBOL_DESCRIPTION,
        SYMBOL_PATH,
    }

    /// <summary>
    /// Each of these four mode enums names one value with an explicit number; any other int cast to
    /// them is a legal value with no name, whose ToString is the bare number.
    /// </summary>
    public enum ENUM_SYMBOL_CALC_MODE
    {
        SYMBOL_CALC_MODE_FOREX = 0,
    }

    public enum ENUM_SYMBOL_TRADE_MODE
    {
        SYMBOL_TRADE_MODE_FULL = 4,
    }

    public enum ENUM_SYMBOL_TRADE_EXECUTION
    {
        SYMBOL_TRADE_EXECUTION_MARKET = 2,
    }

    public enum ENUM_SYMBOL_SWAP_MODE
    {
        SYMBOL_SWAP_MODE_INTEREST_CURRENT = 5,
    }
}
