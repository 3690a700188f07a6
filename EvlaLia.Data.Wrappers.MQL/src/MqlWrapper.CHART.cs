namespace EvlaLia.Data.Wrappers.MQL
{
    /// <summary>
    /// Chart properties, with MQL4's numbers. A chart window keeps what ChartSet* stores under the
    /// member's name.
    /// </summary>
    public enum ENUM_CHART_PROPERTY_INTEGER
    {
        CHART_BRING_TO_TOP = 0,
    }

    public enum ENUM_CHART_PROPERTY_DOUBLE
    {
        CHART_SHIFT_SIZE = 3,
        CHART_PRICE_MIN = 108,
        CHART_PRICE_MAX = 109,
    }

    public enum ENUM_CHART_PROPERTY_STRING
    {
        CHART_COMMENT = 20,
    }
}
