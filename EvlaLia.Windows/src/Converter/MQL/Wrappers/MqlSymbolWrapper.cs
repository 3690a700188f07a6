/*
 * Adapts a simulated account and one ticker to the MqlSymbol members that converted MQL code
 * reads. Prices come from the current tick, and time-dependent values such as tick value and
 * spread are evaluated at the account's simulation time. Sizes, margins and swaps are looked up on
 * the account by this ticker's name, while many trading properties are fixed constants.
 */
using System;
using EvlaLia.Data.Wrappers.MQL;


namespace EvlaLia.Windows.Converter.MQL.Wrappers
{
    public class MqlSymbolWrapper : MqlSymbol
    {
        private readonly EvlaLia.Data.Simulations.Accounts.Account Account;
        private readonly EvlaLia.Data.Quotes.Ticker Ticker;

        public MqlSymbolWrapper(EvlaLia.Data.Simulations.Accounts.Account account, EvlaLia.Data.Quotes.Ticker ticker)
        {
            Account = account;
            Ticker = ticker;
        }

        public override string Name => Ticker.Name;
        public override string Description => Ticker.Description;
        public override string Path => Name;
        /// <summary>
        /// Point and TickSize both use the pip size, so one tick equals one pip here.
        /// </summary>
        public override double Point => Ticker.PipSize;
        public override int Digits => Ticker.Precision;
        /// <summary>
        /// Zero when no tick is available.
        /// </summary>
        public override double Bid => Tick?.bid ?? 0;
        public override double Ask => Tick?.ask ?? 0;

        /// <summary>
        /// Profit for a one-pip move on a long position of one lot, valued at the simulation time.
        /// </summary>
        public override double TickValue => Account.GetProfitPerPip(Ticker, isLong: true, size: Account.GetLotSize(Ticker.Name), dateTime: Account.Simulation.DateTime);
        public override double TickSize => Ticker.PipSize;
        public override double TradeContractSize => Account.GetLotSize(Ticker.Name);
        /// <summary>
        /// Minimum volume and volume step both equal the account's minimum lot size, and the
        /// maximum is unbounded.
        /// </summary>
        public override double MinVolume => Account.MinLotSize;
        public override double MaxVolume => double.MaxValue;
        public override double VolumeStep => Account.MinLotSize;
        /// <summary>
        /// Zero when the account has no swap entry for the symbol.
        /// </summary>
        public override double SwapLong => Account.GetSwap(Ticker.Name)?.Long ?? 0;
        public override double SwapShort => Account.GetSwap(Ticker.Name)?.Short ?? 0;

        /// <summary>
        /// Initial and required margin use the same calculation, for a long position of one lot.
        /// </summary>
        public override double MarginInitial => Account.GetRequiredMargin(Ticker, Account.GetLotSize(Ticker.Name), true);
        public override double MarginMaitenance => 0;
        public override double MarginHedged => 0;

        public override bool CloseByAllowed => true;
        public override double MarginRequired => Account.GetRequiredMargin(Ticker, Account.GetLotSize(Ticker.Name), true);
        /// <summary>
        /// DateTime.MinValue when no tick is available; Time returns this value as well.
        /// </summary>
        public override DateTime LastQuoteTime => Tick?.time.FromMqlDateTime() ?? DateTime.MinValue;
        /// <summary>
        /// A ticker spread of int.MinValue marks a floating spread.
        /// </summary>
        public override bool IsFloatingSpread => Ticker.Spread == int.MinValue;
        /// <summary>
        /// Uses the ticker's tick at simulation time even when CurrentTick is set, takes the
        /// difference on the integer price fields, and gives 0 when there is no tick.
        /// </summary>
        public override int Spread
        {
            get
            {
                var tick = Ticker.GetTick(Account.Simulation.DateTime);
                return tick == null ? 0 : tick.Ask32 - tick.Bid32;
            }
        }
        public override ENUM_SYMBOL_CALC_MODE ProfitCalculationMode => ENUM_SYMBOL_CALC_MODE.SYMBOL_CALC_MODE_FOREX;
        public override ENUM_SYMBOL_CALC_MODE MarginCalculationMode => ENUM_SYMBOL_CALC_MODE.SYMBOL_CALC_MODE_FOREX;
        public override ENUM_SYMBOL_TRADE_MODE TradeMode => ENUM_SYMBOL_TRADE_MODE.SYMBOL_TRADE_MODE_FULL;
        public override DateTime StartTime => DateTime.MinValue;
        public override DateTime ExpirationTime => DateTime.MinValue;
        public override int StopLevel => Account.MinStopDistance;
        public override int TradeFreezeLevel => 0;
        public override ENUM_SYMBOL_TRADE_EXECUTION ExecutionMode => ENUM_SYMBOL_TRADE_EXECUTION.SYMBOL_TRADE_EXECUTION_MARKET;
        public override ENUM_SYMBOL_SWAP_MODE SwapMode => ENUM_SYMBOL_SWAP_MODE.SYMBOL_SWAP_MODE_INTEREST_CURRENT;
        public override ENUM_DAY_OF_WEEK SwapRollowerDay => ENUM_DAY_OF_WEEK.THURSDAY;
        public override string ProfitCurrency => Account.Currency;
        public override string MarginCurrency => Account.Currency;
        /// <summary>
        /// A set CurrentTick takes precedence; otherwise the ticker's tick at simulation time is
        /// converted, which yields null when none exists.
        /// </summary>
        public override MqlTick Tick => CurrentTick == null ? Ticker.GetTick(Account.Simulation.DateTime)?.ToMqlTick() : CurrentTick;

        public override DateTime Time => LastQuoteTime;

        public override double LotSize => Account.GetLotSize(Ticker.Name);
    }
}
