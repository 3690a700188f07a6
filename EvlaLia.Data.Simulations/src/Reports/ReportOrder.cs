/*
 * A read-only view of one Order for reports. It turns dates, prices, sizes and pip values into
 * display strings, or into numbers and flags for sorting and filtering, and it reads the live
 * order on every access.
 */
using EvlaLia.Data.Simulations.Accounts;

namespace EvlaLia.Data.Simulations.Reports
{
    public class ReportOrder
    {
        private readonly Order Order;

        public ReportOrder(Order order)
        {
            Order = order;
        }

        public int ID
        {
            get { return Order.ID; }
        }

        public string Created
        {
            get { return Order.Created.ToDateTimeString(); }
        }

        public string Opened
        {
            // An order that was never opened shows an empty string here instead of a date.
            get { return Order.Opened == null ? "" : Order.Opened.Value.ToDateTimeString(); }
        }

        public bool WasOpen
        {
            get { return Order.Opened != null; }
        }

        public bool IsOpen
        {
            // An order counts as open only while it has an open time and no close time, so a
            // pending order is neither open nor closed.
            get { return WasOpen && !IsClosed; }
        }

        public long OpenedLong
        {
            // A missing open time becomes 0, so unopened orders sort before opened ones when this
            // value is used as a key.
            get { return Order.Opened == null ? 0 : Order.Opened.Value.ToBinary(); }
        }

        public string Closed
        {
            get { return Order.Closed == null ? "" : Order.Closed.Value.ToDateTimeString(); }
        }

        public bool IsClosed
        {
            get { return Order.Closed != null; }
        }

        public long ClosedLong
        {
            get { return Order.Closed == null ? 0 : Order.Closed.Value.ToBinary(); }
        }

        public double ClosedBalance
        {
            get { return Order.ClosedBalance; }
        }

        public double ClosedEquity
        {
            get { return Order.ClosedEquity; }
        }

        public string Type
        {
            get { return Order.TypeString; }
        }

        public string Ticker
        {
            get { return Order.Ticker.Name; }
        }

        public string Size
        {
            get
            {
                // Converts units to lots using the lot size for the order's ticker. For example,
                // 150000 units with a lot size of 100000 gives 1.5. The number of decimals comes
                // from the account's MinLotSize.
                var sizeValue = Order.Size / Order.Account.GetLotSize(Order.Ticker.Name);
                var sizePrecision = Quotes.Price.GetPrecision(Order.Account.MinLotSize);
                return Quotes.Price.ToString(sizeValue, sizePrecision);
            }
        }

        public string SizeUnits
        {
            get { return Order.Size.ToString(); }
        }

        public double SizeLots
        {
            get
            {
                var sizeValue = Order.Size / Order.Account.GetLotSize(Order.Ticker.Name);
                var sizePrecision = Quotes.Price.GetPrecision(Order.Account.MinLotSize);
                // Uses the same lot calculation as Size, then passes the value through an integer
                // form at that precision and back, so the number has the same decimals as the text
                // shown in Size.
                return Quotes.Price.ToDouble(Quotes.Price.ToInt64(sizeValue, sizePrecision), sizePrecision);
            }
        }

        public string Target
        {
            get { return Order.Ticker.FormatPrice(Order.TargetPrice); }
        }

        public string Open
        {
            get { return Order.Ticker.FormatPrice(Order.OpenPrice); }
        }

        public string Close
        {
            get { return Order.Ticker.FormatPrice(Order.ClosePrice); }
        }

        public string StopLoss
        {
            get { return Order.Ticker.FormatPrice(Order.StopLossPrice); }
        }

        public bool StopLossHit
        {
            get { return Order.WasClosedByStopLoss; }
        }

        public string TakeProfit
        {
            get { return Order.Ticker.FormatPrice(Order.TakeProfitPrice); }
        }

        public bool TakeProfitHit
        {
            get { return Order.WasClosedByTakeProfit; }
        }

        public double Commission
        {
            get { return Order.Commission; }
        }

        /// <summary>
        /// Returns the same value as Commission.
        /// </summary>
        public double Comission
        {
            get { return Order.Commission; }
        }

        public double Swap
        {
            get { return Order.Swap; }
        }

        public double Profit
        {
            get { return Order.Profit; }
        }

        public string ProfitPps
        {
            // The pip values in this property and the next two are blank for orders that never
            // opened, so the report shows no zero for them.
            get { return Order.WasOpen ? Order.ProfitPips.ToString() : ""; }
        }

        public string MaxProfitPps
        {
            get { return Order.WasOpen ? Order.MaxProfitPips.ToString() : ""; }
        }

        public string MaxLossPps
        {
            get { return Order.WasOpen ? Order.MaxLossPips.ToString() : ""; }
        }

        public bool HasError
        {
            // True when the order's Error text has a value.
            get { return Order.Error.HasValue(); }
        }

        public string Error
        {
            get { return Order.Error; }
        }

        public string Comment
        {
            get { return Order.Comment; }
        }
    }
}
