/*
 * Tracks the largest and smallest of the last period inputs after each Add. MaxQi and MinQi hold
 * global input numbers, counted from 0 by GlobalIndex, for candidates in arrival order. Their
 * values fall along MaxQi and rise along MinQi, so each list's first entry names the current
 * extreme.
 */
using EvlaLia.Collections;
using System.Collections.Generic;

#nullable enable

namespace EvlaLia.Analysis.Calculators {
    public class MovingMinMax {
        public double Max = double.MinValue;
        public double Min = double.MinValue;

        private readonly FixedSizeQueue<double> Inputs;
        private readonly List<int> MaxQi = new List<int>();
        private readonly List<int> MinQi = new List<int>();
        private int GlobalIndex;

        public MovingMinMax(int period) {
            this.Inputs = new FixedSizeQueue<double>(period);
        }

        public void Add(double input) {
            this.Inputs.Enqueue(input);
            // baseIndex is one less than the global number of the oldest windowed input, so global
            // number g sits at Inputs[g - baseIndex - 1].
            var baseIndex = this.GlobalIndex - this.Inputs.Count;

            // While fewer than MaxCount inputs have arrived, nothing has left the window, so only
            // back entries are trimmed.
            if (this.GlobalIndex < this.Inputs.MaxCount) {
                while (this.MaxQi.Count > 0 && input >= this.Inputs[this.MaxQi[this.MaxQi.Count - 1] - baseIndex - 1]) {
                    this.MaxQi.RemoveAt(this.MaxQi.Count - 1);
                }
                while (this.MinQi.Count > 0 && input <= this.Inputs[this.MinQi[this.MinQi.Count - 1] - baseIndex - 1]) {
                    this.MinQi.RemoveAt(this.MinQi.Count - 1);
                }
                this.MaxQi.Add(this.GlobalIndex);
                this.MinQi.Add(this.GlobalIndex);
            } else {
                // Drops front entries whose inputs have left the window.
                while (this.MaxQi.Count > 0 && this.MaxQi[0] <= baseIndex) {
                    this.MaxQi.RemoveAt(0);
                }
                while (this.MinQi.Count > 0 && this.MinQi[0] <= baseIndex) {
                    this.MinQi.RemoveAt(0);
                }

                // Drops back entries that can no longer become the extreme, because the newer
                // input is at least as large (or as small); ties keep the newest.
                while (this.MaxQi.Count > 0 && input >= this.Inputs[this.MaxQi[this.MaxQi.Count - 1] - baseIndex - 1]) {
                    this.MaxQi.RemoveAt(this.MaxQi.Count - 1);
                }
                while (this.MinQi.Count > 0 && input <= this.Inputs[this.MinQi[this.MinQi.Count - 1] - baseIndex - 1]) {
                    this.MinQi.RemoveAt(this.MinQi.Count - 1);
                }
                this.MaxQi.Add(this.GlobalIndex);
                this.MinQi.Add(this.GlobalIndex);
            }

            this.GlobalIndex++;
            // For period 3 fed 5, 3, 4, MaxQi ends as [0, 2] and MinQi as [1, 2], giving Max 5 and
            // Min 3.
            this.Max = this.Inputs[this.MaxQi[0] - this.GlobalIndex + this.Inputs.Count];
            this.Min = this.Inputs[this.MinQi[0] - this.GlobalIndex + this.Inputs.Count];
        }
    }
}
