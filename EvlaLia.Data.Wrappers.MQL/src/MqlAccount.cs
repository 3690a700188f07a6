using System.Drawing;
using EvlaLia.Data.Wrappers.MQL.Types;

namespace EvlaLia.Data.Wrappers.MQL
{
    /// <summary>
    /// Base account view that scripts query. Every member is virtual, and this class answers with
    /// fixed placeholder values: zero for all money figures, demo trade mode, trading and expert
    /// trading allowed, leverage 100, no pending-order limit and generic name strings. A simulator
    /// account overrides the members it can back with real data.
    /// </summary>
    public class MqlAccount
    {
        /// <summary>
        /// Returns the balance value of the current account.
        /// </summary>
        /// <returns>The balance value of the current account.</returns>
        public virtual double Balance => 0d;

        /// <summary>
        /// Returns the profit value of the current account.
        /// </summary>
        /// <returns>The profit value of the current account.</returns>
        public virtual double Profit => 0d;

        /// <summary>
        /// Returns the equity value of the current account.
        /// </summary>
        /// <returns>The equity value of the current account.</returns>
        public virtual double Equity => 0d;

        /// <summary>
        /// Returns the margin value of the current account.
        /// </summary>
        /// <returns>The margin value of the current account.</returns>
        public virtual double Margin => 0d;

        /// <summary>
        /// Returns the free margin value of the current account.
        /// </summary>
        /// <returns>The free margin value of the current account.</returns>
        public virtual double FreeMargin => 0d;

        /// <summary>
        /// Returns the margin level of the current account.
        /// </summary>
        /// <returns>The margin level of the current account.</returns>
        public virtual double MarginLevel => 0d;

        /// <summary>
        /// Returns the specified parameter of the current account.
        /// </summary>
        /// <returns>Return value of the property.</returns>
        public virtual double MarginCallLevel => 0d;

        /// <summary>
        /// Returns the specified parameter of the current account.
        /// </summary>
        /// <returns>Return value of the property</returns>
        public virtual double StopOutLevel => 0d;

        /// <summary>
        /// Returns the account number of the current account.
        /// </summary>
        /// <returns>The account number of the current account.</returns>
        public virtual int Number => 0;

        /// <summary>
        /// Returns the trading mode for the current account.
        /// </summary>
        /// <returns>The trading mode for the current account.</returns>
        public virtual ENUM_ACCOUNT_TRADE_MODE TradeMode => ENUM_ACCOUNT_TRADE_MODE.ACCOUNT_TRADE_MODE_DEMO;

        /// <summary>
        /// Returns the method for calculating the floating loss for the current account.
        /// </summary>
        /// <returns>The method for calculating the floating loss for the current account.</returns>
        public virtual ENUM_ACCOUNT_STOPOUT_MODE StopOutMode => ENUM_ACCOUNT_STOPOUT_MODE.ACCOUNT_STOPOUT_MODE_PERCENT;

        /// <summary>
        /// Returns the permission for trading for the current account.
        /// </summary>
        /// <returns>true if trading is allowed. Otherwise, false.</returns>
        public virtual bool TradeAllowed => true;

        /// <summary>
        /// Expert join account.
        /// </summary>
        /// <returns>true if the Expert Advisor is allowed to trade on the account. Otherwise, false.</returns>
        public virtual bool ExpertAllowed => true;

        /// <summary>
        /// Returns the leverage of the current account.
        /// </summary>
        /// <returns>The leverage of the current account.</returns>
        public virtual int Leverage => 100;

        /// <summary>
        /// Returns the the maximum allowed number of pending orders for the current account.
        /// </summary>
        /// <returns> Value of the property. May be 0 if the number of orders is not limited.</returns>
        public virtual int LimitOrders => 0;

        /// <summary>
        /// Returns the client name of the current account.
        /// </summary>
        /// <returns>The client name of the current account.</returns>
        public virtual string Name => "Client name";

        /// <summary>
        /// Returns the brokerage company name the current account.
        /// </summary>
        /// <returns>The brokerage company name the current account.</returns>
        public virtual string Company => "Company";

