/*
 * Computes report figures for a simulation's account once, in the constructor, and stores them in
 * readonly fields. Orders that were open and are now closed are taken in closing order and split
 * into winners (profit zero or more) and losers, and into long and short. One pass over their
 * closed balances tracks drawdowns, and Series groups consecutive wins and losses. A null
 * simulation leaves every field zero. With no closed trades, only the balance, profit, gross and
 * margin figures are filled.
 */
using System;
using System.Linq;
using EvlaLia.Data.Simulations.Accounts;

namespace EvlaLia.Data.Simulations.Reports
{
    public class ReportStats
    {
        /// <summary>
        /// InitialBalance and BalanceInitial both receive the account's initial balance.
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
                return;

            var account = simulation.Account;
            // The final sort is by close time, which the drawdown loop and Series depend on.
            // OrderBy is stable, so orders closed at the same moment stay in creation order.
            var allClosedOrders = account.Orders
                .All
                .Where(x => x.WasOpen)
                .OrderBy(x => x.Created)
                .Where(x => x.IsClosed)
                .OrderBy(x => x.Closed)
                .ToArray();

            // A zero-profit trade counts as winning, both here and in Series.
            var winningOrders = allClosedOrders.Where(x => x.Profit >= 0).ToArray();
            var losingOrders = allClosedOrders.Where(x => x.Profit < 0).ToArray();

            var longOrders = allClosedOrders.Where(x => x.IsLong).ToArray();
            var winningLongOrders = longOrders.Where(x => x.Profit >= 0).ToArray();

            var shortOrders = allClosedOrders.Where(x => !x.IsLong).ToArray();
            var winningShortOrders = shortOrders.Where(x => x.Profit >= 0).ToArray();

            var grossProfit = winningOrders.Sum(x => x.Profit);
            // grossLoss sums negative profits, so it is zero or negative.
            var grossLoss = losingOrders.Sum(x => x.Profit);

            // maxClosedBalance is the running peak of closed balance, starting from the initial
            // balance. For example, initial 1000 and closed balances 1200, 900, 1100 give a peak
            // of 1200, maxDrawdown 300 with ratio 0.25, and absoluteDrawdown 100 with ratio 0.1.
            // The ratio divides the largest drawdown so far by the current peak.
            var maxClosedBalance = account.InitialBalance;
            var absoluteDrawdown = 0d;
            var absoluteDrawdownRatio = 0d;
            var maxDrawdown = 0d;
            var maxDrawdownRatio = 0d;
            foreach (var order in allClosedOrders)
            {
                if (order.ClosedBalance > maxClosedBalance)
                    maxClosedBalance = order.ClosedBalance;
                if (order.ClosedBalance < maxClosedBalance)
                {
                    maxDrawdown = Math.Max(maxDrawdown, maxClosedBalance - order.ClosedBalance);
                    maxDrawdownRatio = Math.Max(maxDrawdownRatio, maxDrawdown / maxClosedBalance);
                }
                if (order.ClosedBalance < account.InitialBalance)
                {
                    absoluteDrawdown = Math.Max(absoluteDrawdown, account.InitialBalance - order.ClosedBalance);
                    absoluteDrawdownRatio = Math.Max(absoluteDrawdownRatio, absoluteDrawdown / account.InitialBalance);
                }
            }

            BalanceInitial = account.InitialBalance;
            InitialBalance = account.InitialBalance;
            
            Balance = account.Balance;
            Equity = account.Equity;
            TotalProfit = account.TotalProfit;
            // Plain double division, so a zero initial balance yields infinity or NaN.
            TotalProfitRate = TotalProfit / BalanceInitial;
            ReleasedProfit = account.ReleasedProfit;
            UnreleasedProfit = account.UnreleasedProfit;
            Margin = account.Margin;
            FreeMargin = account.FreeMargin;

            GrossProfit = grossProfit;
            GrossLoss = grossLoss;

