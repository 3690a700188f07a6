/*
 * Enumerates five order modes: Normal plus four Moving variants.
 */
namespace EvlaLia.Windows.Charts.Primitives
{
    public enum OrderModes
    {
        Normal,
        MovingStopLoss,
        MovingTakeProft,
        MovingStopLossOrTakeProfit,
        MovingTargetPrice,
    }
}
