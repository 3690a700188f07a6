/*
 * Computes a summary of one simulation's closed trades for reports: account totals, win and loss
 * counts split by long and short, drawdowns from the balance after each close, and streak figures
 * from Series. All the work happens in the constructor, and the results are read-only fields. A
 * null simulation leaves every field at zero. A simulation with no opened-and-closed orders still
 * copies the account totals but leaves counts, ratios and drawdowns at zero.
 */
using System;
using System.Linq;
using System.Reflection;

using EvlaLia.Data.Simulations;

namespace EvlaLia.Windows.Reports
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ReportStats : NoObfuscation
    {
        /// <summary>
        /// InitialBalance and BalanceInitial hold the same value, both taken from the account.
        /// </summary>
        public readonly double InitialBalance;
        public readonly double BalanceInitial;
        public readonly double Balance;
        public readonly double Equity;

        public readonly double TotalProfit;
        public readonly double TotalProfitRate;
        public readonly double ReleasedProfit;
        public readonly double UnreleasedProfit;

        public readonly double Margin;
        public readonly double FreeMargin;

        public readonly double GrossProfit;
        public readonly double GrossLoss;
        public readonly int Trades;
        public readonly double ProfitFactor;
        public readonly double ExpectedPayoff;

        public readonly double AbsoluteDrawdown;
        public readonly double AbsoluteDrawdownRatio;

        public readonly double MaxDrawdown;
        public readonly double MaxDrawdownRatio;

        public readonly int WinningTrades;
        public readonly double WinningTradesRatio;

        public readonly int LosingTrades;
        public readonly double LosingTradesRatio;

        public readonly int LongTrades;
        public readonly double LongTradesRatio;

        public readonly int WinningLongTrades;
        public readonly double WinningLongTradesRatio;

        public readonly int LosingLongTrades;
        public readonly double LosingLongTradesRatio;

        public readonly int ShortTrades;
        public readonly double ShortTradesRatio;

        public readonly int WinningShortTrades;
        public readonly double WinningShortTradesRatio;

        public readonly int LosingShortTrades;
        public readonly double LosingShortTradesRatio;

        public readonly double LargestWinningTrade;
        public readonly double AverageWinningTrade;

        public readonly int MaximumConsecutiveWins;
        public readonly double MaximumConsecutiveWinsProfit;

        public readonly double MaximumConsecutiveProfit;
        public readonly int MaximumConsecutiveProfitTrades;

        public readonly double AverageConsecutiveWins;
        public readonly double AverageConsecutiveWinsProfit;

        public readonly double LargestLosingTrade;
        public readonly double AverageLosingTrade;

        public readonly int MaximumConsecutiveLosses;
        public readonly double MaximumConsecutiveLossesLoss;

        public readonly double MaximumConsecutiveLoss;
        public readonly int MaximumConsecutiveLossTrades;

        public readonly double AverageConsecutiveLosses;
        public readonly double AverageConsecutiveLossesLoss;

        public ReportStats(Simulation simulation)
        {
            if (simulation == null)
            {
                return;
            }

            var account = simulation.Account;

            // Keeps only orders that were opened and are now closed, sorted by close time. LINQ
            // OrderBy is stable, so orders closing at the same time stay in creation order, which
            // fixes the order in which Series sees streaks.
            var orders = account.Orders.All.Where(x => x.WasOpen).OrderBy(x => x.Created).Where(x => x.IsClosed).OrderBy(x => x.Closed).ToArray();

            // A zero-profit trade counts as winning here and in Series, so any trade with a
            // non-negative profit lands on the winning side.
            var winning = orders.Where(x => x.Profit >= 0).ToArray();
            var losing = orders.Where(x => x.Profit < 0).ToArray();
            var lng = orders.Where(x => x.IsLong).ToArray();
            var lngw = lng.Where(x => x.Profit >= 0).ToArray();
            var shrt = orders.Where(x => !x.IsLong).ToArray();
            var shrtw = shrt.Where(x => x.Profit >= 0).ToArray();

            var totalProfit = winning.Sum(x => x.Profit);
            var totalLoss = losing.Sum(x => x.Profit);

            // Tracks the running peak of the closed balance, starting from the initial balance.
            var profit = account.InitialBalance;
            var absoluteDrawdown = 0.0;
            var absoluteDrawdownRatio = 0.0;
            var maxDrawdown = 0.0;
            var maxDrawdownRatio = 0.0;

            foreach (var order in orders)
            {
                if (order.ClosedBalance > profit)
                {
                    profit = order.ClosedBalance;
                }

                // Max drawdown is the largest fall from a running peak. Its ratio is the running
                // maximum of the largest fall so far divided by the current peak. For example,
                // with an initial balance of 1000 and closes at 1200, 900 and 1100, the peak is
                // 1200, the max drawdown is 300 and the ratio is 0.25.
                if (order.ClosedBalance < profit)
                {
                    maxDrawdown = Math.Max(maxDrawdown, profit - order.ClosedBalance);
                    maxDrawdownRatio = Math.Max(maxDrawdownRatio, maxDrawdown / profit);
                }

                // Absolute drawdown counts only falls below the starting balance; in the same
                // example, the close at 900 gives 100 and a ratio of 0.1.
                if (order.ClosedBalance < account.InitialBalance)
                {
                    absoluteDrawdown = Math.Max(absoluteDrawdown, (account.InitialBalance - order.ClosedBalance));
                    absoluteDrawdownRatio = Math.Max(absoluteDrawdownRatio, absoluteDrawdown / account.InitialBalance);
                }
            }

            BalanceInitial = account.InitialBalance;
            InitialBalance = account.InitialBalance;
            Balance = account.Balance;
            Equity = account.Equity;
            TotalProfit = account.TotalProfit;
            // There is no guard here: an initial balance of 0 makes this an infinite or NaN double
            // instead of throwing an exception.
            TotalProfitRate = TotalProfit / BalanceInitial;
            ReleasedProfit = account.ReleasedProfit;
            UnreleasedProfit = account.UnreleasedProfit;

            Margin = account.Margin;
            FreeMargin = account.FreeMargin;

            GrossProfit = totalProfit;
            GrossLoss = totalLoss;
            Trades = orders.Length;

            // Drawdowns and counts are copied only when there is at least one trade; with none,
            // all remaining fields stay 0.
            if (Trades > 0)
            {
                AbsoluteDrawdown = absoluteDrawdown;
                AbsoluteDrawdownRatio = absoluteDrawdownRatio;
                MaxDrawdown = maxDrawdown;
                MaxDrawdownRatio = maxDrawdownRatio;

                WinningTrades = winning.Length;
                WinningTradesRatio = (double)WinningTrades / Trades;

                LosingTrades = losing.Length;
                LosingTradesRatio = (double)LosingTrades / Trades;

                LongTrades = lng.Length;
                LongTradesRatio = (double)LongTrades / Trades;

                WinningLongTrades = lngw.Length;
                // Losing counts per direction come from subtraction, so zero-profit trades fall on
                // the winning side.
                LosingLongTrades = LongTrades - WinningLongTrades;

                // Per-direction ratios stay at 0 when that direction has no trades, which avoids a
                // division by zero.
                if (LongTrades > 0)
                {
                    WinningLongTradesRatio = (double)WinningLongTrades / LongTrades;
                    LosingLongTradesRatio = (double)LosingLongTrades / LongTrades;
                }

                ShortTrades = shrt.Length;
                ShortTradesRatio = (double)ShortTrades / Trades;

                WinningShortTrades = shrtw.Length;
                LosingShortTrades = ShortTrades - WinningShortTrades;

                if (ShortTrades > 0)
                {
                    WinningShortTradesRatio = (double)WinningShortTrades / ShortTrades;
                    LosingShortTradesRatio = (double)LosingShortTrades / ShortTrades;
                }

                // Series walks the same array ordered by close time, so its streaks are
                // consecutive by close time.
                var maximumProfitLoss = new Series(orders);

                if (WinningTrades > 0)
                {
                    LargestWinningTrade = winning.Max(x => x.Profit);
                    AverageWinningTrade = winning.Average(x => x.Profit);
                    MaximumConsecutiveWins = maximumProfitLoss.MaximumWinningByCount.Length;
                    MaximumConsecutiveWinsProfit = maximumProfitLoss.MaximumWinningByCount.Profit;
                    MaximumConsecutiveProfit = maximumProfitLoss.MaximumWinningByProfit.Profit;
                    MaximumConsecutiveProfitTrades = maximumProfitLoss.MaximumWinningByProfit.Length;
                    AverageConsecutiveWins = maximumProfitLoss.Winning.Average(x => x.Length);
                    AverageConsecutiveWinsProfit = maximumProfitLoss.Winning.Average(x => x.Profit);
                }

                if (losing.Length > 0)
                {
                    // Losses are negative, so the largest losing trade is the minimum, and the
                    // loss figures below are negative sums.
                    LargestLosingTrade = losing.Min(x => x.Profit);
                    AverageLosingTrade = losing.Average(x => x.Profit);
                    MaximumConsecutiveLosses = maximumProfitLoss.MaximumLosingByCount.Length;
                    MaximumConsecutiveLossesLoss = maximumProfitLoss.MaximumLosingByCount.Profit;
                    MaximumConsecutiveLoss = maximumProfitLoss.MaximumLosingByProfit.Profit;
                    MaximumConsecutiveLossTrades = maximumProfitLoss.MaximumLosingByProfit.Length;
                    AverageConsecutiveLosses = maximumProfitLoss.Losing.Average(x => x.Length);
                    AverageConsecutiveLossesLoss = maximumProfitLoss.Losing.Average(x => x.Profit);
                }

                // Divides gross profit by gross loss taken as a positive number, with the divisor
                // floored at 1. For example, wins of 300 and losses of -100 give 3, and no losses
                // at all gives 300 divided by 1.
                ProfitFactor = winning.Sum(x => x.Profit) / Math.Max(losing.Sum(x => -x.Profit), 1d);
                // Adds the win rate times the average win to the loss rate times the average loss,
                // which reduces to net profit per trade. For example, three wins totalling 300 and
                // one loss of -100 give 0.75×100 + 0.25×(-100) = 50.
                ExpectedPayoff = (double)winning.Length / orders.Length * (totalProfit / Math.Max(winning.Length, 1)) + (double)losing.Length / orders.Length * (totalLoss / Math.Max(losing.Length, 1));
            }
        }
    }
}