            Trades = allClosedOrders.Length;
            // Everything below stays zero when no trades closed, which also avoids dividing by
            // Trades.
            if (Trades > 0)
            {
                AbsoluteDrawdown = absoluteDrawdown;
                AbsoluteDrawdownRatio = absoluteDrawdownRatio;
                MaxDrawdown = maxDrawdown;
                MaxDrawdownRatio = maxDrawdownRatio;

                WinningTrades = winningOrders.Length;
                WinningTradesRatio = (double) WinningTrades / Trades;
                LosingTrades = losingOrders.Length;
                LosingTradesRatio = (double) LosingTrades / Trades;

                LongTrades = longOrders.Length;
                LongTradesRatio = (double) LongTrades / Trades;
                WinningLongTrades = winningLongOrders.Length;
                // The losing long count is the remainder, which matches the Profit < 0 split.
                LosingLongTrades = LongTrades - WinningLongTrades;
                // The ratios within long trades need a nonzero long count; otherwise they stay
                // zero.
                if (LongTrades > 0)
                {
                    WinningLongTradesRatio = (double) WinningLongTrades / LongTrades;
                    LosingLongTradesRatio = (double) LosingLongTrades / LongTrades;
                }

                ShortTrades = shortOrders.Length;
                ShortTradesRatio = (double) ShortTrades / Trades;
                WinningShortTrades = winningShortOrders.Length;
                LosingShortTrades = ShortTrades - WinningShortTrades;
                if (ShortTrades > 0)
                {
                    WinningShortTradesRatio = (double) WinningShortTrades / ShortTrades;
                    LosingShortTradesRatio = (double) LosingShortTrades / ShortTrades;
                }

                // Built from the same close-ordered array, so runs follow the order in which
                // trades closed.
                var series = new Series(allClosedOrders);

                if (WinningTrades > 0)
                {
                    LargestWinningTrade = winningOrders.Max(x => x.Profit);
                    AverageWinningTrade = winningOrders.Average(x => x.Profit);

                    MaximumConsecutiveWins = series.MaximumWinningByCount.Length;
                    MaximumConsecutiveWinsProfit = series.MaximumWinningByCount.Profit;

                    MaximumConsecutiveProfit = series.MaximumWinningByProfit.Profit;
                    MaximumConsecutiveProfitTrades = series.MaximumWinningByProfit.Length;

                    // series.Winning has at least one run here, because a winning trade exists.
                    AverageConsecutiveWins = series.Winning.Average(x => x.Length);
                    AverageConsecutiveWinsProfit = series.Winning.Average(x => x.Profit);
                }

                if (losingOrders.Length > 0)
                {
                    // Min is used because losses are negative: -50 and -20 give -50. The average
                    // and the consecutive-loss figures are negative as well.
                    LargestLosingTrade = losingOrders.Min(x => x.Profit);
                    AverageLosingTrade = losingOrders.Average(x => x.Profit);

                    MaximumConsecutiveLosses = series.MaximumLosingByCount.Length;
                    MaximumConsecutiveLossesLoss = series.MaximumLosingByCount.Profit;

                    MaximumConsecutiveLoss = series.MaximumLosingByProfit.Profit;
                    MaximumConsecutiveLossTrades = series.MaximumLosingByProfit.Length;

                    AverageConsecutiveLosses = series.Losing.Average(x => x.Length);
                    AverageConsecutiveLossesLoss = series.Losing.Average(x => x.Profit);
                }

                // Losses are negated to a positive total, and the divisor is at least 1, so with
                // no losses ProfitFactor equals gross profit. For example, wins of 300 and losses
                // of -100 and -50 give 300 / 150 = 2.
                ProfitFactor = winningOrders.Sum(x => x.Profit) / Math.Max(losingOrders.Sum(x => -x.Profit), 1);
                // Weights the average win and the average loss by their shares of trades, which
                // reduces to (grossProfit + grossLoss) / Trades. For example, 300 over 3 wins and
                // -150 over 2 losses give 3/5*100 + 2/5*(-75) = 30.
                ExpectedPayoff =
                    (double) winningOrders.Length / allClosedOrders.Length * (grossProfit / Math.Max(winningOrders.Length, 1)) +
                    (double) losingOrders.Length / allClosedOrders.Length * (grossLoss / Math.Max(losingOrders.Length, 1));
            }
        }
    }
}
