/*
 * Keeps per-day trading statistics in a folder holding one .txt file per day. AddTrade and
 * AddScreenTime change only the in-memory current day, which they reach through Today, and flag it
 * as Modified. Today creates that object lazily, and when the day-of-month changes it saves the
 * old one before starting a new one. Other writes happen on Flush, on Dispose and whenever History
 * is enumerated. Summary re-reads every day file through History and adds their counters into a
 * fresh object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvlaLia.Data.Simulations.Accounts;

namespace EvlaLia.Windows.Reports.Progress
{
    public class TradingProgress : IDisposable
    {
        private readonly string Folder;

        public TradingProgress(string folder)
        {
            this.Folder = folder.CreateDirectory();
        }

        public bool HadScreenTime = false;
        public void AddScreenTime(TimeSpan time)
        {
            // Zero or negative durations are ignored and do not set HadScreenTime.
            if (time.TotalSeconds <= 0)
            {
                return;
            }
            this.HadScreenTime = true;

            var progress = this.Today;

            // If adding would overflow TimeSpan, the addition is skipped entirely rather than
            // clamped, but the day is still marked as modified.
            if (progress.ScreenTime < TimeSpan.MaxValue - time)
            {
                progress.ScreenTime += time;
            }

            progress.Modified = true;
        }

        public void AddTrade(Order order)
        {
            var progress = this.Today;

            progress.TotalProfit += order.Profit;
            progress.TotalTrades++;

            // A zero-profit trade counts as profitable. Losses only ever receives negative
            // profits, so it stays at or below zero.
            if (order.Profit >= 0)
            {
                progress.Profits += order.Profit;
                progress.ProfitableTrades++;
            }
            else
            {
                progress.Losses += order.Profit;
                progress.LosingTrades++;
            }

            if (order.IsLong)
            {
                progress.LongTrades++;
            }
            else
            {
                progress.ShortTrades++;
            }

            // Exactly one of these four counters is incremented per trade. So the winning and
            // losing long counts add up to LongTrades, and the same holds for the short side.
            if (order.IsLong && order.Profit >= 0)
            {
                progress.WinningLongTrades++;
            }

            if (!order.IsLong && order.Profit >= 0)
            {
                progress.WinningShortTrades++;
            }

            if (order.IsLong && order.Profit < 0)
            {
                progress.LosingLongTrades++;
            }

            if (!order.IsLong && order.Profit < 0)
            {
                progress.LosingShortTrades++;
            }

            progress.Modified = true;
        }

        private DailyTradingProgress _today;
        public DailyTradingProgress Today
        {
            get
            {
                if (this._today == null)
                {
                    this._today = new DailyTradingProgress(this.Folder.CombinePath(DateTime.Now.ToDateString() + ".txt"));
                }
                // Rollover compares only the day-of-month. The previous day is saved before being
                // replaced, so its counts reach its own file.
                if (this._today.Date.Day != DateTime.Now.Day)
                {
                    this._today.Save();
                    this._today = new DailyTradingProgress(this.Folder.CombinePath(DateTime.Now.ToDateString() + ".txt"));
                }
                return this._today;
            }
        }
        public IEnumerable<DailyTradingProgress> History
        {
            get
            {
                // Runs when enumeration starts, not when the property is read. It writes today's
                // pending counts first, so the file listing includes them.
                this.Today.Save();

                // File names are sorted in natural order and then reversed.
                foreach (var file in Directory.GetFiles(this.Folder, "*.txt").OrderByNatural(x => x).Reverse())
                {
                    yield return new DailyTradingProgress(file);
                }
            }
        }

        public DailyTradingProgress Summary
        {
            get
            {
                // Built with a null path and not saved by this property. It only collects the
                // sums.
                var summary = new DailyTradingProgress(null);

                foreach (var progress in this.History)
                {
                    // Uses the same overflow guard as AddScreenTime, so a day that would overflow
                    // the total is left out of the screen time.
                    if (summary.ScreenTime < TimeSpan.MaxValue - progress.ScreenTime)
                    {
                        summary.ScreenTime += progress.ScreenTime;
                    }

                    summary.TotalTrades += progress.TotalTrades;
                    summary.ProfitableTrades += progress.ProfitableTrades;
                    summary.LosingTrades += progress.LosingTrades;
                    summary.TotalProfit += progress.TotalProfit;
                    summary.Profits += progress.Profits;
                    summary.Losses += progress.Losses;

                    summary.LongTrades += progress.LongTrades;
                    summary.ShortTrades += progress.ShortTrades;

                    summary.WinningLongTrades += progress.WinningLongTrades;
                    summary.WinningShortTrades += progress.WinningShortTrades;
                    summary.LosingLongTrades += progress.LosingLongTrades;
                    summary.LosingShortTrades += progress.LosingShortTrades;
                }

                return summary;
            }
        }

        public void Flush()
        {
            // Serialises concurrent Flush calls, including the one made from Dispose.
            lock (this)
            {
                this.Today.Save();
            }
        }

        public void Reset()
        {
            this.Folder.DeleteFilesInDirectory();
            // Dropping the cached day makes the next Today access start fresh, instead of saving
            // the old counts back into the emptied folder.
            this._today = null;
        }

        public void Dispose()
        {
            this.Flush();
        }

        public override string ToString()
        {
            // Building the summary saves today and reads every day file.
            return this.Summary.ToString();
        }
    }
}
