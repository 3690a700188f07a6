/*
 * Builds a read-only report snapshot of one day's trading counters, or of counters summed over
 * several days. It copies the raw counts from a DailyTradingProgress and turns the date into
 * "yyyy-MM-dd" text and screen time into whole minutes. It then derives ratios, the profit factor
 * and the expected payoff. Every denominator is clamped to at least 1, so a day with no trades
 * yields zero ratios instead of dividing by zero. ID and Days stay writable so ReportProgress can
 * renumber history rows and set the day count on the summary.
 */
using System;

namespace EvlaLia.Windows.Reports.Progress
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ReportDailyProgress : NoObfuscation
    {
        public int ID;
        public string Date;

        public readonly double TotalProfit;
        public readonly double GrossProfit;
        public readonly double GrossLoss;

        public readonly int Trades;
        public readonly double ProfitFactor;
        public readonly double ExpectedPayoff;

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

        public readonly int ScreenTime;

        /// <summary>
        /// One snapshot covers one day by default. ReportProgress overwrites this on the summary
        /// with the number of history days.
        /// </summary>
        public int Days = 1;

        public ReportDailyProgress(DailyTradingProgress progress)
        {
            this.ID = progress.ID;
            this.Date = progress.Date.ToString("yyyy-MM-dd");

            this.Trades = progress.TotalTrades;
            this.TotalProfit = progress.TotalProfit;

            this.WinningTrades = progress.ProfitableTrades;
            // For example, 3 winners out of 4 trades gives 0.75. With 0 trades the divisor clamps
            // to 1, giving 0.
            this.WinningTradesRatio = (double)this.WinningTrades / Math.Max(this.Trades, 1);

            this.LosingTrades = progress.LosingTrades;
            this.LosingTradesRatio = (double)this.LosingTrades / Math.Max(this.Trades, 1);

            this.GrossProfit = progress.Profits;
            this.GrossLoss = progress.Losses;

            // GrossLoss is the sum of negative trade profits, so it is negated to get a positive
            // divisor. For example, 300 / 150 = 2.0. When losses are smaller than 1 in size, the
            // divisor clamps to 1 and the factor equals gross profit.
            this.ProfitFactor = this.GrossProfit / Math.Max(-this.GrossLoss, 1);
            // Win rate times average win, plus loss rate times average (negative) loss. For
            // example, 4 trades with 3 winners totalling 300 and 1 loser of -150 gives 0.75*100 +
            // 0.25*(-150) = 37.5.
            this.ExpectedPayoff =
                ((double)this.WinningTrades / Math.Max(this.Trades, 1) * (this.GrossProfit / Math.Max(this.WinningTrades, 1))) +
                ((double)this.LosingTrades / Math.Max(this.Trades, 1) * (this.GrossLoss / Math.Max(this.LosingTrades, 1)));

            this.LongTrades = progress.LongTrades;
            this.LongTradesRatio = (double)this.LongTrades / Math.Max(this.Trades, 1);

            this.WinningLongTrades = progress.WinningLongTrades;
            // Long-side win and loss ratios are taken over LongTrades, not over all trades.
            this.WinningLongTradesRatio = (double)this.WinningLongTrades / Math.Max(this.LongTrades, 1);

            this.LosingLongTrades = progress.LosingLongTrades;
            this.LosingLongTradesRatio = (double)this.LosingLongTrades / Math.Max(this.LongTrades, 1);

            this.ShortTrades = progress.ShortTrades;
            this.ShortTradesRatio = (double)this.ShortTrades / Math.Max(this.Trades, 1);

            this.WinningShortTrades = progress.WinningShortTrades;
            // Short-side win and loss ratios are taken over ShortTrades.
            this.WinningShortTradesRatio = (double)this.WinningShortTrades / Math.Max(this.ShortTrades, 1);

            this.LosingShortTrades = progress.LosingShortTrades;
            this.LosingShortTradesRatio = (double)this.LosingShortTrades / Math.Max(this.ShortTrades, 1);

            // The cast truncates, so 90.9 minutes is stored as 90.
            this.ScreenTime = (int)progress.ScreenTime.TotalMinutes;
        }
    }
}
