/*
 * Models one simulated trading order as a row of the "Orders" table, with every stored value held
 * in a Property bound to a named column. Pending limit and stop orders wait for a trigger price.
 * Open orders track stop loss, take profit and trailing stop levels. Validation methods read the
 * current tick and the account's minimum distances, and the price setters quietly drop values that
 * fail them. The simulation calls GetChanges to find the first tick in a range where something
 * would happen. It then calls OnDateTimeChanged, which opens or closes the order through Account,
 * moves the stop loss and accrues swap. Profit and margin are converted into the account currency
 * through cross tickers.
 */
using System;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Incremental;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace EvlaLia.Data.Simulations.Accounts
{
	/// <summary>
	/// Persisted order entity. Its state moves from pending to open to closed, driven by the Opened
	/// and Closed timestamps.
	/// </summary>
	[IncrementalTableAttribute("Orders")]
	public class Order : SimulationDatabaseObject
	{
		/// <summary>
		/// Cache for the lazily loaded many-to-one Account relation. The setter keeps it in step
		/// with the stored relation.
		/// </summary>
		private Account _account;
		/// <summary>
		/// Each field is bound in the constructor to the column whose name is passed to
		/// GetProperty. All reads and writes go through its Value.
		/// </summary>
		private readonly Property<DateTime> _created;
		private readonly Property<DateTime?> _executed;
		private readonly Property<DateTime?> _opened;
		private readonly Property<DateTime?> _closed;
		private readonly Property<DateTime?> _expiration;
		private readonly Property<String> _error;
		private readonly Property<String> _type;
		private readonly Property<String> _ticker;
		private readonly Property<Double> _size;
		private readonly Property<Double> _initialSize;
		private readonly Property<Boolean> _isLong;
		private readonly Property<String> _comment;
		private readonly Property<Double> _targetPrice;
		private readonly Property<Double> _openPrice;
		private readonly Property<Double> _stopLossPrice;
		private readonly Property<int> _trailingStopLevel;
		private readonly Property<Double> _takeProfitPrice;
		private readonly Property<Double> _closePrice;
		private readonly Property<Double> _commission;
		private readonly Property<Double> _swap;
		private readonly Property<int> _maxProfitPips;
		private readonly Property<int> _maxLossPips;
		private readonly Property<Double> _closedBalance;
		private readonly Property<Double> _closedEquity;
		private readonly Property<Double> _profit;
		private readonly Property<int> _magicNumber;
		private readonly Property<Boolean> _isExpertGenerated;
		private readonly Property<int> _openArrowColor;
		private readonly Property<int> _closeArrowColor;
		private readonly Property<Boolean> _isAutomated;

		public Order()
		{
			_created = GetProperty<DateTime>("Created");
			_executed = GetProperty<DateTime?>("Executed");
			_opened = GetProperty<DateTime?>("Opened");
			_closed = GetProperty<DateTime?>("Closed");
			_expiration = GetProperty<DateTime?>("Expiration");
			_error = GetProperty<String>("Error");
			_type = GetProperty<String>("Type");
			_ticker = GetProperty<String>("Ticker");
			_size = GetProperty<Double>("Size");
			_initialSize = GetProperty<Double>("InitialSize");
			_isLong = GetProperty<Boolean>("IsLong");
			_comment = GetProperty<String>("Comment");
			_targetPrice = GetProperty<Double>("TargetPrice");
			_openPrice = GetProperty<Double>("OpenPrice");
			_stopLossPrice = GetProperty<Double>("StopLossPrice");
			_trailingStopLevel = GetProperty<int>("TrailingStopLevel");
			_takeProfitPrice = GetProperty<Double>("TakeProfitPrice");
			_closePrice = GetProperty<Double>("ClosePrice");
			_commission = GetProperty<Double>("Comission");
			_swap = GetProperty<Double>("Swap");
			_maxProfitPips = GetProperty<int>("MaxProfitPips");
			_maxLossPips = GetProperty<int>("MaxLossPips");
			_closedBalance = GetProperty<Double>("ClosedBalance");
			_closedEquity = GetProperty<Double>("ClosedEquity");
			_profit = GetProperty<Double>("Profit");
			_magicNumber = GetProperty<int>("MagicNumber");
			_isExpertGenerated = GetProperty<Boolean>("IsExpertGenerated");
			_openArrowColor = GetProperty<int>("OpenArrowColor");
			_closeArrowColor = GetProperty<int>("CloseArrowColor");
			_isAutomated = GetProperty<Boolean>("IsAutomated");
		}

		public Account Account
		{
			// Loads the relation only on the first read and reuses it afterwards, because price
			// validation and profit code read Account many times per tick.
			get { return _account ?? (_account = GetManyToOne<Account>("Account")); }
			set
			{
				// Writes the relation before updating the cache, so the cache never holds an
				// account the stored row does not.
				SetManyToOne<Account>("Account", value);
				_account = value;
			}
		}

		public DateTime Created
		{
			get { return _created.Value; }
			set { _created.Value = value; }
		}

		public DateTime? Executed
		{
			get { return _executed.Value; }
			set { _executed.Value = value; }
		}

		public DateTime? Opened
		{
			get { return _opened.Value; }
			set { _opened.Value = value; }
		}

		public DateTime? Closed
		{
			get { return _closed.Value; }
			set { _closed.Value = value; }
		}

		public DateTime? Expiration
		{
			get { return _expiration.Value; }
			set { _expiration.Value = value; }
		}

		public String Error
		{
			get { return _error.Value; }
			set { _error.Value = value; }
		}

		/// <summary>
		/// Reached through the owning database, so the order only works once it is attached to one.
		/// </summary>
		public Simulation Simulation
		{
			get { return Database.Simulation; }
		}

		public QuotesStorage Quotes
		{
			get { return Simulation.Quotes; }
		}

		public enum Types
		{
			Market,
			Limit,
			Stop
		}

		public Types Type
		{
			// A null stored type means Market. Any other string must match an enum name exactly,
			// or Enum.Parse throws.
			get { return (Types)Enum.Parse(typeof(Types), _type.Value ?? "Market"); }
			// The "F" format stores the enum name, such as "Limit", which the getter parses back.
			set { _type.Value = value.ToString("F"); }
		}

		public String TypeString
		{
			get
			{
				switch (Type)
				{
					case Types.Market:
					{
						// The wording depends on both the type and the direction. For example, a
						// short limit order gives "sell limit".
						return IsLong ? "buy" : "sell";
					}
					case Types.Limit:
					{
						return IsLong ? "buy limit" : "sell limit";
					}
					case Types.Stop:
					{
						return IsLong ? "buy stop" : "sell stop";
					}
					default:
					{
						throw new NotSupportedException("Unsupported order type");
					}
				}
			}
		}

		public Ticker Ticker
		{
			// Only the ticker name is stored. Each read looks it up again in the simulation's
			// quotes storage.
			get { return Quotes[_ticker.Value]; }
			set { _ticker.Value = value.Name; }
		}

		public Double Size
		{
			get { return _size.Value; }
			set
			{
				_size.Value = value;
				// InitialSize is captured on the first nonzero assignment, so later partial size
				// changes keep the original. If the first value assigned is 0, the next assignment
				// is captured instead.
				if (InitialSize == 0) InitialSize = value;
			}
		}

		public Double InitialSize
		{
			get { return _initialSize.Value; }
			set { _initialSize.Value = value; }
		}

		public Boolean IsLong
		{
			get { return _isLong.Value; }
			set { _isLong.Value = value; }
		}

		public String Comment
		{
			get { return _comment.Value; }
			set { _comment.Value = value; }
		}

		public Double TargetPrice
		{
			get { return _targetPrice.Value; }
			set
			{
				// Invalid values are ignored silently, with no exception. Because validation
				// requires a pending order, TargetPrice can no longer change once the order opens
				// or closes.
				if (!IsValidTargetPrice(value)) return;
				_targetPrice.Value = value;
			}
		}

		public int TargetPriceDistance
		{
			get
			{
				// Int32.MaxValue means "no meaningful distance": no target, closed, or no tick at
				// the current simulation time.
				if (TargetPrice == 0) return Int32.MaxValue;
				if (IsClosed) return Int32.MaxValue;
				var tick = Ticker.GetTick(Simulation.DateTime);
				if (tick == null) return Int32.MaxValue;
				// A short order triggers off the bid and a long one off the ask. The difference is
				// made absolute, so the result does not show which side of the market the target
				// lies on.
				if (!IsLong) return Math.Max(0, Math.Abs(Price.ToInt32Safe(tick.Bid - TargetPrice, Ticker.Precision)));
				return Math.Max(0, Math.Abs(Price.ToInt32Safe(TargetPrice - tick.Ask, Ticker.Precision)));
			}
		}

		public Boolean IsValidTargetPrice(Double value)
		{
			// Market orders are never pending, so this always rejects them.
			if (!IsPending) return false;
			if (Ticker == null) return false;
			if (Simulation == null) return false;
			var tick = Ticker.GetTick(Simulation.DateTime);
			if (tick == null) return false;
			switch (Type)
			{
				case Types.Limit:
				{
					// A buy limit must sit at least MinLimitOrderDistance below the ask, and a
					// sell limit that far above the bid. Stop orders below reverse both sides.
					if (IsLong) return value <= tick.Ask - Price.ToDouble(Account.MinLimitOrderDistance, Ticker.Precision);
					return value >= tick.Bid + Price.ToDouble(Account.MinLimitOrderDistance, Ticker.Precision);
				}
				case Types.Stop:
				{
					if (IsLong) return value >= tick.Ask + Price.ToDouble(Account.MinLimitOrderDistance, Ticker.Precision);
					return value <= tick.Bid - Price.ToDouble(Account.MinLimitOrderDistance, Ticker.Precision);
				}
			}
			// Reached only when Type is Market, which the pending check above already rejects.
			return false;
		}

		public Double OpenPrice
		{
			get { return _openPrice.Value; }
			set { _openPrice.Value = value; }
		}

		public Double StopLossPrice
		{
			get { return _stopLossPrice.Value; }
			set
			{
				// As with TargetPrice, a rejected stop loss leaves the old value in place with no
				// error. Callers such as the trailing stop rely on this.
				if (!IsValidStopLossPrice(value)) return;
				_stopLossPrice.Value = value;
			}
		}

		public int StopLossDistanceFromOpenPrice
		{
			get
			{
				// Int32.MinValue marks "no stop loss". This differs from the MaxValue used by the
				// other distance properties.
				if (StopLossPrice == 0) return Int32.MinValue;
				// A pending order has no open price yet, so the target price serves as the
				// reference. For a long order with its stop below the reference, the result is
				// negative.
				if (IsPending)
				{
					if (!IsLong) return Price.ToInt32Safe(TargetPrice - StopLossPrice, Ticker.Precision);
					return Price.ToInt32Safe(StopLossPrice - TargetPrice, Ticker.Precision);
				}
				if (!IsLong) return Price.ToInt32Safe(OpenPrice - StopLossPrice, Ticker.Precision);
				return Price.ToInt32Safe(StopLossPrice - OpenPrice, Ticker.Precision);
			}
		}

		public int StopLossDistanceFromCurrentPrice
		{
			get
			{
				// For an open order this is the remaining room from the current closing-side price
				// to the stop, clamped at 0. For a closed order it uses the close price. Otherwise
				// it is Int32.MaxValue.
				if (StopLossPrice == 0) return Int32.MaxValue;
				var tick = Ticker.GetTick(Simulation.DateTime);
				if (tick == null) return Int32.MaxValue;
				if (IsOpen)
				{
					if (!IsLong) return Math.Max(0, Price.ToInt32Safe(StopLossPrice - tick.Bid, Ticker.Precision));
					return Math.Max(0, Price.ToInt32Safe(tick.Ask - StopLossPrice, Ticker.Precision));
				}
				if (IsClosed && ClosePrice > 0)
				{
					if (!IsLong) return Math.Max(0, Price.ToInt32Safe(StopLossPrice - ClosePrice, Ticker.Precision));
					return Math.Max(0, Price.ToInt32Safe(ClosePrice - StopLossPrice, Ticker.Precision));
				}
				return Int32.MaxValue;
			}
		}

		public Boolean WasClosedByStopLoss
		{
			get
			{
				if (StopLossPrice == 0) return false;
				if (!IsClosed) return false;
				// A short is stopped out when price rises to or above the stop. A long is stopped
				// out when price falls to or below it.
				if (!IsLong) return ClosePrice >= StopLossPrice;
				return ClosePrice <= StopLossPrice;
			}
		}

		public Boolean IsValidStopLossPrice(Double value)
		{
			if (Simulation == null) return false;
			if (Account == null) return false;
			if (Ticker == null) return false;
			// Zero clears the stop and is always accepted once the simulation, account and ticker
			// exist.
			if (value == 0) return true;
			if (IsPending)
			{
				// A pending long's stop must be at least MinStopDistance below its target. Once
				// open, the distance is measured from the live ask, or from the bid for a short.
				if (IsLong) return value <= TargetPrice - Price.ToDouble(Account.MinStopDistance, Ticker.Precision);
				return value >= TargetPrice + Price.ToDouble(Account.MinStopDistance, Ticker.Precision);
			}
			var tick = Ticker.GetTick(Simulation.DateTime);
			if (tick == null) return false;
			if (IsLong) return value <= tick.Ask - Price.ToDouble(Account.MinStopDistance, Ticker.Precision);
			return value >= tick.Bid + Price.ToDouble(Account.MinStopDistance, Ticker.Precision);
		}

		public int TrailingStopLevel
		{
			get { return _trailingStopLevel.Value; }
			set
			{
				// The level is stored before the stop is recalculated, so it persists even when no
				// tick exists or the computed stop is rejected.
				_trailingStopLevel.Value = value;
				if (value > 0)
				{
					Double trailingStopPrice;
					// The trailing stop sits the level's price distance below the trigger for
					// longs and above it for shorts. Once the order is open, it is measured from
					// the bid for longs and the ask for shorts.
					if (IsPending) trailingStopPrice = IsLong ? TargetPrice - Price.ToDouble(TrailingStopLevel, Ticker.Precision) : TargetPrice + Price.ToDouble(TrailingStopLevel, Ticker.Precision);
					else
					{
						var tick = Ticker.GetTick(Simulation.DateTime);
						if (tick == null) return;
						trailingStopPrice = IsLong ? tick.Bid - Price.ToDouble(TrailingStopLevel, Ticker.Precision) : tick.Ask + Price.ToDouble(TrailingStopLevel, Ticker.Precision);
					}
					// These assignments go through the StopLossPrice setter, so validation may
					// discard them. The stop only tightens: up for longs, down for shorts.
					if (StopLossPrice == 0) StopLossPrice = trailingStopPrice;
					if (IsLong && trailingStopPrice > StopLossPrice) StopLossPrice = trailingStopPrice;
					if (!IsLong && trailingStopPrice < StopLossPrice) StopLossPrice = trailingStopPrice;
				}
			}
		}

		public Double TakeProfitPrice
		{
			get { return _takeProfitPrice.Value; }
			set
			{
				if (!IsValidTakeProfitPrice(value)) return;
				_takeProfitPrice.Value = value;
			}
		}

		public int TakeProfitDistanceFromCurrentPrice
		{
			get
			{
				// For a long, this is TakeProfitPrice minus the bid, and for a short, the ask
				// minus TakeProfitPrice. It is clamped at 0 once the target is reached, and is
				// Int32.MaxValue when there is no take profit or the order is neither open nor
				// closed with a price.
				if (TakeProfitPrice == 0) return Int32.MaxValue;
				var tick = Ticker.GetTick(Simulation.DateTime);
				if (tick == null) return Int32.MaxValue;
				if (IsOpen)
				{
					if (!IsLong) return Math.Max(0, Price.ToInt32Safe(tick.Ask - TakeProfitPrice, Ticker.Precision));
					return Math.Max(0, Price.ToInt32Safe(TakeProfitPrice - tick.Bid, Ticker.Precision));
				}
				if (IsClosed && ClosePrice > 0)
				{
					if (!IsLong) return Math.Max(0, Price.ToInt32Safe(ClosePrice - TakeProfitPrice, Ticker.Precision));
					return Math.Max(0, Price.ToInt32Safe(TakeProfitPrice - ClosePrice, Ticker.Precision));
				}
				return Int32.MaxValue;
			}
		}

		public Boolean WasClosedByTakeProfit
		{
			get
			{
				if (TakeProfitPrice == 0) return false;
				if (!IsClosed) return false;
				// A short reaches take profit when price falls to or below it, and a long when
				// price rises to or above it.
				if (!IsLong) return ClosePrice <= TakeProfitPrice;
				return ClosePrice >= TakeProfitPrice;
			}
		}

		public Boolean IsValidTakeProfitPrice(Double value)
		{
			if (Simulation == null) return false;
			if (Account == null) return false;
			if (Ticker == null) return false;
			if (value == 0) return true;
			if (IsPending)
			{
				// Mirrors the stop loss rule on the opposite side. A long's take profit must be at
				// least MinStopDistance above the target, or above the ask once open.
				if (IsLong) return value >= TargetPrice + Price.ToDouble(Account.MinStopDistance, Ticker.Precision);
				return value <= TargetPrice - Price.ToDouble(Account.MinStopDistance, Ticker.Precision);
			}
			var tick = Ticker.GetTick(Simulation.DateTime);
			if (tick == null) return false;
			if (IsLong) return value >= tick.Ask + Price.ToDouble(Account.MinStopDistance, Ticker.Precision);
			return value <= tick.Bid - Price.ToDouble(Account.MinStopDistance, Ticker.Precision);
		}

		public Double CurrentPrice
		{
			get
			{
				var tick = Ticker.GetTick(Simulation.DateTime);
				if (tick == null) return 0;
				// This is the side the position would close on: the ask for shorts, the bid for
				// longs. Returns 0 when no tick exists.
				if (!IsLong) return tick.Ask;
				return tick.Bid;
			}
		}

		public Double ClosePrice
		{
			get { return _closePrice.Value; }
			set { _closePrice.Value = value; }
		}

		public Double Commission
		{
			get { return _commission.Value; }
			set { _commission.Value = value; }
		}

		public Double Swap
		{
			get { return _swap.Value; }
			set { _swap.Value = value; }
		}

		public int MaxProfitPips
		{
			get { return _maxProfitPips.Value; }
			set { _maxProfitPips.Value = value; }
		}

		public int MaxLossPips
		{
			get { return _maxLossPips.Value; }
			set { _maxLossPips.Value = value; }
		}

		public Double ClosedBalance
		{
			get { return _closedBalance.Value; }
			set { _closedBalance.Value = value; }
		}

		public Double ClosedEquity
		{
			get { return _closedEquity.Value; }
			set { _closedEquity.Value = value; }
		}

		public Boolean IsOpen
		{
			get
			{
				// An order counts as open only between its Opened and Closed timestamps. One
				// closed without ever opening is not open.
				if (Opened == null) return false;
				return Closed == null;
			}
		}

		public Boolean WasOpen
		{
			get { return Opened != null; }
		}

		public Boolean IsClosed
		{
			get { return Closed != null; }
		}

		public Boolean IsPending
		{
			get
			{
				// Only limit and stop orders with neither timestamp set are pending.
				if (Type != Types.Limit && Type != Types.Stop) return false;
				if (Opened != null) return false;
				if (Closed != null) return false;
				return true;
			}
		}

		public Double Profit
		{
			get
			{
				// Never-opened orders report 0. Closed orders report the stored value, which must
				// be written through the setter at close. Open orders are priced live at the
				// simulation time.
				if (!WasOpen) return 0;
				if (!IsOpen) return _profit.Value;
				return GetProfitAt(Simulation.DateTime, IsOpen);
			}
			set { _profit.Value = value; }
		}

		public Double GetProfitAt(DateTime dateTime, Boolean isOpen)
		{
			Double rawPrice;
			if (isOpen)
			{
				var tick = Ticker.GetTick(dateTime);
				if (tick == null) return 0;
				// Open positions are valued at their closing-side price; closed ones at
				// ClosePrice.
				rawPrice = IsLong ? tick.Bid : tick.Ask;
			}
			else rawPrice = ClosePrice;
			Double currencyConversion;
			// Converts the raw price difference into account currency. If the ticker's cross
			// currency is the account currency, the factor is 1. If the direct currency is, the
			// factor is 1/rawPrice.
			if (Ticker.CrossName == Account.Currency) currencyConversion = 1;
			else if (Ticker.DirectName == Account.Currency) currencyConversion = 1 / rawPrice;
			else
			{
				var crossName = Ticker.CrossName;
				// Otherwise it tries a ticker named cross plus account currency, and then the
				// reverse pair using reciprocals. If neither is ready or has a tick, profit is 0,
				// which looks the same as break-even.
				var reverseCrossTicker = Quotes[crossName + Account.Currency];
				if (reverseCrossTicker.IsReady)
				{
					var tick = reverseCrossTicker.GetTick(dateTime);
					if (tick == null) return 0;
					currencyConversion = IsLong ? tick.Ask : tick.Bid;
				}
				else
				{
					var directCrossTicker = Quotes[Account.Currency + crossName];
					if (directCrossTicker.IsReady)
					{
						var tick = directCrossTicker.GetTick(dateTime);
						if (tick == null) return 0;
						currencyConversion = IsLong ? 1 / tick.Ask : 1 / tick.Bid;
					}
					else return 0;
				}
			}
			// Example: a long opened at 1.1000 and now bid at 1.1050, with size 1000 and factor 1,
			// gives (0.0050 × 1 × 1000) = 5. A short is negated. Commission and swap are added as
			// stored, without the sign flip.
			var profit = (rawPrice - OpenPrice) * currencyConversion * Size;
			return (IsLong ? profit : -profit) + Commission + Swap;
		}

		public int ProfitPips
		{
			get
			{
				if (Opened == null) return 0;
				Double price;
				if (IsOpen)
				{
					var tick = Ticker.GetTick(Simulation.DateTime);
					if (tick == null) return 0;
					price = IsLong ? tick.Bid : tick.Ask;
				}
				else price = ClosePrice;
				// The integer difference from the open price is negated for shorts, so positive
				// always means a gain.
				var diff = Price.ToInt32Safe(price - OpenPrice, Ticker.Precision);
				if (!IsLong) return -diff;
				return diff;
			}
		}

		public Double Margin
		{
			get
			{
				Double priceInAccountCurrency;
				// The cases mirror GetProfitAt with the currency roles swapped. Cross rates here
				// come from the tick at the open time, not the current time, so an order that was
				// never opened reports 0.
				if (Ticker.DirectName == Account.Currency) priceInAccountCurrency = 1;
				else if (Ticker.CrossName == Account.Currency) priceInAccountCurrency = OpenPrice;
				else
				{
					if (Opened == null) return 0;
					var crossName = Ticker.CrossName;
					var reverseCrossTicker = Quotes[crossName + Account.Currency];
					if (reverseCrossTicker.IsReady)
					{
						var tick = reverseCrossTicker.GetTick(Opened.Value);
						if (tick == null) return 0;
						priceInAccountCurrency = OpenPrice * (IsLong ? tick.Ask : tick.Bid);
					}
					else
					{
						var directCrossTicker = Quotes[Account.Currency + crossName];
						if (directCrossTicker.IsReady)
						{
							var tick = directCrossTicker.GetTick(Opened.Value);
							if (tick == null) return 0;
							priceInAccountCurrency = OpenPrice * (IsLong ? 1 / tick.Ask : 1 / tick.Bid);
						}
						else return 0;
					}
				}
				// Example: with a factor of 1, leverage 100 and size 10000, margin is 1 / 100 ×
				// 10000 = 100.
				return priceInAccountCurrency / Account.Leverage * Size;
			}
		}

		public override string ToString()
		{
			switch (Type)
			{
				case Types.Market:
				{
					// Each template and verb is passed through Extentions.Translate before
					// Format.R fills in the placeholders. Size is formatted invariantly and the
					// price through the ticker.
					return Format.R(Extentions.Translate("{0} {1} of {2} at market"), (IsLong ? Extentions.Translate("Buy") : Extentions.Translate("Sell")), Format.ToInvariantString(Size), Ticker.Name);
				}
				case Types.Limit:
				{
					return Format.R(Extentions.Translate("{0} limit {1} of {2} at {3}"), (IsLong ? Extentions.Translate("Buy") : Extentions.Translate("Sell")), Format.ToInvariantString(Size), Ticker.Name, Ticker.FormatPrice(TargetPrice));
				}
				case Types.Stop:
				{
					return Format.R(Extentions.Translate("{0} stop {1} of {2} at {3}"), (IsLong ? Extentions.Translate("Buy") : Extentions.Translate("Sell")), Format.ToInvariantString(Size), Ticker.Name, Ticker.FormatPrice(TargetPrice));
				}
				default:
				{
					throw new NotSupportedException("Unsupported order type: " + Type);
				}
			}
		}

		/// <summary>
		/// Scans the given ticks, without opening, closing or moving stops, and returns the first
		/// tick time at which OnDateTimeChanged would act. It returns null when nothing would
		/// happen. The trigger checks here must stay identical to those in OnDateTimeChanged.
		/// </summary>
		public DateTime? GetChanges(DateTime startDateTime, DateTime endDateTime, Tick[] ticks)
		{
			if (Closed != null) return null;
			// Values are copied into locals once, so the scan compares every tick against the same
			// state.
			var isLong = IsLong;
			var targetPrice = TargetPrice;
			var trailingStopLevel = TrailingStopLevel;
			var trailingStopLevelPrice = Price.ToDouble(trailingStopLevel, Ticker.Precision);
			var stopLossPrice = StopLossPrice;
			var takeProfitPrice = TakeProfitPrice;
			var openPrice = OpenPrice;
			var maybeMaxProfitPips = MaxProfitPips;
			var maybeMaxLossPips = MaxLossPips;
			// A pending limit or stop order reports its first trigger tick. A Market order with no
			// Opened time matches no case and yields null.
			if (Opened == null)
			{
				switch (Type)
				{
					case Types.Limit:
					{
						foreach (var tick in ticks)
						{
							if (isLong && tick.Ask <= targetPrice) return tick.DateTime;
							if (!isLong && tick.Bid >= targetPrice) return tick.DateTime;
						}
						break;
					}
					case Types.Stop:
					{
						foreach (var tick in ticks)
						{
							if (isLong && tick.Ask >= targetPrice) return tick.DateTime;
							if (!isLong && tick.Bid <= targetPrice) return tick.DateTime;
						}
						break;
					}
				}
			}
			else
			{
				foreach (var tick in ticks)
				{
					if (trailingStopLevel > 0)
					{
						var trailingStopPrice = isLong ? tick.Bid - trailingStopLevelPrice : tick.Ask + trailingStopLevelPrice;
						// Any tick where the trailing stop would set or tighten the stop is
						// reported, even if the stop is not hit.
						if (stopLossPrice == 0) return tick.DateTime;
						if (isLong && trailingStopPrice > stopLossPrice) return tick.DateTime;
						if (!isLong && trailingStopPrice < stopLossPrice) return tick.DateTime;
					}
					if (stopLossPrice > 0)
					{
						if (isLong && tick.Bid <= stopLossPrice) return tick.DateTime;
						if (!isLong && tick.Ask >= stopLossPrice) return tick.DateTime;
					}
					if (takeProfitPrice > 0)
					{
						if (isLong && tick.Bid >= takeProfitPrice) return tick.DateTime;
						if (!isLong && tick.Ask <= takeProfitPrice) return tick.DateTime;
					}
					var maybeOpenedProfitPips = Price.ToInt32Safe(isLong ? tick.Bid - openPrice : openPrice - tick.Ask, Ticker.Precision);
					// Running extremes are written back as the scan goes. Scanning stops at the
					// first triggering tick, so ticks after it do not update them.
					if (maybeOpenedProfitPips > maybeMaxProfitPips) MaxProfitPips = maybeMaxProfitPips = maybeOpenedProfitPips;
					if (maybeOpenedProfitPips < maybeMaxLossPips) MaxLossPips = maybeMaxLossPips = maybeOpenedProfitPips;
				}
				// A range crossing midnight needs the swap step. Comparing against ProcessedSwap
				// keeps the same end time from being reported again after it has been processed.
				if (startDateTime.Date != endDateTime.Date && ProcessedSwap != endDateTime)
				{
					return endDateTime;
				}
			}
			return null;
		}

		/// <summary>
		/// Holds the end time of the last range whose swap was processed. GetChanges reads it to
		/// avoid repeating the day-change signal.
		/// </summary>
		private DateTime ProcessedSwap = DateTime.Now;
		
		/// <summary>
		/// Applies the ticks in the range to the order's state. It performs at most one open, close
		/// or stop adjustment per call, because each of those returns at once. A caller that needs
		/// later events must call again from the returned time onward.
		/// </summary>
		public void OnDateTimeChanged(DateTime startDateTime, DateTime endDateTime)
		{
			if (Closed != null) return;
			if (Opened == null)
			{
				var ticks = Ticker.GetTicks(startDateTime, endDateTime);
				switch (Type)
				{
					case Types.Limit:
					{
						foreach (var tick in ticks)
						{
							if (IsLong && tick.Ask <= TargetPrice)
							{
								// A limit order fills at its own target price, even if the tick's
								// price was better.
								Account.OpenOrder(this, tick.DateTime, TargetPrice);
								return;
							}
							if (!IsLong && tick.Bid >= TargetPrice)
							{
								Account.OpenOrder(this, tick.DateTime, TargetPrice);
								return;
							}
						}
						break;
					}
					case Types.Stop:
					{
						foreach (var tick in ticks)
						{
							if (IsLong && tick.Ask >= TargetPrice)
							{
								// A stop order fills at the tick's ask or bid, which may lie
								// beyond the target when price gaps through it.
								Account.OpenOrder(this, tick.DateTime, tick.Ask);
								return;
							}
							if (!IsLong && tick.Bid <= TargetPrice)
							{
								Account.OpenOrder(this, tick.DateTime, tick.Bid);
								return;
							}
						}
						break;
					}
				}
			}
			else
			{
				foreach (var tick in Ticker.GetTicks(startDateTime, endDateTime))
				{
					// Trailing is checked before stop loss and take profit. A stop adjustment ends
					// the call, so later ticks and the swap step wait for the next call.
					if (TrailingStopLevel > 0)
					{
						var trailingStopPrice = IsLong ? tick.Bid - Price.ToDouble(TrailingStopLevel, Ticker.Precision) : tick.Ask + Price.ToDouble(TrailingStopLevel, Ticker.Precision);
						if (StopLossPrice == 0)
						{
							StopLossPrice = trailingStopPrice;
							return;
						}
						if (IsLong && trailingStopPrice > StopLossPrice)
						{
							StopLossPrice = trailingStopPrice;
							return;
						}
						if (!IsLong && trailingStopPrice < StopLossPrice)
						{
							StopLossPrice = trailingStopPrice;
							return;
						}
					}
					// The stop loss is checked before the take profit, so a tick meeting both
					// closes the order as a stop loss. The close uses the tick price, not the stop
					// level.
					if (StopLossPrice > 0)
					{
						if (IsLong && tick.Bid <= StopLossPrice)
						{
							Account.CloseOrder(this, tick.DateTime, tick.Bid, Size);
							return;
						}
						if (!IsLong && tick.Ask >= StopLossPrice)
						{
							Account.CloseOrder(this, tick.DateTime, tick.Ask, Size);
							return;
						}
					}
					if (TakeProfitPrice > 0)
					{
						if (IsLong && tick.Bid >= TakeProfitPrice)
						{
							Account.CloseOrder(this, tick.DateTime, tick.Bid, Size);
							return;
						}
						if (!IsLong && tick.Ask <= TakeProfitPrice)
						{
							Account.CloseOrder(this, tick.DateTime, tick.Ask, Size);
							return;
						}
					}
				}
				// Swap is applied only when the range crosses a date boundary and no close or
				// adjustment ended the call earlier.
				if (startDateTime.Date != endDateTime.Date)
				{
					var swap = Account.GetSwap(Ticker.Name);
					if (swap != null)
					{
						var effect = (IsLong ? swap.Long : swap.Short) * Account.GetProfitPerPip(Ticker, IsLong, Size, endDateTime);
						// The base day count is the whole range length plus one, truncated. For
						// example, Tue 23:00 to Wed 01:00 gives (int)(0.083 + 1) = 1.
						var days = (int)((endDateTime - startDateTime).TotalDays + 1);
						for (var date = startDateTime.Date; date < endDateTime.Date; date = date + TimeSpan.FromDays(1))
						{
							// Each Wednesday from the start date up to, but not including, the end
							// date adds two extra days. The ticker "USDTRY" uses Thursday instead.
							// Example: Wed 23:00 to Thu 00:30 gives 1 + 2 = 3 days.
							if (Ticker.Name != "USDTRY" && date.DayOfWeek == DayOfWeek.Wednesday) days += 2;
							if (Ticker.Name == "USDTRY" && date.DayOfWeek == DayOfWeek.Thursday) days += 2;
						}
						// Swap accumulates across calls and feeds GetProfitAt through the Swap
						// term.
						Swap += days * effect;
					}
					// This is recorded even when the account has no swap entry for the ticker, so
					// GetChanges stops signalling this end time.
					ProcessedSwap = endDateTime;
				}
			}
		}

		public int PositionID
		{
			// The position identifier is the order's own database ID.
			get { return ID; }
		}

		public int MagicNumber
		{
			get { return _magicNumber.Value; }
			set { _magicNumber.Value = value; }
		}

		public Boolean IsExpertGenerated
		{
			get { return _isExpertGenerated.Value; }
			set { _isExpertGenerated.Value = value; }
		}

		public Color OpenArrowColor
		{
			// Colors are stored as 32-bit ARGB integers and round-trip through Color.FromArgb and
			// ToArgb.
			get { return Color.FromArgb(_openArrowColor.Value); }
			set { _openArrowColor.Value = value.ToArgb(); }
		}

		public Color CloseArrowColor
		{
			get { return Color.FromArgb(_closeArrowColor.Value); }
			set { _closeArrowColor.Value = value.ToArgb(); }
		}

		public Boolean IsAutomated
		{
			get { return _isAutomated.Value; }
			set { _isAutomated.Value = value; }
		}
		
		/// <summary>
		/// Orders that were never opened sort before opened ones, and among themselves by ID.
		/// Opened orders sort by their open time.
		/// </summary>
		public int CompareByOpened(Order order)
		{
			if (Opened == null && order.Opened == null) return ID.CompareTo(order.ID);
			if (Opened != null && order.Opened == null) return 1;
			if (Opened == null && order.Opened != null) return -1;
			return (Opened ?? DateTime.MinValue).CompareTo(order.Opened ?? DateTime.MinValue);
		}
	}
}
