/*
 * Enumerates eight chart signs: open and close marks for long and short orders, plus buy and sell
 * limit and stop orders.
 */
using System.Reflection;

namespace EvlaLia.Windows.Charts.Primitives
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum Signs
    {
        LongOrderOpen,
        LongOrderClose,
        ShortOrderOpen,
        ShortOrderClose,
        BuyLimitOrder,
        BuyStopOrder,
        SellLimitOrder,
        SellStopOrder,
    }
}
