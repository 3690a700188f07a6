/*
 * Base symbol description whose properties return fixed defaults; a subclass overrides the ones it
 * can supply.
 */
using System;

namespace EvlaLia.Data.Wrappers.MQL
{
    public class MqlSymbol
    {
        /// <summary>
        /// Plain field the caller may set; the Tick property below does not read it and returns
        /// null.
        /// </summary>
        public MqlTick CurrentTick;

        public virtual string Name { get { return ""; } }
        public virtual string Description { get { return ""; } }
        public virtual string Path { get { return ""; } }
        /// <summary>
        /// Default point size and digit count used until a subclass overrides them.
        /// </summary>
        public virtual double Point { get { return 0.0001; } }
        public virtual int Digits { get { return 5; } }
        /// <summary>
        /// Prices, volumes, swaps and margins all default to 0.0, so code dividing by TickSize,
        /// VolumeStep or similar values gets a zero divisor unless a subclass overrides them.
        /// </summary>
        public virtual double Bid { get { return 0.0; } }
        public virtual double Ask { get { return 0.0; } }
        public virtual double TickValue { get { return 0.0; } }
        public virtual double TickSize { get { return 0.0; } }
        public virtual double TradeContractSize { get { return 0.0; } }
        public virtual double MinVolume { get { return 0.0; } }
        public virtual double MaxVolume { get { return 0.0; } }
        public virtual double VolumeStep { get { return 0.0; } }
        public virtual double SwapLong { get { return 0.0; } }
        public virtual double SwapShort { get { return 0.0; } }
        public virtual double MarginInitial { get { return 0.0; } }
        public virtual double MarginMaitenance { get { return 0.0; } }
        public virtual double MarginHedged { get { return 0.0; } }
        public virtual double MarginRequired { get { return 0.0; } }
        public virtual bool CloseByAllowed { get { return true; } }
        /// <summary>
        /// These two are the only auto-properties, so their values can be set from outside and are
        /// kept between reads.
        /// </summary>
        public virtual bool SelectedInMarketWatch { get; set; }
        public virtual bool VisibleInMarketWatch { get; set; }
        /// <summary>
        /// Reads the clock on each access, as Time below also does; StartTime and ExpirationTime
        /// return DateTime.MinValue instead.
        /// </summary>
        public virtual DateTime LastQuoteTime { get { return DateTime.Now; } }
        public virtual bool IsFloatingSpread { get { return true; } }
        public virtual int Spread { get { return 0; } }
        public virtual ENUM_SYMBOL_CALC_MODE ProfitCalculationMode { get { return ENUM_SYMBOL_CALC_MODE.SYMBOL_CALC_MODE_FOREX; } }
        public virtual ENUM_SYMBOL_CALC_MODE MarginCalculationMode { get { return ENUM_SYMBOL_CALC_MODE.SYMBOL_CALC_MODE_FOREX; } }
        public virtual ENUM_SYMBOL_TRADE_MODE TradeMode { get { return ENUM_SYMBOL_TRADE_MODE.SYMBOL_TRADE_MODE_FULL; } }
        public virtual DateTime StartTime { get { return DateTime.MinValue; } }
        public virtual DateTime ExpirationTime { get { return DateTime.MinValue; } }
        public virtual int StopLevel { get { return 0; } }
        public virtual int TradeFreezeLevel { get { return 0; } }
        public virtual ENUM_SYMBOL_TRADE_EXECUTION ExecutionMode { get { return ENUM_SYMBOL_TRADE_EXECUTION.SYMBOL_TRADE_EXECUTION_MARKET; } }
        public virtual ENUM_SYMBOL_SWAP_MODE SwapMode { get { return ENUM_SYMBOL_SWAP_MODE.SYMBOL_SWAP_MODE_INTEREST_CURRENT; } }
        /// <summary>
        /// Swap rollover day defaults to Thursday.
        /// </summary>
        public virtual ENUM_DAY_OF_WEEK SwapRollowerDay { get { return ENUM_DAY_OF_WEEK.THURSDAY; } }
        public virtual string BaseCurrency { get { return ""; } }
        public virtual string ProfitCurrency { get { return ""; } }
        public virtual string MarginCurrency { get { return ""; } }
        public virtual MqlTick Tick { get { return null; } }
        public virtual double LowDayPrice { get { return 0.0; } }
        public virtual double HighDayPrice { get { return 0.0; } }
        public virtual DateTime Time { get { return DateTime.Now; } }
        public virtual double LotSize { get { return 0.0; } }
    }
}
