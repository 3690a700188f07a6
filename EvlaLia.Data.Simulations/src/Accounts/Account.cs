/*
 * Models a simulated trading account: its settings live in named Property objects fetched in the
 * constructor, and its margin, equity and profit figures are summed on demand from the open orders
 * held in a lazily built OrderCache. Orders are checked by the CanCreate methods and made by the
 * Create methods. Pending orders are filled through OpenOrder, and all orders are closed, fully or
 * by splitting off a part, through CloseOrder, which adds the realised profit to Balance. Time
 * moves through OnDateTimeChanged, which walks fixed steps, handles the earliest order change in
 * each step until none is left, sets the simulation clock and then tests the margin-call level.
 * Prices are converted into the account currency through the ticker itself or a cross pair quoted
 * in either direction. The lot-size and swap tables are parsed from text once and kept in a cache
 * until their setters clear it.
 */
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Incremental;
using EvlaLia.Misc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EvlaLia.Data.Simulations.Accounts
{
    [IncrementalTable("Accounts")]
    public class Account : SimulationDatabaseObject
    {
        #region Properties

        readonly Property<string> _currency;
        readonly Property<string> _currencyFormatting;
        readonly Property<int> _leverage;
        readonly Property<double> _initialBalance;
        readonly Property<double> _balance;

        /// <summary>
        /// Guards order checks, creation, closing and the lazy creation of the cache. A string
        /// literal is interned, so every Account instance locks on this same object. The lock is a
        /// Monitor, so a method holding it can still read Orders, which takes it again.
        /// </summary>
        string Locker = "";

        #endregion
        #region Properties (Orders)

        /// <summary>
        /// Built on first read of Orders and then reused for the life of the account.
        /// </summary>
        OrderCache _orders;

        #endregion

        #region ctor

        /// <summary>
        /// Every readonly Property field, including those declared in the later regions, must be
        /// assigned here because readonly fields can only be set in a constructor.
        /// </summary>
        public Account()
        {
            //Properties
            _currency = GetProperty<string>("Currency");
            // Currency and CurrencyFormatting are fetched without a second argument; their getters
            // supply fallbacks with ?? instead.
            _currencyFormatting = GetProperty<string>("CurrencyFormatting");
            _leverage = GetProperty("Leverage", 500);
            _initialBalance = GetProperty("InitialBalance", 10000.0);
            _balance = GetProperty("Balance", 10000.0);
            _minStopDistance = GetProperty("MinStopDistance", 1);
            _minLotSize = GetProperty("MinLotSize", 0.01);
            _minLimitOrderDistance = GetProperty("MinLimitOrderDistance", 1);
            _marginCallLevel = GetProperty("MarginCallLevel", 20.0);
            _defaultLotSize = GetProperty("DefaultLotSize", 100000.0);
            _customLotSizes = GetProperty<string>("CustomLotSizes");
            _swaps = GetProperty<string>("Swaps");
            _commissionPerMillion = GetProperty("ComissionPerMillion", 0.0);
            _minSlippage = GetProperty("MinSlippage", 0);
            _maxSlippage = GetProperty("MaxSlippage", 0);
            _dynamicSlippageRatio = GetProperty("DynamicSlippageRatio", 0);
        }

        #endregion

        #region Properties

        public Simulation Simulation { get { return Database.Simulation; } }

        public string Currency
        {
            // Stored upper-case because GetProfitPerPip, GetRequiredMargin and OrderCreationError
            // compare it with ticker name parts using exact string equality and build pair names
            // such as CrossName + Currency.
            get { return _currency.Value ?? "USD"; }
            set { _currency.Value = value.DefaultValue("USD").ToUpper(); }
        }

        public string CurrencyFormatting
        {
            // The pattern is passed to FormatMoney when the not-enough-free-balance message shows
            // an amount.
            get { return _currencyFormatting.Value ?? "${0}"; }
            set { _currencyFormatting.Value = value.DefaultValue("${0}"); }
        }

        public int Leverage
        {
            get { return _leverage.Value; }
            set { _leverage.Value = value; }
        }

        public double InitialBalance
        {
            get { return _initialBalance.Value; }
            set { _initialBalance.Value = value; }
        }

        public double Balance
        {
            get { return _balance.Value; }
            set { _balance.Value = value; }
        }

        /// <summary>
        /// Sums the margin of open orders only; pending orders hold no margin until OpenOrder fills
        /// them.
        /// </summary>
        public double Margin
        {
            get { return Orders.Open.Sum(order => order.Margin); }
        }

        public double FreeMargin
        {
            // Equals Equity minus Margin. Example: balance 10000 with one open order of margin 200
            // and profit -50 gives 10000 + (-50 - 200) = 9750.
            get { return Balance + Orders.Open.Sum(order => order.Profit - order.Margin); }
        }

        public double Equity
        {
            get { return Balance + UnreleasedProfit; }
        }

        public DateTime DateTime { get { return Simulation.DateTime; } }

        /// <summary>
        /// Profit already booked into Balance by CloseOrder. With InitialBalance 10000 and Balance
        /// 10300 this is 300.
        /// </summary>
        public double ReleasedProfit { get { return Balance - InitialBalance; } }

        public double UnreleasedProfit { get { return Orders.Open.Sum(order => order.Profit); } }

        public double TotalProfit { get { return ReleasedProfit + UnreleasedProfit; } }

        /// <summary>
        /// Notional size of the open positions. Example: margin 200 at leverage 500 gives 100000.
        /// </summary>
        public double PortfolioSize { get { return Margin * Leverage; } }

        public OrderCache Orders
        {
            get
            {
                // The lock makes sure that two threads reading Orders for the first time end up
                // with one shared cache.
                lock (Locker) return _orders ?? (_orders = new OrderCache(this));
            }
        }

        #endregion

        #region Order Actions

        /// <summary>
        /// Runs the same checks, in the same order, as CreateMarketOrder except for the slippage
        /// test, and returns without creating anything. Each rule is written out in both methods,
        /// so a change must be made in both. The first failed check throws an OrderException, and
        /// its message is what the caller shows.
        /// </summary>
        public void CanCreateMarketOrder(string tickerName, long size, bool buyOrSell, double stopLossPrice, double takeProfitPrice)
        {
            if (!Simulation.CanCreateOrders) throw new OrderException_Demo();

            lock (Locker)
            {
                var ticker = Simulation.Quotes[tickerName];
                var tick = ticker.GetTick(Simulation.DateTime);
                if (tick == null) throw new OrderException("No data for {0}".Translate().R(ticker.Name));

                // The margin needed is scaled up by FreeMarginCallRatio so that the order cannot
                // bring the account straight to its margin-call level. Example: with
                // MarginCallLevel 20 the ratio is 0.8, so a margin of 400 needs 500 of free
                // margin.
                var requiredMargin = GetRequiredMargin(ticker, size, buyOrSell) / FreeMarginCallRatio;
                if (requiredMargin > FreeMargin) throw new OrderException("Not enough free balance (min {0})".Translate().R(requiredMargin.FormatMoney(CurrencyFormatting)));

                // For a buy, the stop loss must be at least MinStopDistance below the bid and the
                // take profit at least that far above the ask. A price of 0 means no level was set
                // and skips the test.
                if (buyOrSell)
                {
                    var minPrice = tick.Bid - MinStopDistance.ToDouble(tick.Precision);
                    if (stopLossPrice != 0 && stopLossPrice > minPrice) throw new OrderException("Stop loss must be lower than {0}".Translate().R(tick.Ticker.FormatPrice(minPrice)));

                    var maxPrice = tick.Ask + MinStopDistance.ToDouble(tick.Precision);
                    if (takeProfitPrice != 0 && takeProfitPrice < maxPrice) throw new OrderException("Take profit must be higher than {0}".Translate().R(tick.Ticker.FormatPrice(maxPrice)));
                }
                else
                {
                    // A sell mirrors the buy case: the stop loss must be above the ask and the
                    // take profit below the bid, each by at least MinStopDistance.
                    var minPrice = tick.Ask + MinStopDistance.ToDouble(tick.Precision);
                    if (stopLossPrice != 0 && stopLossPrice < minPrice) throw new OrderException("Stop loss must be higher than {0}".Translate().R(tick.Ticker.FormatPrice(minPrice)));

                    var maxPrice = tick.Bid - MinStopDistance.ToDouble(tick.Precision);
                    if (takeProfitPrice != 0 && takeProfitPrice > maxPrice) throw new OrderException("Take profit must be lower than {0}".Translate().R(tick.Ticker.FormatPrice(maxPrice)));
                }

                // The size is in units, while MinLotSize is in lots. Example: 0.01 lots times a
                // lot size of 100000 gives a minimum of 1000 units.
                if (size < MinLotSize * GetLotSize(ticker.Name)) throw new OrderException("Order size must be higher that {0} lots".Translate().R(MinLotSize.ToString()));
                // Catches a zero or negative size that the lot test lets through, as when
                // MinLotSize is 0.
                if (size <= 0) throw new OrderException("Invalid order size");
            }
        }

        /// <summary>
        /// Repeats the CanCreateMarketOrder checks and then fills at once at the current quote. The
        /// defaults, price 0 and maxSlippage int.MaxValue, let the slippage test pass for any
        /// ordinary quote.
        /// </summary>
        public Order CreateMarketOrder(string tickerName, long size, bool buyOrSell, double stopLossPrice, double takeProfitPrice, bool automated = false, int magic = 0, double price = 0, int maxSlippage = int.MaxValue)
        {
            // Any exception, whether from a check or from creating the order, plays the failure
            // sound for manual orders and is then rethrown unchanged.
            try
            {
                if (!Simulation.CanCreateOrders) throw new OrderException_Demo();

                lock (Locker)
                {
                    var ticker = Simulation.Quotes[tickerName];
                    var tick = ticker.GetTick(Simulation.DateTime);
                    if (tick == null) throw new OrderException("No data for {0}".Translate().R(ticker.Name));

                    var requiredMargin = GetRequiredMargin(ticker, size, buyOrSell) / FreeMarginCallRatio;
                    if (requiredMargin > FreeMargin) throw new OrderException("Not enough free balance (min {0})".Translate().R(requiredMargin.FormatMoney(CurrencyFormatting)));

                    if (buyOrSell)
                    {
                        var minPrice = tick.Bid - MinStopDistance.ToDouble(tick.Precision);
                        if (stopLossPrice != 0 && stopLossPrice > minPrice) throw new OrderException("Stop loss must be lower than {0}".Translate().R(tick.Ticker.FormatPrice(minPrice)));

                        var maxPrice = tick.Ask + MinStopDistance.ToDouble(tick.Precision);
                        if (takeProfitPrice != 0 && takeProfitPrice < maxPrice) throw new OrderException("Take profit must be higher than {0}".Translate().R(tick.Ticker.FormatPrice(maxPrice)));
                    }
                    else
                    {
                        var minPrice = tick.Ask + MinStopDistance.ToDouble(tick.Precision);
                        if (stopLossPrice != 0 && stopLossPrice < minPrice) throw new OrderException("Stop loss must be higher than {0}".Translate().R(tick.Ticker.FormatPrice(minPrice)));

                        var maxPrice = tick.Bid - MinStopDistance.ToDouble(tick.Precision);
                        if (takeProfitPrice != 0 && takeProfitPrice > maxPrice) throw new OrderException("Take profit must be lower than {0}".Translate().R(tick.Ticker.FormatPrice(maxPrice)));
                    }

                    if (size < MinLotSize * GetLotSize(ticker.Name)) throw new OrderException("Order size must be higher that {0} lots".Translate().R(MinLotSize.ToString()));
                    if (size <= 0) throw new OrderException("Invalid order size");

                    // The requested price is compared with the ask for a buy or the bid for a
                    // sell. The difference is converted to whole points at the tick's precision
                    // and then tested against maxSlippage.
                    if (Math.Abs((buyOrSell ? price - tick.Ask : price - tick.Bid).ToInt32(tick.Precision)) > maxSlippage) throw new OrderException("Slippage is too high");

                    // A market order gets the same simulation time for Created, Executed and
                    // Opened, since it is filled as soon as it is made.
                    var order = Database.Create<Order>();
                    order.Account = this;
                    order.Type = Order.Types.Market;
                    order.Created = DateTime;
                    order.Executed = DateTime;
                    order.Opened = DateTime;
                    order.Ticker = ticker;
                    order.Size = size;
                    order.IsLong = buyOrSell;
                    // A buy fills at the ask plus slippage and a sell at the bid minus slippage,
                    // so a positive slippage always moves the fill against the trader.
                    order.OpenPrice = buyOrSell ? tick.Ask + GetSlippage(ticker, Simulation.DateTime) : tick.Bid - GetSlippage(ticker, Simulation.DateTime);
                    order.StopLossPrice = stopLossPrice;
                    order.TakeProfitPrice = takeProfitPrice;
                    // Set only after Ticker, Size and IsLong, because CalculateCommission reads
                    // order.Margin.
                    order.Commission = CalculateCommission(order);
                    order.IsAutomated = automated;
                    order.MagicNumber = magic;

                    if (!automated) Sounds.Play("MarketOrderCreated").Else("OrderCreated");

                    Orders.Flush();
                    return order;
                }
            }
            catch
            {
                if (!automated) Sounds.Play("OrderFailed");
                throw;
            }
        }

        /// <summary>
        /// Checks a pending order. There is no margin test here; the margin is tested when
        /// OpenOrder fills the order. A buy limit must sit below the bid, a sell limit above the
        /// ask, a buy stop above the ask and a sell stop below the bid, each by at least
        /// MinLimitOrderDistance.
        /// </summary>
        public void CanCreateLimitOrder(string ticker, long size, bool isLimitOrStop, bool isLongOrShort, double targetPrice, double stopLossPrice, double takeProfitPrice)
        {
            if (!Simulation.CanCreateOrders) throw new OrderException_Demo();

            lock (Locker)
            {
                var tick = Simulation.Quotes[ticker].GetTick(Simulation.DateTime);
                if (tick == null) throw new OrderException("No data for the given ticker".Translate());

                // A target price of 0 is rejected before any distance test uses it.
                if (targetPrice == 0) throw new OrderException("Invalid target price".Translate());
                if (isLimitOrStop) // Limit
                {
                    if (isLongOrShort) // Long
                    {
                        var maxPrice = tick.Bid - MinLimitOrderDistance.ToDouble(tick.Precision);
                        if (targetPrice > maxPrice) throw new OrderException("Target price must be lower than {0}".Translate().R(tick.Ticker.FormatPrice(maxPrice)));
                    }
                    else // Short
                    {
                        var minPrice = tick.Ask + MinLimitOrderDistance.ToDouble(tick.Precision);
                        if (targetPrice < minPrice) throw new OrderException("Target price must be higher than {0}".Translate().R(tick.Ticker.FormatPrice(minPrice)));
                    }
                }
                else // Stop
                {
                    if (isLongOrShort) // Long
                    {
                        var minPrice = tick.Ask + MinLimitOrderDistance.ToDouble(tick.Precision);
                        if (targetPrice < minPrice) throw new OrderException("Target price must be higher than {0}".Translate().R(tick.Ticker.FormatPrice(minPrice)));
                    }
                    else // Short
                    {
                        var maxPrice = tick.Bid - MinLimitOrderDistance.ToDouble(tick.Precision);
                        if (targetPrice > maxPrice) throw new OrderException("Target price must be lower than {0}".Translate().R(tick.Ticker.FormatPrice(maxPrice)));
                    }
                }

                // Stop loss and take profit are measured from the target price, where the order
                // will fill, not from the current quote.
                if (isLongOrShort) // Long
                {
                    var minPrice = targetPrice - MinStopDistance.ToDouble(tick.Precision);
                    if (stopLossPrice != 0 && stopLossPrice > minPrice) throw new OrderException("Stop loss must be lower than {0}".Translate().R(tick.Ticker.FormatPrice(minPrice)));

                    var maxPrice = targetPrice + MinStopDistance.ToDouble(tick.Precision);
                    if (takeProfitPrice != 0 && takeProfitPrice < maxPrice) throw new OrderException("Take profit must be higher than {0}".Translate().R(tick.Ticker.FormatPrice(maxPrice)));
                }
                else // Short
                {
                    var minPrice = targetPrice + MinStopDistance.ToDouble(tick.Precision);
                    if (stopLossPrice != 0 && stopLossPrice < minPrice) throw new OrderException("Stop loss must be higher than {0}".Translate().R(tick.Ticker.FormatPrice(minPrice)));

                    var maxPrice = targetPrice - MinStopDistance.ToDouble(tick.Precision);
                    if (takeProfitPrice != 0 && takeProfitPrice > maxPrice) throw new OrderException("Take profit must be lower than {0}".Translate().R(tick.Ticker.FormatPrice(maxPrice)));
                }

                // The lot size is looked up with the ticker string exactly as passed. Custom
                // lot-size keys are stored upper-case, so a name in another case falls back to
                // DefaultLotSize.
                if (size < MinLotSize * GetLotSize(ticker)) throw new OrderException("Order size must be higher that {0} lots".Translate().R(MinLotSize.ToString()));
                if (size <= 0) throw new OrderException("Invalid order size");
            }
        }

        /// <summary>
        /// Same checks as CanCreateLimitOrder, then stores a Limit or Stop order. Opened, OpenPrice
        /// and Commission are left unset here; OpenOrder fills them in when the target is reached.
        /// </summary>
        public Order CreateLimitOrder(string ticker, long size, bool isLimitOrStop, bool isLongOrShort, double targetPrice, double stopLossPrice, double takeProfitPrice, bool automated = false, int magic = 0)
        {
            try
            {

                if (!Simulation.CanCreateOrders) throw new OrderException_Demo();

                lock (Locker)
                {
                    var tick = Simulation.Quotes[ticker].GetTick(Simulation.DateTime);
                    if (tick == null) throw new OrderException("No data for the given ticker".Translate());

                    if (targetPrice == 0) throw new OrderException("Invalid target price".Translate());
                    if (isLimitOrStop) // Limit
                    {
                        if (isLongOrShort) // Long
                        {
                            var maxPrice = tick.Bid - MinLimitOrderDistance.ToDouble(tick.Precision);
                            if (targetPrice > maxPrice) throw new OrderException("Target price must be lower than {0}".Translate().R(tick.Ticker.FormatPrice(maxPrice)));
                        }
                        else // Short
                        {
                            var minPrice = tick.Ask + MinLimitOrderDistance.ToDouble(tick.Precision);
                            if (targetPrice < minPrice) throw new OrderException("Target price must be higher than {0}".Translate().R(tick.Ticker.FormatPrice(minPrice)));
                        }
                    }
                    else // Stop
                    {
                        if (isLongOrShort) // Long
                        {
                            var minPrice = tick.Ask + MinLimitOrderDistance.ToDouble(tick.Precision);
                            if (targetPrice < minPrice) throw new OrderException("Target price must be higher than {0}".Translate().R(tick.Ticker.FormatPrice(minPrice)));
                        }
                        else // Short
                        {
                            var maxPrice = tick.Bid - MinLimitOrderDistance.ToDouble(tick.Precision);
                            if (targetPrice > maxPrice) throw new OrderException("Target price must be lower than {0}".Translate().R(tick.Ticker.FormatPrice(maxPrice)));
                        }
                    }

                    if (isLongOrShort) // Long
                    {
                        var minPrice = targetPrice - MinStopDistance.ToDouble(tick.Precision);
                        if (stopLossPrice != 0 && stopLossPrice > minPrice) throw new OrderException("Stop loss must be lower than {0}".Translate().R(tick.Ticker.FormatPrice(minPrice)));

                        var maxPrice = targetPrice + MinStopDistance.ToDouble(tick.Precision);
                        if (takeProfitPrice != 0 && takeProfitPrice < maxPrice) throw new OrderException("Take profit must be higher than {0}".Translate().R(tick.Ticker.FormatPrice(maxPrice)));
                    }
                    else // Short
                    {
                        var minPrice = targetPrice + MinStopDistance.ToDouble(tick.Precision);
                        if (stopLossPrice != 0 && stopLossPrice < minPrice) throw new OrderException("Stop loss must be higher than {0}".Translate().R(tick.Ticker.FormatPrice(minPrice)));

                        var maxPrice = targetPrice - MinStopDistance.ToDouble(tick.Precision);
                        if (takeProfitPrice != 0 && takeProfitPrice > maxPrice) throw new OrderException("Take profit must be lower than {0}".Translate().R(tick.Ticker.FormatPrice(maxPrice)));
                    }

                    if (size < MinLotSize * GetLotSize(ticker)) throw new OrderException("Order size must be higher that {0} lots".Translate().R(MinLotSize.ToString()));
                    if (size <= 0) throw new OrderException("Invalid order size");

                    var order = Database.Create<Order>();
                    order.Account = this;
                    order.Type = isLimitOrStop ? Order.Types.Limit : Order.Types.Stop;
                    order.IsLong = isLongOrShort;
                    order.Created = DateTime;
                    order.Executed = DateTime;
                    // The ticker is taken from the tick, so the stored reference is the quote
                    // object itself and not the string that was passed in.
                    order.Ticker = tick.Ticker;
                    order.Size = size;
                    order.TargetPrice = targetPrice;
                    order.StopLossPrice = stopLossPrice;
                    order.TakeProfitPrice = takeProfitPrice;
                    order.IsAutomated = automated;
                    order.MagicNumber = magic;

                    if (!automated) Sounds.Play("LimitOrderCreated").Else("OrderCreated");

                    Orders.Flush();
                    return order;

                }
            }
            catch
            {
                if (!automated) Sounds.Play("OrderFailed");
                throw;
            }
        }

        /// <summary>
        /// Fills a pending order when the margin test passes and marks it Market. Otherwise it
        /// closes the order with the error NotEnoughMargin, so it never opens. The test needs the
        /// scaled margin to be strictly below FreeMargin, while CreateMarketOrder rejects only a
        /// margin above it. Unlike CloseOrder, this method takes no lock itself.
        /// </summary>
        internal void OpenOrder(Order order, DateTime dateTime, double price)
        {
            if (GetRequiredMargin(order.Ticker, order.Size, order.IsLong) / FreeMarginCallRatio < FreeMargin)
            {
                order.Opened = dateTime;
                // Slippage is added for longs and subtracted for shorts, so a positive value
                // worsens the fill.
                order.OpenPrice = price + (order.IsLong ? +1 : -1) * GetSlippage(order.Ticker, dateTime);
                order.Type = Order.Types.Market;
                order.Commission = CalculateCommission(order);

                if (!order.IsAutomated) Sounds.Play("OrderFilled");
            }
            else
            {
                order.Closed = dateTime;
                order.Error = "NotEnoughMargin";

                if (!order.IsAutomated) Sounds.Play("OrderFailed");
            }

            Orders.Flush();
            Simulation.RaiseUpdated();
        }

        /// <summary>
        /// Closes an open order at the given price, or cancels a pending one. When size is smaller
        /// than the order, the closed part is split off into a new closed Order record and the
        /// original stays open with the rest. A size that is zero or below after clamping returns
        /// early, which also skips the Flush and RaiseUpdated calls at the end.
        /// </summary>
        internal void CloseOrder(Order order, DateTime dateTime, double price, double size)
        {
            lock (Locker)
            {
                if (order.IsOpen)
                {
                    if (size > order.Size) size = order.Size;
                    if (size <= 0) return;

                    // Partial close: the new record copies the original's times, prices and
                    // levels, then takes the closed size, the close price and its share of the
                    // profit.
                    if (size < order.Size)
                    {
                        var splitOrder = Database.Create<Order>();
                        splitOrder.Account = this;
                        splitOrder.Type = order.Type;
                        splitOrder.Created = order.Created;
                        splitOrder.Executed = order.Executed;
                        splitOrder.Opened = order.Opened;
                        splitOrder.Ticker = order.Ticker;
                        splitOrder.Size = size;
                        splitOrder.IsLong = order.IsLong;
                        splitOrder.OpenPrice = order.OpenPrice;
                       
                        splitOrder.StopLossPrice = order.StopLossPrice;
                        splitOrder.TakeProfitPrice = order.TakeProfitPrice;
                        splitOrder.TargetPrice = order.TargetPrice;
                        // The commission is split in proportion to size before order.Size is
                        // reduced. Example: -6 on 100000 units with 25000 closed gives the split
                        // -1.5 and leaves -4.5 on the original.
                        splitOrder.Commission = order.Commission * size / order.Size;
                        order.Commission -= splitOrder.Commission;
                        // Longs close at the price minus slippage and shorts at the price plus
                        // slippage, so a positive slippage lowers the result.
                        splitOrder.ClosePrice = price + (order.IsLong ? -1 : 1) * GetSlippage(order.Ticker, dateTime);

                        // The split's ClosePrice is already set when its profit is computed.
                        splitOrder.Profit = splitOrder.GetProfitAt(dateTime, true);
                        splitOrder.Closed = dateTime;
                        // The split inherits the original's running pip extremes, widened by its
                        // current ProfitPips.
                        splitOrder.MaxProfitPips = Math.Max(order.MaxProfitPips, order.ProfitPips);
                        splitOrder.MaxLossPips = Math.Min(order.MaxLossPips, order.ProfitPips);
                        // Balance is credited before RaiseOrderClosed, and ClosedBalance and
                        // ClosedEquity are recorded after it, so the recorded values include
                        // whatever the event handlers change.
                        Balance += splitOrder.Profit;

                        Simulation.RaiseOrderClosed(splitOrder);

                        splitOrder.ClosedBalance = Balance;
                        splitOrder.ClosedEquity = Equity;

                        Orders.Flush();

                        // Reduced only after the split's commission and profit have been worked
                        // out from the full size.
                        order.Size -= size;

                        if (!order.IsAutomated) Sounds.Play(splitOrder.WasClosedByStopLoss, "OrderClosedByStopLoss")
                              .Else(splitOrder.WasClosedByTakeProfit, "OrderClosedByTakeProfit")
                              .Else(splitOrder.Profit >= 0, "OrderClosedWithProfit")
                              .Else(splitOrder.Profit < 0, "OrderClosedWithLoss")
                              .Else(splitOrder.Profit < 0, "OrderClosed");
                    }
                    else
                    {
                        // Full close: the same price, profit and pip-extreme steps as the split,
                        // applied to the order itself.
                        order.ClosePrice = price + (order.IsLong ? -1 : 1) * GetSlippage(order.Ticker, dateTime);
                        order.Profit = order.GetProfitAt(dateTime, true);
                        order.MaxProfitPips = Math.Max(order.MaxProfitPips, order.ProfitPips);
                        order.MaxLossPips = Math.Min(order.MaxLossPips, order.ProfitPips);
                        order.Closed = dateTime;

                        Balance += order.Profit;

                        Simulation.RaiseOrderClosed(order);

                        order.ClosedBalance = Balance;
                        order.ClosedEquity = Equity;

                        if (!order.IsAutomated) Sounds.Play(order.WasClosedByStopLoss, "OrderClosedByStopLoss")
                              .Else(order.WasClosedByTakeProfit, "OrderClosedByTakeProfit")
                              .Else(order.Profit >= 0, "OrderClosedWithProfit")
                              .Else(order.Profit < 0, "OrderClosedWithLoss")
                              .Else(order.Profit < 0, "OrderClosed");
                    }
                }
                else if (order.IsPending)
                {
                    // A pending order is only marked closed; no balance or profit changes because
                    // it never opened.
                    order.Closed = dateTime;

                    if (!order.IsAutomated) Sounds.Play("OrderClosed");
                }
            }

            // Runs after the lock is released, for open, pending and already closed orders alike.
            Orders.Flush();
            Simulation.RaiseUpdated();
        }

        /// <summary>
        /// Closes at the current quote: a long sells at the bid and a short buys at the ask. The
        /// closing time is the tick's own timestamp. With no tick the call does nothing.
        /// </summary>
        public void CloseOrder(Order order, double size)
        {
            var tick = Simulation.Quotes[order.Ticker.Name].GetTick(Simulation.DateTime);
            if (tick == null) return;

            CloseOrder(order, tick.DateTime, order.IsLong ? tick.Bid : tick.Ask, size);
        }

        /// <summary>
        /// Returns the value of one pip for the given size in the account currency, or 0 when a
        /// needed quote is missing. Example: if CrossName equals Currency, with PipSize 0.0001 and
        /// size 100000 the result is 0.0001 * 1 * 100000 = 10.
        /// </summary>
        public double GetProfitPerPip(Ticker ticker, bool isLong, double size, DateTime dateTime)
        {
            var tick = ticker.GetTick(dateTime);
            if (tick == null) return 0;

            // Uses the exit side of the quote: the bid for a long and the ask for a short.
            var tickerPrice = isLong ? tick.Bid : tick.Ask;

            double quote;

            if (ticker.CrossName == Currency) quote = 1;
            else if (ticker.DirectName == Currency) quote = 1 / tickerPrice;
            else
            {
                // The quote currency is neither side of the account currency, so the rate comes
                // from the pair CrossName+Currency if it is ready, or else from the inverse of
                // Currency+CrossName.
                var d = ticker.CrossName;
                var dc = Simulation.Quotes[d + Currency];
                if (dc.IsReady)
                {
                    var dctick = dc.GetTick(dateTime);
                    if (dctick == null) return 0;
                    quote = isLong ? dctick.Ask : dctick.Bid;
                }
                else
                {
                    var cd = Simulation.Quotes[Currency + d];
                    if (cd.IsReady)
                    {
                        var cdtick = cd.GetTick(dateTime);
                        if (cdtick == null) return 0;
                        quote = isLong ? 1 / cdtick.Ask : 1 / cdtick.Bid;
                    }
                    else return 0;
                }
            }

            // PipSize times the rate into the account currency times the size.
            return ticker.PipSize * quote * size;
        }

        /// <summary>
        /// Returns the margin in the account currency: the notional value divided by Leverage.
        /// Returns 0 when a needed quote is missing, and a 0 passes the margin tests in the order
        /// methods unless FreeMargin is negative. Example: when DirectName equals Currency, 100000
        /// units at leverage 500 need 100000 / 500 = 200.
        /// </summary>
        public double GetRequiredMargin(Ticker ticker, double amount, bool isLong)
        {
            double price;

            if (ticker.DirectName == Currency) price = 1;
            else if (ticker.CrossName == Currency)
            {
                // When the account currency is the ticker's CrossName, the ticker's own ask or bid
                // is the rate. Example: an ask of 1.1 gives 1.1 / 500 * 100000 = 220 for a long.
                var tick = ticker.GetTick(Simulation.DateTime);
                if (tick == null) return 0;
                price = (isLong ? tick.Ask : tick.Bid);
            }
            else
            {
                var tick = ticker.GetTick(Simulation.DateTime);
                if (tick == null) return 0;
                var d = ticker.CrossName;
                var dc = Simulation.Quotes[d + Currency];
                if (dc.IsReady)
                {
                    var dctick = dc.GetTick(Simulation.DateTime);
                    if (dctick == null) return 0;
                    price = (isLong ? dctick.Ask : dctick.Bid);
                }
                else
                {
                    var cd = Simulation.Quotes[Currency + d];
                    if (cd.IsReady)
                    {
                        var cdtick = cd.GetTick(Simulation.DateTime);
                        if (cdtick == null) return 0;
                        price = (isLong ? 1 / cdtick.Ask : 1 / cdtick.Bid);
                    }
                    else return 0;
                }
                // After the rate from CrossName into Currency is found, multiplying by the ticker
                // price gives the value of one unit in the account currency.
                price *= isLong ? tick.Ask : tick.Bid;
            }

            return price / Leverage * amount;
        }

        /// <summary>
        /// The margin for 1000 units is worked out first and then scaled. Example: if 1000 units
        /// need 2, a margin of 100 allows 100 / 2 * 1000 = 50000 units. A required margin of 0
        /// returns 0 instead of dividing by it.
        /// </summary>
        public double GetOrderSizeByMargin(Ticker ticker, double margin, bool isLong)
        {
            var req = GetRequiredMargin(ticker, 1000, isLong);
            if (req == 0) return 0;
            return margin / req * 1000;
        }

        #endregion

        #region Events

        /// <summary>
        /// Every order of the account, in any state, is deleted before the account's own deletion
        /// continues.
        /// </summary>
        protected override void OnDeleted()
        {
            foreach (var order in Orders.All)
                order.Delete();

            base.OnDeleted();
        }

        #endregion

        #region DynamicOrders

        public enum LimitOrderTypes
        {
            BuyLimit,
            SellLimit,
            BuyStop,
            SellStop
        }
        #endregion

        #region Properties (MinDistances)

        /// <summary>
        /// The two distances are whole counts turned into price offsets with the tick's precision;
        /// MinLotSize is a fraction of a lot.
        /// </summary>
        readonly Property<int> _minStopDistance;
        readonly Property<double> _minLotSize;
        readonly Property<int> _minLimitOrderDistance;

        public int MinStopDistance
        {
            get { return _minStopDistance.Value; }
            set { _minStopDistance.Value = value; }
        }

        public double MinLotSize
        {
            get { return _minLotSize.Value; }
            set { _minLotSize.Value = value; }
        }

        public int MinLimitOrderDistance
        {
            get { return _minLimitOrderDistance.Value; }
            set { _minLimitOrderDistance.Value = value; }
        }

        #endregion
        #region Events

        /// <summary>
        /// Lazily yields, for each open or pending order whose own GetChanges finds a change in the
        /// span, that time paired with the order. The ticks for the order's ticker are loaded for
        /// the span and passed to it. The orders are read when the sequence is enumerated, so every
        /// call sees the current set.
        /// </summary>
        public IEnumerable<KeyValuePair<DateTime, Order>> GetChanges(DateTime startDateTime, DateTime endDateTime)
        {
            foreach (var ordersByTicker in Orders.OpenAndPending.GroupBy(x => x.Ticker))
                foreach (var order in ordersByTicker)
                {
                    var ticks = ordersByTicker.Key.GetTicks(startDateTime, endDateTime).ToArray();
                    var date = order.GetChanges(startDateTime, endDateTime, ticks);
                    if (date != null) yield return new KeyValuePair<DateTime, Order>(date.Value, order);
                }
        }

        /// <summary>
        /// Steps through the span in increments of tick; tick must be positive or the loop never
        /// ends. The last step ends on endDateTime when the span is not a whole number of ticks.
        /// </summary>
        public void OnDateTimeChanged(DateTime startDateTime, DateTime endDateTime, TimeSpan tick, Progress progress)
        {
            // Progress is counted in whole seconds of simulated time, cast to int.
            if (progress != null) progress.Total = (int)(endDateTime - startDateTime).TotalSeconds;

            for (var dateTime = startDateTime; dateTime < endDateTime; dateTime += tick)
            {
                // Example: a span of 150 seconds with a 60-second tick gives the steps 0–60,
                // 60–120 and 120–150.
                OnNextTick(dateTime, dateTime + tick < endDateTime ? dateTime + tick : endDateTime);

                // Set to the start of each step, so inside the loop it stays below Total.
                if (progress != null) progress.Current = (int)(dateTime - startDateTime).TotalSeconds;
            }
        }

        /// <summary>
        /// Repeatedly takes the order with the earliest change in the span and lets it handle that
        /// change. The query runs again after each one, since handling one order can open or close
        /// others and change the balance. The loop stops once no order reports a change, so each
        /// order's OnDateTimeChanged must clear the change it was given.
        /// </summary>
        void OnNextTick(DateTime startDateTime, DateTime endDateTime)
        {
            var order = GetChanges(startDateTime, endDateTime).OrderBy(x => x.Key).Select(x => x.Value).FirstOrDefault();
            while (order != null)
            {
                order.OnDateTimeChanged(startDateTime, endDateTime);

                order = GetChanges(startDateTime, endDateTime).OrderBy(x => x.Key).Select(x => x.Value).FirstOrDefault();
            }

            // The clock moves before the margin test, so the test and any margin-call close happen
            // at the step's end time.
            Simulation.DateTime = endDateTime;

            var margin = Margin;
            // The ratio is (Equity - Margin) / Margin. Example: with MarginCallLevel 20 and a
            // margin of 1000, an equity of 1200 gives 0.2, which is not below 0.2. An equity of
            // 1150 gives 0.15 and triggers the call.
            if (margin > 0 && (Balance - margin + UnreleasedProfit) / margin < MarginCallLevel / 100) OnMarginCall(endDateTime);
        }

        #endregion

        #region MarginCall

        readonly Property<double> _marginCallLevel;

        public double MarginCallLevel
        {
            get { return _marginCallLevel.Value; }
            set { _marginCallLevel.Value = value; }
        }

        /// <summary>
        /// Example: a level of 20 gives 0.8. At 100 the ratio is 0, and dividing a positive margin
        /// by it gives infinity in the order checks.
        /// </summary>
        public double FreeMarginCallRatio
        {
            get { return (100 - MarginCallLevel) / 100; }
        }

        /// <summary>
        /// Fully closes only the most recently created open order, at its CurrentPrice. If the
        /// account is still below the level, the next step closes another. The sound plays even for
        /// automated orders.
        /// </summary>
        void OnMarginCall(DateTime dateTime)
        {
            var order = Orders.Open.OrderBy(x => x.Created).LastOrDefault();
            if (order == null) return;

            CloseOrder(order, dateTime, order.CurrentPrice, order.Size);

            Sounds.Play("MarginCall");
        }

        #endregion
        #region Properties (SizeLot)

        readonly Property<double> _defaultLotSize;
        readonly Property<string> _customLotSizes;
        Dictionary<string, double> _customLotSizesCache;

        public double DefaultLotSize
        {
            get { return _defaultLotSize.Value; }
            set { _defaultLotSize.Value = value; }
        }

        public string CustomLotSizes
        {
            get { return _customLotSizes.Value; }
            set
            {
                _customLotSizes.Value = value;
                // Clearing the cache makes the next lookup parse the new text.
                _customLotSizesCache = null;
            }
        }

        Dictionary<string, double> CustomLotSizesCache
        {
            get
            {
                if (_customLotSizesCache == null)
                {
                    _customLotSizesCache = new Dictionary<string, double>();

                    // Each line is expected to hold a ticker name and a lot size separated by
                    // spaces. A line with any other number of tokens, or a size that is not
                    // numeric, is ignored, and a later line for the same ticker overwrites an
                    // earlier one.
                    var lines = CustomLotSizes.DefaultValue("").SplitWithoutEmptyEntries("\n", StringSplitOptions.RemoveEmptyEntries).Select(x => x.SplitWithoutEmptyEntries(" ", StringSplitOptions.RemoveEmptyEntries));
                    
                    foreach (var line in lines)
                    {
                        if (line.Length == 2)
                        {
                            // Keys are stored upper-case, but lookups use the caller's string as
                            // given.
                            var ticker = line[0].ToUpper();

                            var custom = line[1].Trim();
                            if (custom.IsDouble()) _customLotSizesCache[ticker] = custom.ToDouble();

                        }
                    }
                }
                return _customLotSizesCache;
            }
        }

        /// <summary>
        /// Uses the custom size if one is listed, else DefaultLotSize, and never less than 1.
        /// Example: a table line "ABC 0.5" gives 1 for ABC, while an unlisted ticker gets the
        /// default of 100000.
        /// </summary>
        public double GetLotSize(string ticker) { return Math.Max(CustomLotSizesCache.GetValue(ticker, DefaultLotSize), 1); }

        #endregion
        #region Properties (Swap)

        readonly Property<string> _swaps;
        Dictionary<string, Swap> _swapsCache;

        public string Swaps
        {
            get { return _swaps.Value; }
            set
            {
                _swaps.Value = value;
                _swapsCache = null;
            }
        }

        Dictionary<string, Swap> SwapsCache
        {
            get
            {
                if (_swapsCache == null)
                {
                    _swapsCache = new Dictionary<string, Swap>();

                    // Each line is expected to hold a ticker, a short value and a long value. A
                    // line is kept only when it has exactly three tokens and both values are
                    // numeric.
                    var lines = Swaps.DefaultValue("").SplitWithoutEmptyEntries("\n", StringSplitOptions.RemoveEmptyEntries).Select(x => x.SplitWithoutEmptyEntries(" ", StringSplitOptions.RemoveEmptyEntries));

                    foreach (var line in lines)
                    {
                        if (line.Length == 3)
                        {
                            var shortText = line[1].Trim();
                            if (shortText.IsDouble())
                            {
                                var longText = line[2].Trim();
                                if (longText.IsDouble())
                                {
                                    _swapsCache[line[0].ToUpper()] = new Swap() { Short = shortText.ToDouble(), Long = longText.ToDouble() };
                                }
                            }
                        }
                    }
                }
                return _swapsCache;
            }
        }

        /// <summary>
        /// Returns null when the ticker has no entry, so callers must check before reading Short or
        /// Long.
        /// </summary>
        public Swap GetSwap(string ticker) { return SwapsCache.GetValue(ticker, null); }

        public class Swap
        {
            public double Short;
            public double Long;
        }

        #endregion
        #region Properties (Commission)

        readonly Property<double> _commissionPerMillion;

        public double CommissionPerMillion
        {
            get { return _commissionPerMillion.Value; }
            set { _commissionPerMillion.Value = value; }
        }

        /// <summary>
        /// Returns the commission as a negative amount: the notional (Margin times Leverage) times
        /// the rate per million, doubled. Example: margin 200 at leverage 500 is 100000; at 30 per
        /// million that is 3, doubled to -6. A rate of zero or less gives 0.
        /// </summary>
        public double CalculateCommission(Order order)
        {
            if (CommissionPerMillion <= 0) return 0;

            return -((order.Margin * Leverage) * (CommissionPerMillion / 1000000)) * 2;
        }

        #endregion

        #region Properties (Slippage)

        readonly Property<int> _minSlippage;
        readonly Property<int> _maxSlippage;
        readonly Property<int> _dynamicSlippageRatio;
        /// <summary>
        /// Created without a seed, so the slippage values differ from run to run.
        /// </summary>
        readonly Random Random = new Random();

        public int MinSlippage
        {
            get { return _minSlippage.Value; }
            set { _minSlippage.Value = value; }
        }

        public int MaxSlippage
        {
            get { return _maxSlippage.Value; }
            set { _maxSlippage.Value = value; }
        }

        public int DynamicSlippageRatio
        {
            get { return _dynamicSlippageRatio.Value; }
            set { _dynamicSlippageRatio.Value = value; }
        }

        /// <summary>
        /// Returns a random slippage in points, scaled by the ticker's precision, drawn from the
        /// min–max range. Reversed bounds are swapped first.
        /// </summary>
        public double GetSlippage(Ticker ticker, DateTime dateTime)
        {
            var minSlippage = MinSlippage;
            var maxSlippage = MaxSlippage;

            if (maxSlippage < minSlippage)
            {
                minSlippage = MaxSlippage;
                maxSlippage = MinSlippage;
            }

            // The dynamic ratio can raise the maximum to a percentage of the range of the M1 bar
            // from dateTime, using integer division. Example: a range of 20 points with ratio 50
            // gives 10, which replaces a smaller MaxSlippage.
            if (DynamicSlippageRatio > 0)
            {
                var bar = ticker.GetBarsFrom(Quotes.Timeframes.Timeframe.M1, dateTime).FirstOrDefault();
                if (bar != null) maxSlippage = Math.Max((bar.High32 - bar.Low32) * DynamicSlippageRatio / 100, maxSlippage);
            }

            // Random.Next excludes its upper bound, so the maximum itself is never drawn, and when
            // min equals max the result is min.
            return Random.Next(minSlippage, maxSlippage).ToDouble(ticker.Precision);
        }

        #endregion

        #region OrdersCreation

        /// <summary>
        /// Returns the first problem found as a message, or null when an order could be created.
        /// Unlike the order methods, volume here is compared with MinLotSize directly, so it is
        /// taken in lots. These messages are not passed through Translate.
        /// </summary>
        public string OrderCreationError(Ticker ticker, double volume)
        {
            if (ticker == null) return "No active ticker";
            if (ticker is Ticker_NotFound) return "No quotes for " + ticker.Name;

            if (ticker.IsImporting) return ticker.Name + " is importing";
            if (!ticker.IsReady) return ticker.Name + " isn't ready yet";

            if (volume < MinLotSize) return ("Order size must be higher than {0} lots").R(MinLotSize.ToString());

            // For each currency case, the checks test only that the quote the margin calculation
            // would use has a tick at the current simulation time.
            if (ticker.DirectName == Currency)
            {
                if (ticker.GetTick(Simulation.DateTime) == null) return ("No data for {0} at the moment").R(ticker.Name);
            }
            else if (ticker.CrossName == Currency)
            {
                if (ticker.GetTick(Simulation.DateTime) == null) return ("No data for {0} at the moment").R(ticker.Name);
            }
            else
            {
                var d = ticker.CrossName;
                var dc = Simulation.Quotes[d + Currency];
                if (dc.IsReady)
                {
                    if (dc.GetTick(Simulation.DateTime) == null) return ("No data for {0} at the moment").R(dc.Name);
                }
                else
                {
                    var cd = Simulation.Quotes[Currency + d];
                    if (cd.IsReady)
                    {
                        if (cd.GetTick(Simulation.DateTime) == null) return ("No data for {0} at the moment").R(cd.Name);
                    }
                    else
                    {
                        // When neither conversion pair is ready, the message names the
                        // Currency+CrossName pair.
                        return ("No data for {0} at the moment").R(cd.Name);
                    }
                }
            }

            return null;
        }

        #endregion

    }
}
