/*
 * Computes a rolling mean absolute deviation: each Add feeds the value to a bounded window and to
 * a simple moving average of the same period. Output then averages each windowed value's distance
 * from that current average.
 */
using EvlaLia.Collections;
using System;
using System.Collections.Generic;

#nullable enable

namespace EvlaLia.Analysis.Calculators {
    public class MeanDeviation {
        private readonly FixedSizeQueue<double> Inputs;
        private readonly MovingAverage SMA;

        public MeanDeviation(int period) {
            this.Inputs = new FixedSizeQueue<double>(period);
            this.SMA = new MovingAverage(period, MovingAverage.Methods.Simple);
        }

        public double Output {
            get {
                // With no inputs, this returns 0 instead of dividing by zero.
                if (this.Inputs.Count == 0) {
                    return 0;
                }
                var mad = 0.0;
                var sma = this.SMA.Output;
                // For example, with period 3 and inputs 1, 2, 3 the average is 2 and the distances
                // are 1, 0 and 1, so Output is 2/3.
                foreach (var input in this.Inputs) {
                    mad += Math.Abs(input - sma);
                }
                return mad / this.Inputs.Count;
            }
        }

        public void Add(double input) {
            this.Inputs.Enqueue(input);
            this.SMA.Add(input);
        }

        public IEnumerable<double> Calculate(IEnumerable<double> inputs) {
            foreach (var input in inputs) {
                this.Add(input);
                yield return this.Output;
            }
        }
    }
}
