/*
 * Implements the symbol, terminal and time built-ins of the MQL function surface on top of the
 * wrapped account and simulation. Each override unpacks its loosely typed `params object[]`
 * through `Parameters`, looks up account or simulation state on `Wrapper`, and converts the answer
 * into MQL shapes: longs for datetimes and integer properties, and plain strings. The symbol
 * getters share one pattern: resolve the symbol by name, bail out with `ERR_SYMBOL_NOT_FOUND` (or
 * false) when it is missing, then switch on the property id. The time functions read the
 * simulation clock rather than the machine clock. They can fill a caller-supplied date structure
 * through the shared `SetMqlDateTimeStruct` helper.
 */
using System;
using System.CodeDom;
using System.Dynamic;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;
using EvlaLia.Data.Wrappers.MQL.Types;
using static EvlaLia.Data.Wrappers.MQL.MqlConstants;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions : MqlFunctionsDeclarations
    {
        public override double SymbolInfoDouble(params object[] p)
        {
            // Arguments are consumed in call order: symbol name first, then property id, so
            // swapping the calls would misread the arguments.
            FunctionParameters functionParameters = Parameters(p);
            string name = functionParameters.Next("");
            ENUM_SYMBOL_INFO_DOUBLE propId = functionParameters.Next(ENUM_SYMBOL_INFO_DOUBLE.SYMBOL_BID);
            // A third argument marks the by-reference form of the call, which this method rejects
            // before any lookup happens.
            if (functionParameters.Count == 3)
                throw new NotSupportedException("SymbolInfoDouble: Ref parameters not implemented yet");
            var symbol = Wrapper.Account.GetSymbol(name);
            // A missing symbol returns the error code as a numeric value rather than throwing, so
            // the caller receives a number it must compare against the code.
            if (symbol == null)
                return ERR_SYMBOL_NOT_FOUND;
            switch (propId)
            {
                case ENUM_SYMBOL_INFO_DOUBLE.SYMBOL_BID:
                    return symbol.Bid;
                case ENUM_SYMBOL_INFO_DOUBLE.SYMBOL_ASK:
                    return symbol.Ask;
                case ENUM_SYMBOL_INFO_DOUBLE.SYMBOL_POINT:
                    return symbol.Point;
                case ENUM_SYMBOL_INFO_DOUBLE.SYMBOL_TRADE_TICK_VALUE:
                    return symbol.TickValue;
                case ENUM_SYMBOL_INFO_DOUBLE.SYMBOL_TRADE_TICK_SIZE:
                    return symbol.TickSize;
                case ENUM_SYMBOL_INFO_DOUBLE.SYMBOL_TRADE_CONTRACT_SIZE:
                    return symbol.TradeContractSize;
                case ENUM_SYMBOL_INFO_DOUBLE.SYMBOL_VOLUME_MIN:
                    return symbol.MinVolume;
                case ENUM_SYMBOL_INFO_DOUBLE.SYMBOL_VOLUME_MAX:
                    return symbol.MaxVolume;
                case ENUM_SYMBOL_INFO_DOUBLE.SYMBOL_VOLUME_STEP:
                    return symbol.VolumeStep;
                case ENUM_SYMBOL_INFO_DOUBLE.SYMBOL_SWAP_LONG:
                    return symbol.SwapLong;
                case ENUM_SYMBOL_INFO_DOUBLE.SYMBOL_SWAP_SHORT:
                    return symbol.SwapShort;
                case ENUM_SYMBOL_INFO_DOUBLE.SYMBOL_MARGIN_INITIAL:
                    return symbol.MarginInitial;
                case ENUM_SYMBOL_INFO_DOUBLE.SYMBOL_MARGIN_MAINTENANCE:
                    return symbol.MarginMaitenance;
            }

            // A property id not covered by the switch yields the same error code as a missing
            // symbol, so the two cases cannot be told apart from the result.
            return ERR_SYMBOL_NOT_FOUND;
        }

        public override long SymbolInfoInteger(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            string name = functionParameters.Next("");
            ENUM_SYMBOL_INFO_INTEGER propId = functionParameters.Next(ENUM_SYMBOL_INFO_INTEGER.SYMBOL_SELECT);
            // As in the double variant, a three-argument call is rejected, here with
            // `NotImplementedException` instead of `NotSupportedException`.
            if (functionParameters.Count == 3)
                throw new NotImplementedException("SymbolInfoInteger: Ref parameters not implemented yet");
            var symbol = Wrapper.Account.GetSymbol(name);
            if (symbol == null)
                return ERR_SYMBOL_NOT_FOUND;
            switch (propId)
            {
                case ENUM_SYMBOL_INFO_INTEGER.SYMBOL_SELECT:
                    // Boolean properties are reported as 1 or 0 because the function's result type
                    // is integral.
                    return symbol.SelectedInMarketWatch ? 1 : 0;
                case ENUM_SYMBOL_INFO_INTEGER.SYMBOL_VISIBLE:
                    return symbol.VisibleInMarketWatch ? 1 : 0;
                case ENUM_SYMBOL_INFO_INTEGER.SYMBOL_TIME:
                    // Time properties go through `ToMqlDateTime` so they come back in the same
                    // long form that `TimeCurrent` and the other time functions use.
                    return symbol.LastQuoteTime.ToMqlDateTime();
                case ENUM_SYMBOL_INFO_INTEGER.SYMBOL_DIGITS:
                    return symbol.Digits;
                case ENUM_SYMBOL_INFO_INTEGER.SYMBOL_SPREAD_FLOAT:
                    return symbol.IsFloatingSpread ? 1 : 0 ;
                case ENUM_SYMBOL_INFO_INTEGER.SYMBOL_SPREAD:
                    return symbol.Spread;
                case ENUM_SYMBOL_INFO_INTEGER.SYMBOL_TRADE_CALC_MODE:
                    // Enum-valued properties are cast to `int` and widened to `long`, so the
                    // result is the enum's underlying number.
                    return (int)symbol.ProfitCalculationMode;
                case ENUM_SYMBOL_INFO_INTEGER.SYMBOL_TRADE_MODE:
                    return (int)symbol.TradeMode;
                case ENUM_SYMBOL_INFO_INTEGER.SYMBOL_START_TIME:
                    return symbol.StartTime.ToMqlDateTime();
                case ENUM_SYMBOL_INFO_INTEGER.SYMBOL_EXPIRATION_TIME:
                    return symbol.ExpirationTime.ToMqlDateTime();
                case ENUM_SYMBOL_INFO_INTEGER.SYMBOL_TRADE_STOPS_LEVEL:
                    return symbol.StopLevel;
                case ENUM_SYMBOL_INFO_INTEGER.SYMBOL_TRADE_FREEZE_LEVEL:
                    return symbol.TradeFreezeLevel;
                case ENUM_SYMBOL_INFO_INTEGER.SYMBOL_TRADE_EXEMODE:
                    return (int)symbol.ExecutionMode;
                case ENUM_SYMBOL_INFO_INTEGER.SYMBOL_SWAP_MODE:
                    return (int)symbol.SwapMode;
                case ENUM_SYMBOL_INFO_INTEGER.SYMBOL_SWAP_ROLLOVER3DAYS:
                    return (int)symbol.SwapRollowerDay;
            }
            // Unhandled property ids fall through to the error code, matching the behaviour for an
            // unknown symbol.
            return ERR_SYMBOL_NOT_FOUND;
        }

        public override string SymbolInfoString(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            string name = functionParameters.Next("");
            ENUM_SYMBOL_INFO_STRING propId = functionParameters.Next(ENUM_SYMBOL_INFO_STRING.SYMBOL_CURRENCY_BASE);
            if (functionParameters.Count == 3)
                throw new NotImplementedException("SymbolInfoString: Ref parameters not implemented yet");
            var symbol = Wrapper.Account.GetSymbol(name);
            // The string variant has no numeric channel, so the error code is returned as its text
            // form and appears in the same slot as a real property value.
            if (symbol == null)
                return ERR_SYMBOL_NOT_FOUND.ToString();
            switch (propId)
            {
                case ENUM_SYMBOL_INFO_STRING.SYMBOL_CURRENCY_BASE:
                    return symbol.BaseCurrency;
                case ENUM_SYMBOL_INFO_STRING.SYMBOL_CURRENCY_PROFIT:
                    return symbol.ProfitCurrency;
                case ENUM_SYMBOL_INFO_STRING.SYMBOL_CURRENCY_MARGIN:
                    return symbol.MarginCurrency;
                case ENUM_SYMBOL_INFO_STRING.SYMBOL_DESCRIPTION:
                    return symbol.Description;
                case ENUM_SYMBOL_INFO_STRING.SYMBOL_PATH:
                    return symbol.Path;
            }
            // An unmatched string property also yields the error code's text.
            return ERR_SYMBOL_NOT_FOUND.ToString();
        }

        public override bool SymbolInfoTick(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            string name = functionParameters.Next("");
            // The second argument is the caller's tick structure. It stays an untyped object and
            // is written through `MqlTickWrapper` below.
            object tick = functionParameters.Next<object>(null);
            var symbol = Wrapper.Account.GetSymbol(name);
            if (symbol == null)
                return false;
            // Missing symbol, missing target structure or a symbol without a current tick all
            // report false, and nothing is written in those cases.
            if (tick == null)
                return false;
            var bid = symbol.Tick;
            if (bid == null)
                return false;
            // Each field of the symbol's current tick is copied into the caller's structure
            // through the wrapper's setters.
            var tickWrapper = new MqlTickWrapper(tick)
            {
                time = bid.time,
                bid = bid.bid,
                ask = bid.ask,
                last = bid.last,
                volume = bid.volume,
                time_msc = bid.time_msc,
                flags = bid.flags,
                volume_real = bid.volume_real
            };
            // The result compares the bid read back from the wrapper with the source bid. If the
            // bid is NaN the comparison is false, because NaN never equals itself.
            return tickWrapper.bid == bid.bid;
        }

        public override string SymbolName(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            int position = functionParameters.Next(0);
            // The position indexes `Symbols` directly with no range check, so an index outside 0
            // to `SymbolsTotal() - 1` throws. It defaults to 0 when no argument is passed.
            return Wrapper.Account.Symbols[position].Name;
        }

        public override bool SymbolSelect(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            string name = functionParameters.Next("");
            bool selected = functionParameters.Next(true);
            var symbol = Wrapper.Account.GetSymbol(name);
            if (symbol == null)
                return false;
            // Selection only changes the in-memory flag, which `SymbolInfoInteger` then reports
            // for `SYMBOL_SELECT`.
            symbol.SelectedInMarketWatch = selected;
            return true;
        }

        public override int SymbolsTotal(params object[] p)
        {
            return Wrapper.Account.Symbols.Length;
        }

        public override string TerminalCompany(params object[] p)
        {
            // The company name is a fixed string and does not depend on the account.
            return "EvlaLia";
        }

        public override long TimeCurrent(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            // With an argument, the structure is filled from the simulation clock before the long
            // value is returned. Without one, only the long value is produced.
            if (functionParameters.Count > 0)
            {
                dynamic mqlDateTime = functionParameters.Next<object>(null);
                SetMqlDateTimeStruct(mqlDateTime, Wrapper.Simulation.DateTime);
            }
            return Wrapper.Simulation.DateTime.ToMqlDateTime();
        }

        public override int TimeDay(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            long mqlDateTime = functionParameters.Next(0L);
            // Each field extractor converts the MQL long back to a `DateTime` and reads one
            // component. A missing argument defaults to 0, so the component comes from the
            // datetime that `FromMqlDateTime` produces for 0.
            var dateTime = MqlExtentions.FromMqlDateTime(mqlDateTime);
            return dateTime.Day;
        }

        public override int TimeDaylightSavings(params object[] p)
        {
            // Daylight saving is always reported as 0.
            return 0;
        }

        public override int TimeDayOfWeek(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            long mqlDateTime = functionParameters.Next(0L);
            var date = MqlExtentions.FromMqlDateTime(mqlDateTime);
            // Maps Sunday to 0 through Saturday to 6, matching the numeric order of
            // `System.DayOfWeek`. The default branch is reached only for a value outside the seven
            // named days.
            switch (date.DayOfWeek)
            {
                case System.DayOfWeek.Sunday:
                    return 0;
                case System.DayOfWeek.Monday:
                    return 1;
                case System.DayOfWeek.Tuesday:
                    return 2;
                case System.DayOfWeek.Wednesday:
                    return 3;
                case System.DayOfWeek.Thursday:
                    return 4;
                case System.DayOfWeek.Friday:
                    return 5;
                case System.DayOfWeek.Saturday:
                    return 6;
                default:
                    throw new NotSupportedException("Invalid day of week");
            }
        }

        public override int TimeDayOfYear(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            long mqlDateTime = functionParameters.Next(0L);
            var date = MqlExtentions.FromMqlDateTime(mqlDateTime);
            return date.DayOfYear;
        }

        public override long TimeGMT(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            // GMT is the simulation time plus the configured time zone offset. For example, 10:00
            // with a `TimeZone` of -2 hours gives 08:00, and `TimeGMTOffset` then reports -7200.
            var gmt = Wrapper.Simulation.DateTime + Wrapper.Simulation.TimeZone;
            if (functionParameters.Count == 0)
                return gmt.ToMqlDateTime();
            // Unlike `TimeCurrent`, the optional structure is taken by index rather than through
            // `Next`.
            dynamic mqlDateTime = functionParameters[0];
            SetMqlDateTimeStruct(mqlDateTime, gmt);
            return gmt.ToMqlDateTime();
        }

        /// <summary>
        /// Writes eight fields onto any object through dynamic binding. The target must expose
        /// members with these names, or the runtime binder throws, and a null target also throws.
        /// `day_of_week` uses the `DayOfWeek` number with Sunday as 0.
        /// </summary>
        private void SetMqlDateTimeStruct(dynamic mqlDateTime, DateTime value)
        {
            mqlDateTime.year = value.Year;
            mqlDateTime.mon = value.Month;
            mqlDateTime.day = value.Day;
            mqlDateTime.hour = value.Hour;
            mqlDateTime.min = value.Minute;
            mqlDateTime.sec = value.Second;
            mqlDateTime.day_of_week = (int)value.DayOfWeek;
            mqlDateTime.day_of_year = value.DayOfYear;
        }

        public override int TimeGMTOffset(params object[] p)
        {
            // The offset is truncated to whole seconds and keeps its sign, so it is the amount
            // added to local time to get GMT.
            return (int)Wrapper.Simulation.TimeZone.TotalSeconds;
        }

        public override int TimeHour(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            long mqlDateTime = functionParameters.Next(0L);
            var date = mqlDateTime.FromMqlDateTime();
            return date.Hour;
        }

        public override long TimeLocal(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            // Local time here is simply the simulation clock, with no time zone applied.
            var local = Wrapper.Simulation.DateTime;
            if (functionParameters.Count == 0)
                return local.ToMqlDateTime();
            dynamic mqlDateTime = functionParameters[0];
            SetMqlDateTimeStruct(mqlDateTime, local);
            return local.ToMqlDateTime();
        }

        public override int TimeMinute(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            long mqlDateTime = functionParameters.Next(0L);
            var date = mqlDateTime.FromMqlDateTime();
            return date.Minute;
        }

        public override int TimeMonth(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            long mqlDateTime = functionParameters.Next(0L);
            var date = mqlDateTime.FromMqlDateTime();
            return date.Month;
        }

        public override int TimeSeconds(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            long mqlDateTime = functionParameters.Next(0L);
            var date = mqlDateTime.FromMqlDateTime();
            return date.Second;
        }

        public override string TimeToStr(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            long mqlDateTime = functionParameters.Next(0L);
            // Mode is a bit mask and defaults to date plus minutes. For example, the default mode
            // on 2020-03-05 14:07:09 yields "2020.03.05 14:07".
            int mode = functionParameters.Next(TIME_DATE | TIME_MINUTES);
            string result = "";
            if ((mode & TIME_DATE) != 0)
                result += mqlDateTime.FromMqlDateTime().ToString("yyyy.MM.dd");
            // The minutes format is skipped when the seconds flag is also set, because the seconds
            // format already includes hours and minutes and would otherwise print the time twice.
            if ((mode & TIME_MINUTES) != 0 && (mode & TIME_SECONDS) == 0)
                result += mqlDateTime.FromMqlDateTime().ToString(" HH:mm");
            if ((mode & TIME_SECONDS) != 0)
                result += mqlDateTime.FromMqlDateTime().ToString(" HH:mm:ss");
            // Trim removes the leading space left when only a time part is requested. For example,
            // `TIME_SECONDS` alone gives "14:07:09".
            return result.Trim();
        }

        public override string TimeToString(params object[] p)
        {
            // Both MQL names share one implementation and therefore the same mode handling.
            return TimeToStr(p);
        }

        public override int TimeToStruct(params object[] p)
        {
            FunctionParameters functionParameters = Parameters(p);
            long mqlDateTime = functionParameters.Next(0L);
            // A call without a structure argument leaves the target null, so the dynamic
            // assignments in `SetMqlDateTimeStruct` throw at run time.
            dynamic dt_struct = functionParameters.Next<object>(null);
            SetMqlDateTimeStruct(dt_struct, mqlDateTime.FromMqlDateTime());
            // Always returns 0 once the structure is filled, with no separate failure result.
            return 0;
        }
    }
}
