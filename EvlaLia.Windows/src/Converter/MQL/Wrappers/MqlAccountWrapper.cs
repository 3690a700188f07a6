using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Data.Wrappers.MQL;


namespace EvlaLia.Windows.Converter.MQL.Wrappers
{
    /// <summary>
    /// The simulation's account as the MQL account: its money figures, its tickers as symbols and
    /// its orders. Orders a script sends are made by the account, as automated orders, in the
    /// simulation transaction of the tick the expert runs in (see Backtester).
    /// </summary>
    public class MqlAccountWrapper : MqlAccount
    {
        private readonly Account Account;
        private readonly MqlOrderCache _orders;
        private readonly Dictionary<string, MqlSymbol> SymbolCache = new Dictionary<string, MqlSymbol>();

        public MqlAccountWrapper(Account account)
        {
            Account = account;
            _orders = new MqlOrderCache(account.Orders, x => new MqlOrderWrapper(x));
        }

        public override double Balance => Account.Balance;
        /// <summary>
        /// The profit of the open orders.
        /// </summary>
        public override double Profit => Account.UnreleasedProfit;
        public override double Equity => Account.Equity;
        public override double Margin => Account.Margin;
        public override double FreeMargin => Account.FreeMargin;
        /// <summary>
        /// Equity to margin in percents; 0 with no margin in use.
        /// </summary>
        public override double MarginLevel => Account.Margin == 0 ? 0 : Account.Equity / Account.Margin * 100;
        public override double MarginCallLevel => Account.MarginCallLevel;
        /// <summary>
        /// The account closes its orders at the margin call level.
        /// </summary>
        public override double StopOutLevel => Account.MarginCallLevel;
        public override int Leverage => Account.Leverage;
        public override string Currency => Account.Currency;

        public override MqlSymbol[] Symbols => Account.Simulation.Quotes.Tickers.Select(x => GetSymbol(x.Name)).ToArray();

        /// <summary>
        /// Null for a ticker the quotes do not hold.
        /// </summary>
        public override MqlSymbol GetSymbol(string name)
        {
            if (!Account.Simulation.Quotes.Contains(name)) return null;
            lock (SymbolCache)
                return SymbolCache.GetValue(name, null) ?? (SymbolCache[name] = new MqlSymbolWrapper(Account, Account.Simulation.Quotes[name]));
        }

        public override MqlOrderCache Orders => _orders;

        /// <summary>
        /// The free margin left after opening that many lots now.
        /// </summary>
        public override double FreeMarginCheck(string symbol, ENUM_ORDER_TYPE type, double volume)
        {
            var ticker = Account.Simulation.Quotes[symbol];
            return Account.FreeMargin - Account.GetRequiredMargin(ticker, volume * Account.GetLotSize(ticker.Name), type.IsLong());
        }

        /// <summary>
        /// The new order's ticket, or -1 when the account refuses it. Market orders keep to the
        /// slippage from the given price; pending orders wait at price and expire at expiration
        /// (0 for never).
        /// </summary>
        public override int SendOrder(string symbol, ENUM_ORDER_TYPE cmd, double volume, double price, int slippage, double stoploss, double takeprofit, string comment, int magic, long expiration, Color arrow_color)
        {
            try
            {
                var size = (long)Math.Round(volume * Account.GetLotSize(symbol));
                Order order;
                switch (cmd)
                {
                    case ENUM_ORDER_TYPE.OP_BUY:
                    case ENUM_ORDER_TYPE.OP_SELL:
                        order = Account.CreateMarketOrder(symbol, size, cmd == ENUM_ORDER_TYPE.OP_BUY, stoploss, takeprofit, true, magic, price, slippage);
                        break;
                    case ENUM_ORDER_TYPE.OP_BUYLIMIT:
                    case ENUM_ORDER_TYPE.OP_SELLLIMIT:
                    case ENUM_ORDER_TYPE.OP_BUYSTOP:
                    case ENUM_ORDER_TYPE.OP_SELLSTOP:
                        var isLimit = cmd == ENUM_ORDER_TYPE.OP_BUYLIMIT || cmd == ENUM_ORDER_TYPE.OP_SELLLIMIT;
                        order = Account.CreateLimitOrder(symbol, size, isLimit, cmd.IsLong(), price, stoploss, takeprofit, true, magic);
                        if (expiration > 0) order.Expiration = expiration.FromMqlDateTime();
                        break;
                    default:
                        return -1;
                }

                order.Comment = comment;
                order.IsExpertGenerated = true;
                order.OpenArrowColor = arrow_color;
                return order.ID;
            }
            catch (OrderException)
            {
                return -1;
            }
        }
    }
}
