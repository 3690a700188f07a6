/*
 * Splits orders, in the order given, into runs of consecutive winning trades (profit zero or more)
 * and losing trades, keeping each run's length and profit sum. The constructor walks the orders
 * once. It closes the opposite run whenever the sign flips and flushes both open runs at the end.
 * AddWinning and AddLosing keep the longest run and the most extreme run. With no orders the lists
 * are empty and the maximum fields stay empty sequences.
 */
using System.Collections.Generic;
using EvlaLia.Data.Simulations.Accounts;

namespace EvlaLia.Data.Simulations.Reports
{
    public class Series
    {
        public class Sequence
        {
            public int Length { get; private set; }
            public double Profit { get; private set; }

            public void Add(Order order)
            {
                Length++;
                Profit += order.Profit;
            }
        }

        public readonly List<Sequence> Winning = new List<Sequence>();
        public Sequence MaximumWinningByCount = new Sequence();
        public Sequence MaximumWinningByProfit = new Sequence();

        public readonly List<Sequence> Losing = new List<Sequence>();
        public Sequence MaximumLosingByCount = new Sequence();
        public Sequence MaximumLosingByProfit = new Sequence();

        public Series(IEnumerable<Order> orders)
        {
            var lastWinningSequence = new Sequence();
            var lastLosingSequence = new Sequence();

            foreach (var order in orders)
            {
                // For example, +10, +5, -3, +2 give winning runs of (2 trades, 15) and (1, 2) and
                // one losing run of (1, -3).
                if (order.Profit >= 0)
                {
                    lastWinningSequence.Add(order);
                    if (lastLosingSequence.Length > 0)
                    {
                        AddLosing(lastLosingSequence);
                        lastLosingSequence = new Sequence();
                    }
                }
                else
                {
                    lastLosingSequence.Add(order);
                    if (lastWinningSequence.Length > 0)
                    {
                        AddWinning(lastWinningSequence);
                        lastWinningSequence = new Sequence();
                    }
                }
            }
            if (lastWinningSequence.Length > 0)
                AddWinning(lastWinningSequence);
            if (lastLosingSequence.Length > 0)
                AddLosing(lastLosingSequence);
        }

        private void AddWinning(Sequence sequence)
        {
            Winning.Add(sequence);

            // Strict comparisons keep the earliest run when there is a tie.
            if (sequence.Length > MaximumWinningByCount.Length)
                MaximumWinningByCount = sequence;
            if (sequence.Profit > MaximumWinningByProfit.Profit)
                MaximumWinningByProfit = sequence;
        }

        private void AddLosing(Sequence sequence)
        {
            Losing.Add(sequence);

            if (sequence.Length > MaximumLosingByCount.Length)
                MaximumLosingByCount = sequence;
            // Losses are negative, so the smallest Profit marks the deepest losing run; the
            // initial empty sequence has Profit 0, so any losing run replaces it.
            if (sequence.Profit < MaximumLosingByProfit.Profit)
                MaximumLosingByProfit = sequence;
        }
    }
}
