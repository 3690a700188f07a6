/*
 * Wraps a simulation Order as a read-only view for reports, turning its times, prices and sizes
 * into display strings and passing money figures through as doubles. Each property reads the
 * wrapped order when it is called, so values follow the order if it changes after wrapping. Unset
 * open or close times give empty strings or 0 instead of throwing, and pip figures stay empty for
 * orders that never opened.
 */
using System;
using System.Reflection;

using EvlaLia;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Simulations.Accounts;

namespace EvlaLia.Windows.Reports
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ReportOrder : NoObfuscation
    {
        /// <summary>
        /// Must not be null, because every property dereferences it without a check.
        /// </summary>
        private readonly Order Order;

        public ReportOrder(Order order)
        {
            Order = order;
        }

        public int ID
        {
            get
            {
                return Order.ID;
            }
        }

        public string Created
        {
            get
            {
                return Format.ToDateTimeString(Order.Created);
            }
        }

        /// <summary>
        /// Gives an empty string instead of a formatted default date when the order never opened;
        /// Closed follows the same rule.
        /// </summary>
        public string Opened
        {
            get
            {
                return Order.Opened == null ? "" : Format.ToDateTimeString(Order.Opened.Value);
            }
        }

        public bool WasOpen
        {
            get
            {
                return Order.Opened != null;
            }
        }

        /// <summary>
        /// True only between opening and closing; an order that never opened counts as neither open
        /// nor was-open.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return WasOpen && !IsClosed;
            }
        }

        /// <summary>
        /// Gives 0 when the order never opened; otherwise DateTime.ToBinary, which packs ticks and
        /// the DateTime Kind into one long, so templates get a numeric value next to the Opened
        /// string.
        /// </summary>
        public long OpenedLong
        {
            get
            {
                return Order.Opened == null ? 0 : Order.Opened.Value.ToBinary();
            }
        }

        public string Closed
        {
            get
            {
                return Order.Closed == null ? "" : Format.ToDateTimeString(Order.Closed.Value);
            }
        }

        public bool IsClosed
        {
            get
            {
                return Order.Closed != null;
            }
        }

        public long ClosedLong
        {
            get
            {
                return Order.Closed == null ? 0 : Order.Closed.Value.ToBinary();
            }
        }

        public double ClosedBalance
        {
            get
            {
                return Order.ClosedBalance;
            }
        }

        public double ClosedEquity
        {
            get
            {
                return Order.ClosedEquity;
            }
        }

        public string Type
        {
            get
            {
                return Order.TypeString;
            }
        }

        public string Ticker
        {
            get
            {
                return Order.Ticker.Name;
            }
        }

        public string Size
        {
            get
            {
                // Units are converted to lots using the ticker's lot size, then shown with the
                // number of decimals that Price.GetPrecision derives from the account's minimum
                // lot size. For example, 150000 units at a lot size of 100000 is 1.5 lots.
                var sz = Order.Size / Order.Account.GetLotSize(Order.Ticker.Name);
                var dg = Price.GetPrecision(Order.Account.MinLotSize);
                return Price.ToString(sz, dg);
            }
        }

        public string SizeUnits
        {
            get
            {
                return Order.Size.ToString();
            }
        }

        /// <summary>
        /// Gives the same lot value as Size, but converted to an integer at that precision and
        /// back, so the number matches the digits the string shows.
        /// </summary>
        public double SizeLots
        {
            get
            {
                var sz = Order.Size / Order.Account.GetLotSize(Order.Ticker.Name);
                var dg = Price.GetPrecision(Order.Account.MinLotSize);
                return Price.ToDouble(Price.ToInt64(sz, dg), dg);
            }
        }

        /// <summary>
        /// Prices go through the ticker's FormatPrice, so the number of digits follows the
        /// instrument instead of a fixed count.
        /// </summary>
        public string Target
        {
            get
            {
                return Order.Ticker.FormatPrice(Order.TargetPrice);
            }
        }

        public string Open
        {
            get
            {
                return Order.Ticker.FormatPrice(Order.OpenPrice);
            }
        }

        public string Close
        {
            get
            {
                return Order.Ticker.FormatPrice(Order.ClosePrice);
            }
        }

        public string StopLoss
        {
            get
            {
                return Order.Ticker.FormatPrice(Order.StopLossPrice);
            }
        }

        public bool StopLossHit
        {
            get
            {
                return Order.WasClosedByStopLoss;
            }
        }

        public string TakeProfit
        {
            get
            {
                return Order.Ticker.FormatPrice(Order.TakeProfitPrice);
            }
        }

        public bool TakeProfitHit
        {
            get
            {
                return Order.WasClosedByTakeProfit;
            }
        }

        public double Commission
        {
            get
            {
                return Order.Commission;
            }
        }

        /// <summary>
        /// Returns the same value as Commission under this spelling.
        /// </summary>
        public double Comission
        {
            get
            {
                return Order.Commission;
            }
        }

        public double Swap
        {
            get
            {
                return Order.Swap;
            }
        }

        public double Profit
        {
            get
            {
                return Order.Profit;
            }
        }

        /// <summary>
        /// Empty when Order.WasOpen is false, so orders that never opened show no pip result. This
        /// checks the order's own flag, not this view's WasOpen, which reads Order.Opened.
        /// </summary>
        public string ProfitPps
        {
            get
            {
                if (!Order.WasOpen)
                {
                    return "";
                }

                return Order.ProfitPips.ToString();
            }
        }

        public string MaxProfitPps
        {
            get
            {
                if (!Order.WasOpen)
                {
                    return "";
                }


                return Order.MaxProfitPips.ToString();
            }
        }

        public string MaxLossPps
        {
            get
            {
                if (!Order.WasOpen)
                {
                    return "";
                }

                return Order.MaxLossPips.ToString();
            }
        }

        public bool HasError
        {
            get
            {
                return Order.Error.HasValue();
            }
        }

        public string Error
        {
            get
            {
                return Order.Error;
            }
        }

        public string Comment
        {
            get
            {
                return Order.Comment;
            }
        }
    }
}
