/*
 * Maps older function names onto their current equivalents. Each method passes its argument array
 * unchanged to another member of this class and returns that result, so argument handling,
 * defaults and exceptions are those of the target. Changing a target's behaviour changes its alias
 * too.
 */
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions
    {
        public override int BarsPerWindow(params object[] p)
        {
            return WindowBarsPerChart(p);
        }
        public override string ClientTerminalName(params object[] p)
        {
            return TerminalName(p);
        }
        public override long CurTime(params object[] p)
        {
            return TimeCurrent(p);
        }
        public override string CompanyName(params object[] p)
        {
            return TerminalCompany(p);
        }
        public override int FirstVisibleBar(params object[] p)
        {
            return WindowFirstVisibleBar(p);
        }
        /// <summary>
        /// Highest, Lowest and HistoryTotal forward to iHighest, iLowest and OrdersHistoryTotal, so
        /// they return exactly what those methods return.
        /// </summary>
        public override int Highest(params object[] p)
        {
            return iHighest(p);
        }
        public override int HistoryTotal(params object[] p)
        {
            return OrdersHistoryTotal(p);
        }
        public override long LocalTime(params object[] p)
        {
            return TimeLocal(p);
        }
        public override int Lowest(params object[] p)
        {
            return iLowest(p);
        }
        public override int ObjectsRedraw(params object[] p)
        {
            return WindowRedraw(p);
        }
        public override double PriceOnDropped(params object[] p)
        {
            return WindowPriceOnDropped(p);
        }
        public override bool ScreenShot(params object[] p)
        {
            return WindowScreenShot(p);
        }
        public override string ServerAddress(params object[] p)
        {
            return AccountServer(p);
        }
        public override long TimeOnDropped(params object[] p)
        {
            return WindowTimeOnDropped(p);
        }
    }
}
