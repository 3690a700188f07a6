namespace EvlaLia.Data.Wrappers.MQL
{
    /// <summary>
    /// Price used for calculations.
    /// </summary>
    public enum ENUM_APPLIED_PRICE
    {
        /// <summary>
        /// Numbered from 0 in listed order. MqlChartBar.GetValue handles all seven members and
        /// throws for any other value.
        /// </summary>
        PRICE_CLOSE = 0,
        PRICE_OPEN,
        PRICE_HIGH,
        PRICE_LOW,
        PRICE_MEDIAN,
        PRICE_TYPICAL,
        PRICE_WEIGHTED,
    }
}