        /// <summary>
        /// Returns the server of the current account.
        /// </summary>
        /// <returns>The server of the current account.</returns>
        public virtual string Server => "Server";


        /// <summary>
        /// Returns the credit of the current account.
        /// </summary>
        /// <returns>The credit of the current account.</returns>
        public virtual double Credit => 0d;
        /// <summary>
        /// Returns the deposit currency of the current account.
        /// </summary>
        /// <returns>The deposit currency of the current account.</returns>
        public virtual string Currency => "Currency";

        /// <summary>
        /// Returns the free margin value remaining after the specified position has been opened at the current price on the current account.
        /// </summary>
        /// <param name="symbol">Financial instrument name.</param>
        /// <param name="type">Position type. May be any of the enumeration values.</param>
        /// <param name="volume">Size of position in lots.</param>
        /// <returns>Number of free margin units if the position is successfully opened. If there are insufficient funds, an empty value is returned. In this case, use GetLastError() for additional error information.</returns>
        public virtual double FreeMarginCheck(string symbol, ENUM_ORDER_TYPE type, double volume)
        {
            // Always zero here, whatever symbol, order type or volume is passed. No margin is
            // computed.
            return 0d;
        }

        /// <summary>
        /// Returns calculation mode of free margin allowed to open orders on the current account.
        /// </summary>
        /// <returns>Calculation mode of free margin allowed to open orders on the current account.</returns>
        public virtual double FreeMarginMode => 0d;

        
        /// <summary>
        /// Builds a new empty array on every read, so callers see no symbols and never share one
        /// array instance.
        /// </summary>
        public virtual MqlSymbol[] Symbols => new MqlSymbol[0];
        /// <summary>
        /// Returns null for every name, so callers must handle a symbol that is not found.
        /// </summary>
        public virtual MqlSymbol GetSymbol(string name) => null;

        /// <summary>
        /// Null unless overridden. Code that reads the order cache must check for null before use.
        /// </summary>
        public virtual MqlOrderCache Orders => null;

        /// <summary>
        /// Plain settable slot with no validation. It starts out null until something assigns an
        /// order.
        /// </summary>
        public virtual MqlOrder SelectedOrder { get; set; }

        #region Tradings 

        /// <summary>
        /// Returns 0 and places nothing. Every argument, including the arrow colour, is ignored in
        /// this base.
        /// </summary>
        public virtual int SendOrder(string symbol, ENUM_ORDER_TYPE cmd, double volume, double price, int slippage, double stoploss, double takeprofit, string comment, int magic, long expiration, Color arrow_color)
        {
            return 0;
        }

        /// <summary>
        /// The functions are designed to check and asynchronously send trade requests.
        /// </summary>
        /// <param name="request"><see cref="MqlTradeRequest"/> (https://docs.mql4.com/ru/constants/tradingconstants/structures/mqltraderequest) structure describing the trade action</param>
        /// <param name="results"><see cref="MqlTradeResult"/> (https://docs.mql4.com/ru/constants/tradingconstants/structures/mqltradecheckresult) structure describing the result of trade action execution</param>
        public virtual bool SendOrderAsync(MqlTradeRequestWrapper request, MqlTradeCheckResultWrapper results)
        {
            // Always false here, and the result object is not written to, so callers get no trade
            // outcome unless a subclass overrides this.
            return false;
        }

        /// <summary>
        /// The functions are designed to check and asynchronously send trade requests.
        /// </summary>
        /// <param name="request"><see cref="MqlTradeRequest"/> (https://docs.mql4.com/ru/constants/tradingconstants/structures/mqltraderequest) structure describing the trade action</param>
        /// <param name="results"><see cref="MqlTradeCheckResult"/> (https://docs.mql4.com/ru/constants/tradingconstants/structures/mqltradecheckresult) (out) structure with description of check result returned by the server</param>
        /// <returns>True if check passed successfully, false otherwise. To know details about the check result, analyze the fields of the MqlTradeCheckResult structure</returns>
        public virtual bool CheckOrder(MqlTradeRequestWrapper request, MqlTradeCheckResultWrapper results)
        {
            // Always false, so every check reports failure unless overridden. The results object
            // is left as the caller passed it in.
            return false;
        }

        #endregion
    }
}
