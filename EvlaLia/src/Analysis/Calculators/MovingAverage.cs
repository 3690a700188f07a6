/*
 * Computes moving averages over the last period inputs, with the averaging rule chosen once in the
 * constructor and held behind a private Calculator subclass. Add forwards each input to that
 * calculator, which records it in its own bounded queue and updates any running state, and Output
 * reads the calculator's current value. Calculate pairs each input with the Output read right
 * after adding it. For the exponential and smoothed rules the running value advances when Output
 * is read, not on Add, so each Add needs exactly one read after it, as Calculate does.
 */
using EvlaLia.Collections;
using System;
using System.Collections.Generic;

#nullable enable

namespace EvlaLia.Analysis.Calculators {
    public class MovingAverage {
        public enum Methods {
            Simple,
            Exponential,
            Smoothed,
            Weighted,
            Symmetrical
        }

        private readonly Calculator Calc;
        public readonly int Period;

        public MovingAverage(int period, Methods method = Methods.Simple) {
            this.Period = period;
            switch (method) {
                case Methods.Simple:
                    Calc = new Calculator_Simple(period);
                    break;
                case Methods.Exponential:
                    Calc = new Calculator_Exponential(period);
                    break;
                case Methods.Smoothed:
                    Calc = new Calculator_Smoothed(period);
                    break;
                case Methods.Weighted:
                    Calc = new Calculator_Weighted(period);
                    break;
                case Methods.Symmetrical:
                    Calc = new Calculator_Symmetrical(period);
                    break;
                default:
                    // Reached only for values outside the five named members, such as an integer
                    // cast to Methods.
                    throw new NotSupportedException("Unsupported moving average method: " + method);
            }
        }


        public double Output => this.Calc.Output;

        public void Add(double input) {
            this.Calc.Add(input);
        }

        public IEnumerable<double> Calculate(IEnumerable<double> inputs) {
            foreach (var input in inputs) {
                this.Add(input);
                yield return this.Output;
            }
        }

        /// <summary>
        /// Base for every averaging rule; it holds the bounded queue of latest inputs. Subclasses
        /// that override Add must call base.Add so the queue still receives the input.
        /// </summary>
        private abstract class Calculator {
            protected readonly FixedSizeQueue<double> Inputs;

            protected Calculator(int period) {
                this.Inputs = new FixedSizeQueue<double>(period);
            }
            public abstract double Output { get; }
            public virtual void Add(double input) {
                this.Inputs.Enqueue(input);
            }
        }

        private class Calculator_Simple : Calculator {
            private double Sum;
            public Calculator_Simple(int period) : base(period) { }

            /// <summary>
            /// Sum is kept incrementally; with no inputs Count is zero and the double division
            /// yields NaN.
            /// </summary>
            public override double Output => this.Sum / this.Inputs.Count;

            public override void Add(double input) {
                // When the window is full, the oldest value leaves the sum before the new input
                // enters: a period-3 window holding 1, 2, 3 has sum 6, and adding 4 makes it 6 - 1
                // + 4 = 9.
                if (this.Inputs.Count == this.Inputs.MaxCount) {
                    this.Sum -= this.Inputs.Oldest;
                }
                this.Sum += input;
                base.Add(input);
            }
        }

        private class Calculator_Exponential : Calculator {
            private readonly double P;
            private double? PreviousOutput;
            public Calculator_Exponential(int period) : base(period) {
                // The smoothing factor is 2 / (period + 1), so period 9 gives 0.2.
                this.P = 2.0 / (period + 1);
            }

            public override double Output {
                get {
                    // The first read seeds the running value with the latest input instead of
                    // blending it.
                    if (this.PreviousOutput == null) {
                        this.PreviousOutput = this.Inputs.Recent;
                        return this.PreviousOutput.GetValueOrDefault();
                    }
                    // Moves the previous value toward the latest input by the fraction P: previous
                    // 10, input 15 and P 0.2 give 11.
                    this.PreviousOutput = (this.Inputs.Recent - this.PreviousOutput.Value) * this.P + this.PreviousOutput.Value;
                    return this.PreviousOutput.GetValueOrDefault();
                }
            }
        }

        private class Calculator_Smoothed : Calculator {
            /// <summary>
            /// A simple average of the same period supplies the seed value for the first read.
            /// </summary>
            private readonly MovingAverage SMA;
            private double? PreviousOutput;
            public Calculator_Smoothed(int period) : base(period) {
                this.SMA = new MovingAverage(period, Methods.Simple);
            }

            public override double Output {
                get {
                    if (this.PreviousOutput == null) {
                        this.PreviousOutput = this.SMA.Output;
                        return this.PreviousOutput.GetValueOrDefault();
                    }
                    // Blends using the current input count, not the period: previous 10, count 4
                    // and latest 14 give (30 + 14) / 4 = 11.
                    this.PreviousOutput = (this.PreviousOutput.Value * (this.Inputs.Count - 1) + this.Inputs.Recent) / this.Inputs.Count;
                    return this.PreviousOutput.GetValueOrDefault();
                }
            }

            public override void Add(double input) {
                this.SMA.Add(input);
                base.Add(input);
            }
        }

        private class Calculator_Weighted : Calculator {
            private readonly FixedSizeQueue<double> OutputQueue;
            private readonly MovingAverage SMA;
            public Calculator_Weighted(int period) : base(period) {
                this.SMA = new MovingAverage(period, Methods.Simple);
                this.OutputQueue = new FixedSizeQueue<double>(period);
            }

            public override double Output {
                get {
                    var output = 0.0;
                    // Element i gets weight i + 1, so the most recent input weighs most. The weights sum to
                    // n(n + 1)/2, for example 10 for four inputs.
                    for (var i = 0; i < this.Inputs.Count; i++) {
                        output += this.Inputs[i] * (i + 1);
                    }
                    return output / (this.Inputs.Count * (this.Inputs.Count + 1) / 2.0);
                }
            }

            public override void Add(double input) {
                this.SMA.Add(input);
                this.OutputQueue.Enqueue(this.SMA.Output);
                base.Add(input);
            }
        }

        private class Calculator_Symmetrical : Calculator {
            private readonly int[] Weights;
            public Calculator_Symmetrical(int period) : base(period) {
                // Builds a tent of weights that rises from 1 to the middle and falls back to 1:
                // period 5 gives 1, 2, 3, 2, 1 and period 4 gives 1, 2, 2, 1.
                this.Weights = new int[period];
                for (var i = 0; i < period / 2; i++) {
                    this.Weights[i] = i + 1;
                }

                for (var i = period / 2; i < period; i++) {
                    this.Weights[i] = period - i;
                }
            }

            public override double Output {
                get {
                    var output = 0.0;
                    var sum = 0;
                    // While the window is filling, only the first Count weights are used and
                    // summed, so the weights stay aligned with queue positions from index 0.
                    for (var i = 0; i < this.Inputs.Count; i++) {
                        output += this.Inputs[i] * this.Weights[i];
                        sum += this.Weights[i];
                    }
                    // The sum is zero only when the window is empty, and then Output is 0.
                    return sum == 0
                        ? 0
                        : output / sum;
                }
            }
        }
    }
}
