/*
 * Turns a TradingProgress into report snapshots for today, the summed summary and each stored day.
 * History rows are renumbered 1..n in the order History yields its files. The summary's Days is
 * set to that row count.
 */
using System;
using System.Linq;

namespace EvlaLia.Windows.Reports.Progress
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ReportProgress : NoObfuscation
    {
        public readonly ReportDailyProgress Today;
        public readonly ReportDailyProgress Summary;
        public readonly ReportDailyProgress[] History;

        public ReportProgress(TradingProgress progress)
        {
            this.Today = new ReportDailyProgress(progress.Today);
            this.Summary = new ReportDailyProgress(progress.Summary);
            this.History = progress.History.Select(x => new ReportDailyProgress(x)).ToArray();

            for (int d = 0; d < this.History.Length; d++)
            {
                // Replaces the ID copied from the source with a 1-based position, so the row
                // number follows the listing order.
                this.History[d].ID = d + 1;
            }

            this.Summary.Days = this.History.Length;
        }
    }
}
