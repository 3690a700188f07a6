namespace EvlaLia.Data.Wrappers.MQL
{
    /// <summary>
    /// Order types. Scripts pass the type as a raw int, so the numbers are MQL4's OP_* values,
    /// which MQL5's ORDER_TYPE_* values share.
    /// </summary>
    public enum ENUM_ORDER_TYPE
    {
        OP_BUY = 0,
        OP_SELL = 1,
        OP_BUYLIMIT = 2,
        OP_SELLLIMIT = 3,
        OP_BUYSTOP = 4,
        OP_SELLSTOP = 5,
        ORDER_TYPE_BUY_STOP_LIMIT = 6,
        ORDER_TYPE_SELL_STOP_LIMIT = 7,
    }

    /// <summary>
    /// How OrderSelect reads its first argument.
    /// </summary>
    public enum ENUM_ORDER_SELECT_FLAG
    {
        SELECT_BY_POS = 0,
        SELECT_BY_TICKET = 1,
    }

    /// <summary>
    /// Which pool OrderSelect searches: open and pending orders, or closed ones.
    /// </summary>
    public enum ENUM_ORDER_SELECT_MODE
    {
        MODE_TRADES = 0,
        MODE_HISTORY = 1,
    }

    public enum ENUM_ORDER_STATE
    {
        ORDER_STATE_CANCELED = 2,
    }

    public enum ENUM_ORDER_TYPE_FILLING
    {
        ORDER_FILLING_FOK = 0,
    }

    public enum ENUM_ORDER_TYPE_TIME
    {
        ORDER_TIME_GTC = 0,
    }

    public enum ENUM_ORDER_REASON
    {
        ORDER_REASON_EXPERT = 3,
    }

    /// <summary>
    /// Numbered from 0 in listed order, like the account property enums.
    /// </summary>
    public enum ENUM_ORDER_PROPERTY_INTEGER
    {
        ORDER_TICKET = 0,
        ORDER_TIME_SETUP,
        ORDER_TYPE,
        ORDER_STATE,
        ORDER_TIME_EXPIRATION,
        ORDER_TIME_DONE,
        ORDER_TIME_SETUP_MSC,
        ORDER_TIME_DONE_MSC,
        ORDER_TYPE_FILLING,
        ORDER_TYPE_TIME,
        ORDER_MAGIC,
        ORDER_REASON,
        ORDER_POSITION_ID,
    }

    public enum ENUM_ORDER_PROPERTY_DOUBLE
    {
        ORDER_VOLUME_INITIAL = 0,
        ORDER_VOLUME_CURRENT,
        ORDER_PRICE_OPEN,
        ORDER_SL,
        ORDER_TP,
        ORDER_PRICE_CURRENT,
        ORDER_PRICE_STOPLIMIT,
    }

    public enum ENUM_ORDER_PROPERTY_STRING
    {
        ORDER_SYMBOL = 0,
        ORDER_COMMENT,
        ORDER_EXTERNAL_ID,
    }
}
