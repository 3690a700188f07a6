/*
 * Splits an ordered list of orders into streaks of consecutive winning trades (profit zero or
 * more) and losing trades. It also tracks the longest streak and the most extreme streak of each
 * kind. The constructor does all the work, and the result depends on the input order, which
 * ReportStats supplies by close time.
 */
using System.Collections.Generic;

using EvlaLia.Data.Simulations.Accounts;

namespace EvlaLia.Windows.Reports
{
    public class Series
    {
        public readonly List<Sequence> Winning = new List<Sequence>();
        public Sequence MaximumWinningByCount = new Sequence();
        public Sequence MaximumWinningByProfit = new Sequence();

        public readonly List<Sequence> Losing = new List<Sequence>();
        public Sequence MaximumLosingByCount = new Sequence();
        public Sequence MaximumLosingByProfit = new Sequence();

        /// <summary>
        /// A streak closes when a trade of the other kind starts, and any open streaks are flushed
        /// at the end. For example, profits of +10, +5, -3, +2, -4, -6 give winning streaks (2
        /// trades, 15) and (1 trade, 2), and losing streaks (1 trade, -3) and (2 trades, -10).
        /// </summary>
        public Series(IEnumerable<Order> orders)
        {
            var sw = new Sequence();
            var sl = new Sequence();

            foreach (var order in orders)
            {
                if (order.Profit >= 0)
                {
                    sw.Add(order);

                    if (sl.Length > 0)
                    {
                        AddLosing(sl);
                        sl = new Sequence();
                    }
                }
                else
                {
                    sl.Add(order);

                    if (sw.Length > 0)
                    {
                        AddWinning(sw);
                        sw = new Sequence();
                    }
                }
            }

            if (sw.Length > 0)
            {
                AddWinning(sw);
            }

            if (sl.Length > 0)
            {
                AddLosing(sl);
            }
        }

        private void AddWinning(Sequence sequence)
        {
            Winning.Add(sequence);

            // Strict comparisons keep the first streak when there is a tie. Because the starting
            // value is an empty Sequence, a winning streak with zero total profit never becomes
            // MaximumWinningByProfit.
            if (sequence.Length > MaximumWinningByCount.Length)
            {
                MaximumWinningByCount = sequence;
            }

            if (sequence.Profit > MaximumWinningByProfit.Profit)
            {
                MaximumWinningByProfit = sequence;
            }
        }

        private void AddLosing(Sequence sequence)
        {
            Losing.Add(sequence);

            if (sequence.Length > MaximumLosingByCount.Length)
            {
                MaximumLosingByCount = sequence;
            }

            // Losing profits are negative, so the streak with the most negative sum is kept.
            if (sequence.Profit < MaximumLosingByProfit.Profit)
            {
                MaximumLosingByProfit = sequence;
            }
        }

        public class Sequence
        {
            public int Length { get; private set; }
            public double Profit { get; private set; }

            public void Add(Order order)
            {
                Length += 1;
                Profit += order.Profit;
            }
        }
    }
}
