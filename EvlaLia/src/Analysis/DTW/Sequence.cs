/*
 * Reads packed time-stamped values straight from a byte array, 16 bytes per point: a DateTime in
 * binary form followed by a double. IndexOf binary-searches the timestamps, which must be
 * ascending, and Skip walks backwards from the point it finds.
 */
using System;
using System.Collections.Generic;

#nullable enable

namespace EvlaLia.Analysis.DTW {
    public class Sequence {
        private const int PointSize = 2 * sizeof(double);
        public readonly int Count;
        private readonly byte[] Data;
        public Sequence(byte[] data) {
            this.Data = data;
            // Trailing bytes that don't fill a whole point are ignored.
            this.Count = data.Length / PointSize;
        }

        private KeyValuePair<DateTime, double> this[int index] {
            get {
                return new KeyValuePair<DateTime, double>(
                    DateTime.FromBinary(BitConverter.ToInt64(this.Data, index * PointSize)),
                    BitConverter.ToDouble(this.Data, (index * PointSize) + sizeof(double))
                );
            }
        }

        public int IndexOf(DateTime dateTime) {
            var min = 0;
            var max = this.Count - 1;
            var i = (min + max) / 2;
            while (min <= max) {
                switch (dateTime.CompareTo(this[i].Key)) {
                    case 1:
                        min = i + 1;
                        break;
                    case 0:
                        return i;
                    case -1:
                        max = i - 1;
                        break;
                }
                i = (min + max) / 2;
            }
            // Without an exact match, this returns the last point earlier than dateTime, or 0 when
            // dateTime precedes every point. For times t0 < t1 < t2, a time between t1 and t2
            // gives 1.
            return i;
        }

        public IEnumerable<KeyValuePair<DateTime, double>> Skip(DateTime endDateTime) {
            // Math.Min keeps an empty sequence, where IndexOf returns 0, from yielding anything.
            for (var i = Math.Min(this.IndexOf(endDateTime), this.Count - 1); i >= 0; i -= 1) {
                yield return this[i];
            }
        }
    }
}
