/*
 * Holds one day's trading tallies (screen time, trade counts by direction and outcome, and profit
 * and loss sums) and stores them as text through ObjectProperties at an optional file path.
 * Passing a path to the constructor loads the fields from that file right away. Save writes them
 * back only when Modified is set, and clears the flag on success. ToString builds a multi-line
 * summary, with money formatted by the program's currency settings.
 */
using System;
using System.Linq;
using System.Text;

using EvlaLia;
using EvlaLia.Windows.Editors.Attributes;
using EvlaLia.Reflection;

namespace EvlaLia.Windows.Reports.Progress
{
    public class DailyTradingProgress
    {
        /// <summary>
        /// Null or empty makes the object memory-only: the constructor skips loading and Save
        /// returns without writing.
        /// </summary>
        private readonly string FilePath;
        public int ID;

        [DateTimeProperty("Date", "Date")]
        public DateTime Date = DateTime.Now.Date;

        [TimeSpanProperty("ScreenTime", "Screen time")]
        public TimeSpan ScreenTime = TimeSpan.FromSeconds(0);

        [IntProperty("TotalTrades", "Total trades", true)]
        public int TotalTrades;

        [IntProperty("LongTrades", "Long trades", true)]
        public int LongTrades;

        [IntProperty("ShortTrades", "Short trades", true)]
        public int ShortTrades;

        [IntProperty("ProfitableTrades", "Profitable trades", true)]
        public int ProfitableTrades;

        [IntProperty("LosingTrades", "Losing trades", true)]
        public int LosingTrades;

        [IntProperty("WinningLongTrades", "Long winning trades", true)]
        public int WinningLongTrades;

        [IntProperty("WinningShortTrades", "Short winning trades", true)]
        public int WinningShortTrades;

        [IntProperty("LosingLongTrades", "Long losing trades", true)]
        public int LosingLongTrades;

        [IntProperty("LosingShortTrades", "Short losing trades", true)]
        public int LosingShortTrades;

        [DoubleProperty("TotalProfit", "Total profit/loss")]
        public double TotalProfit;

        [DoubleProperty("Profit", "Sum of all profits")]
        public double Profits;

        [DoubleProperty("Losses", "Sum of all losses")]
        public double Losses;

        /// <summary>
        /// Volatile, so a write on one thread is seen by reads on others without a lock; Save both
        /// reads and clears it.
        /// </summary>
        public volatile bool Modified;

        public DailyTradingProgress(string filePath = null)
        {
            FilePath = filePath;

            if (filePath.HasValue())
            {
                Load();
            }
        }

        private void Load()
        {
            // ObjectProperties parses the file text into this object's fields. Nothing here
            // catches a read failure, so it propagates out of the constructor, unlike a failure in
            // Save.
            new ObjectProperties(this).Text = FilePath.ReadAllText();
        }

        public void Save()
        {
            if (!Modified)
            {
                return;
            }

            if (!FilePath.HasValue())
            {
                return;
            }

            // A failed write is swallowed and leaves Modified set, so the next Save call tries
            // again.
            try
            {
                FilePath.WriteAllText(new ObjectProperties(this).Text);
                Modified = false;
            }
            catch
            {
                Modified = true;
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("Screen Time: " + FormatTimeSpan(ScreenTime));
            sb.AppendLine("Total Profit/Loss: " + Format.FormatMoney(TotalProfit, Program.Settings.CurrencyFormatting));
            sb.AppendLine("Total Profit: " + Format.FormatMoney(Profits, Program.Settings.CurrencyFormatting));
            sb.AppendLine("Total Loss: " + Format.FormatMoney(Losses, Program.Settings.CurrencyFormatting));
            sb.AppendLine("Total Trades: " + Format.FormatCount(TotalTrades));

            // Ratios fall back to 0 when there are no trades, which avoids 0/0 giving NaN; for
            // example, 3 profitable trades out of 4 gives 0.75.
            var pt = TotalTrades > 0 ? (double)ProfitableTrades / TotalTrades : 0;
            sb.AppendLine(Format.R("Winning Trades: {0} ({1})", Format.FormatCount(ProfitableTrades), Format.FormatPercents(pt)));

            var lt = TotalTrades > 0 ? (double)LosingTrades / TotalTrades : 0;
            sb.AppendLine(Format.R("Losing Trades: {0} ({1})", Format.FormatCount(LosingTrades), Format.FormatPercents(lt)));

            return sb.ToString();
        }

        /// <summary>
        /// Breaks days into 365-day years and 30-day months using strict thresholds, then always
        /// appends hours and minutes and drops seconds. For example, 400 days and 5:03 gives "1
        /// years 1 months 5 days 5 hours 3 minutes", while exactly 365 days gives "12 months 5 days
        /// ...".
        /// </summary>
        private string FormatTimeSpan(TimeSpan timeSpan)
        {
            var sb = new StringBuilder();

            var days = timeSpan.Days;

            if (days > 365)
            {
                sb.Append((days / 365).ToString() + " years ");
                days %= 365;
            }

            if (days > 30)
            {
                sb.Append((days / 30).ToString() + " months ");
                days %= 30;
            }

            if (days > 0)
            {
                sb.Append(days.ToString() + " days ");
            }

            sb.Append(timeSpan.Hours.ToString() + " hours ");
            sb.Append(timeSpan.Minutes.ToString() + " minutes");

            return sb.ToString();
        }
    }
}
