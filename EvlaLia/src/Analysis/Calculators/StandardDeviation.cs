/*
 * Computes a rolling deviation in which each windowed input is measured against the moving average
 * recorded when that input was added. Those averages are kept in SMAQueue alongside Inputs, and
 * Output is the square root of the mean squared difference.
 */
using EvlaLia.Collections;
using System;
using System.Collections.Generic;

#nullable enable

namespace EvlaLia.Analysis.Calculators {
    public class StandardDeviation {
        private readonly FixedSizeQueue<double> Inputs;
        private readonly MovingAverage SMA;
        private readonly FixedSizeQueue<double> SMAQueue;
        public StandardDeviation(int period, MovingAverage.Methods method = MovingAverage.Methods.Simple) {
            this.Inputs = new FixedSizeQueue<double>(period);
            this.SMA = new MovingAverage(period, method);
            this.SMAQueue = new FixedSizeQueue<double>(period);
        }

        public double Output {
            get {
                var sum = 0.0;
                for (var i = 0; i < this.Inputs.Count; i++) {
                    // Index i of Inputs and of SMAQueue refers to the same Add, because both
                    // queues share the period and are filled together.
                    sum += (this.Inputs[i] - this.SMAQueue[i]) * (this.Inputs[i] - this.SMAQueue[i]);
                }
                // With no inputs this is 0 / 0, which gives NaN.
                return Math.Sqrt(sum / this.Inputs.Count);
            }
        }

        public void Add(double input) {
            this.Inputs.Enqueue(input);
            this.SMA.Add(input);
            this.SMAQueue.Enqueue(this.SMA.Output);
        }

        public IEnumerable<double> Calculate(IEnumerable<double> inputs) {
            foreach (var input in inputs) {
                this.Add(input);
                yield return this.Output;
            }
        }
    }
}
