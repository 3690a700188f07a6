/*
 * Bar holds one price bar: a timestamp kept in DateTime.ToBinary form, four prices kept as
 * integers, and a Precision byte that Price uses to convert those integers to and from doubles. A
 * bar can be written in full and read back in the same field order, or delta-encoded against the
 * bar before it. WriteDiff runs on the new bar with the previous one, and ReadDiff runs on the
 * previous bar to rebuild the next, so writer and reader must walk the series in the same order.
 * Equality, hashing and CompareTo use only the timestamp.
 */
using System;
using System.Collections.Generic;
using EvlaLia.Streams.Readers;
using EvlaLia.Streams.Writers;

namespace EvlaLia.Data.Quotes.Bars
{
    public class Bar : IComparable<Bar>
    {
        public readonly byte Precision;
        /// <summary>
        /// Index and Volume are in neither serialized form and no constructor sets them, so every
        /// bar from Read or ReadDiff has both at zero.
        /// </summary>
        public int Index;
        public int Volume;

        /// <summary>
        /// ToBinary keeps the DateTimeKind as well as the ticks; the DateTime property decodes it
        /// again with FromBinary.
        /// </summary>
        public readonly long DateTime64;
        public int Open32;
        public int High32;
        public int Low32;
        public int Close32;

        #region diff-flags

        /// <summary>
        /// The one flag byte of a diff record has two bits per price, in the order open, high, low,
        /// close: a sign bit, and a packed bit meaning the absolute delta fits in one byte.
        /// </summary>
        private const byte NegativeOpenFlag = 0x80;
        private const byte PackedOpenFlag = 0x40;

        private const byte NegativeHighFlag = 0x20;
        private const byte PackedHighFlag = 0x10;

        private const byte NegativeLowFlag = 0x08;
        private const byte PackedLowFlag = 0x04;

        private const byte NegativeCloseFlag = 0x02;
        private const byte PackedCloseFlag = 0x01;

        #endregion

        /// <summary>
        /// The DateTime values are compared after decoding, so prices play no part in sort order.
        /// </summary>
        public int CompareTo(Bar other)
        {
            return DateTime.CompareTo(other.DateTime);
        }

        public override string ToString()
        {
            return DateTime.ToString("yyyy-MM-dd HH:mm:ss.fff") + ";" +
                   Price.ToString(Open32, Precision) + ";" +
                   Price.ToString(High32, Precision) + ";" +
                   Price.ToString(Low32, Precision) + ";" +
                   Price.ToString(Close32, Precision) + ";" +
                   Volume;
        }

        #region Constructors

        /// <summary>
        /// Precision sets how the integer prices are read as doubles, so bars meant for one diff
        /// stream need the same value.
        /// </summary>
        public Bar(long dateTime64, byte precision, int open32, int high32, int low32, int close32)
        {
            DateTime64 = dateTime64;
            Precision = precision;
            Open32 = open32;
            High32 = high32;
            Low32 = low32;
            Close32 = close32;
        }

        public Bar(DateTime dateTime, byte precision, int open32, int high32, int low32, int close32)
        {
            DateTime64 = dateTime.ToBinary();
            Precision = precision;
            Open32 = open32;
            High32 = high32;
            Low32 = low32;
            Close32 = close32;
        }

        /// <summary>
        /// Price.GetPrecision derives one precision from all four doubles, and the chained
        /// constructor then scales each price with it.
        /// </summary>
        protected Bar(DateTime dateTime, double open, double high, double low, double close)
            : this(dateTime, Price.GetPrecision(open, high, low, close), open, high, low, close)
        {
        }

        public Bar(DateTime dateTime, byte precision, double open, double high, double low, double close)
            : this(dateTime.ToBinary(), precision, Price.ToInt32(open, precision), Price.ToInt32(high, precision),
                Price.ToInt32(low, precision), Price.ToInt32(close, precision))
        {
        }

        #endregion

        #region Properties

        public DateTime DateTime => DateTime.FromBinary(DateTime64);

        public double Open => Price.ToDouble(Open32, Precision);
        public double High => Price.ToDouble(High32, Precision);
        public double Low => Price.ToDouble(Low32, Precision);
        public double Close => Price.ToDouble(Close32, Precision);

        #endregion

        #region Serialization

        public void Write(Writer writer)
        {
            writer.Write(DateTime64);
            writer.WriteByte(Precision);
            writer.Write(Open32);
            writer.Write(High32);
            writer.Write(Low32);
            writer.Write(Close32);
        }

        /// <summary>
        /// Field order must match Write: eight-byte time, precision byte, then open, high, low and
        /// close as four-byte integers.
        /// </summary>
        public static Bar Read(Reader reader)
        {
            return new Bar(reader.ReadInt64(),
                (byte)reader.ReadByte(),
                reader.ReadInt32(),
                reader.ReadInt32(),
                reader.ReadInt32(),
                reader.ReadInt32());
        }

        /// <summary>
        /// Records are read lazily, one per iteration, until reader.End is true.
        /// </summary>
        public static IEnumerable<Bar> ReadAll(Reader reader)
        {
            while (!reader.End) yield return Read(reader);
        }

        #endregion

        #region Diff Serialization

        /// <summary>
        /// Precision is not stored in a diff record, and the time delta is an int made by the
        /// caller's diff function. Example: prev Open32 10000 and Open32 9800 give oo -200, which
        /// sets the negative-open flag; 200 is at most 255, so the packed flag is set and one byte
        /// is written. A delta of 300 takes four bytes.
        /// </summary>
        public void WriteDiff(Writer writer, Bar prev, Func<TimeSpan, int> diff)
        {
            byte f = 0;
            var tt = diff((DateTime - prev.DateTime));

            var oo = Open32 - prev.Open32;
            if (oo < 0)
            {
                oo = -oo;
                f |= NegativeOpenFlag;
            }
            if (oo <= byte.MaxValue) f |= PackedOpenFlag;

            var hh = High32 - prev.High32;
            if (hh < 0)
            {
                hh = -hh;
                f |= NegativeHighFlag;
            }
            if (hh <= byte.MaxValue) f |= PackedHighFlag;

            var ll = Low32 - prev.Low32;
            if (ll < 0)
            {
                ll = -ll;
                f |= NegativeLowFlag;
            }
            if (ll <= byte.MaxValue) f |= PackedLowFlag;

            var cc = Close32 - prev.Close32;
            if (cc < 0)
            {
                cc = -cc;
                f |= NegativeCloseFlag;
            }
            if (cc <= byte.MaxValue) f |= PackedCloseFlag;

            // Record layout: flag byte, packed time delta, then open, high, low and close, each
            // one byte or four.
            writer.WriteByte(f);
            writer.WritePackedInt32(tt);
            if ((f & PackedOpenFlag) != 0) writer.WriteByte((byte)oo);
            else writer.Write(oo);

            if ((f & PackedHighFlag) != 0) writer.WriteByte((byte)hh);
            else writer.Write(hh);

            if ((f & PackedLowFlag) != 0) writer.WriteByte((byte)ll);
            else writer.Write(ll);

            if ((f & PackedCloseFlag) != 0) writer.WriteByte((byte)cc);
            else writer.Write(cc);
        }

        /// <summary>
        /// Call this on the previous bar. The diff function must undo the writer's TimeSpan-to-int
        /// mapping, and the reads must follow the writer's field order. Example: flags 0xC0 with
        /// byte 200 give an open delta of -200, so Open32 10000 becomes 9800.
        /// </summary>
        public Bar ReadDiff(Reader reader, Func<int, TimeSpan> diff)
        {
            byte f = (byte)reader.ReadByte();
            var tt = reader.ReadPackedInt32();
            var dateTime = DateTime + diff(tt);

            int oo = (f & PackedOpenFlag) != 0 ? reader.ReadByte() : reader.ReadInt32();
            if ((f & NegativeOpenFlag) != 0) oo = -oo;
            var open32 = Open32 + oo;

            int hh = (f & PackedHighFlag) != 0 ? reader.ReadByte() : reader.ReadInt32();
            if ((f & NegativeHighFlag) != 0) hh = -hh;
            var high32 = High32 + hh;

            int ll = (f & PackedLowFlag) != 0 ? reader.ReadByte() : reader.ReadInt32();
            if ((f & NegativeLowFlag) != 0) ll = -ll;
            var low32 = Low32 + ll;

            int cc = (f & PackedCloseFlag) != 0 ? reader.ReadByte() : reader.ReadInt32();
            if ((f & NegativeCloseFlag) != 0) cc = -cc;
            var close32 = Close32 + cc;

            // The rebuilt bar takes this bar's Precision, so each bar in a diff stream shares the
            // precision of the first full bar.
            return new Bar(dateTime.ToBinary(), Precision, open32, high32, low32, close32);
        }

        #endregion

        #region Equality

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Runtime types must match exactly, so a Bar and a subclass instance are never equal,
            // even at the same time.
            if (obj.GetType() != GetType()) return false;
            return Equals((Bar)obj);
        }

        protected bool Equals(Bar other)
        {
            // Two bars with the same timestamp and different prices count as equal, in line with
            // GetHashCode.
            return DateTime64 == other.DateTime64;
        }

        public override int GetHashCode()
        {
            return DateTime64.GetHashCode();
        }

        /// <summary>
        /// Index is compared and Volume is not. DateTime equality compares ticks only, so two bars
        /// that differ only in DateTimeKind pass this check while Equals, which compares the raw
        /// DateTime64, treats them as different.
        /// </summary>
        public bool IsDeepEqualTo(Bar bar)
        {
            if (Index != bar.Index) return false;
            if (DateTime != bar.DateTime) return false;
            if (Precision != bar.Precision) return false;
            if (Open32 != bar.Open32) return false;
            if (High32 != bar.High32) return false;
            if (Low32 != bar.Low32) return false;
            if (Close32 != bar.Close32) return false;

            return true;
        }

        #endregion

        /// <summary>
        /// Orders by Low32, with ties broken by time, so two distinct bars return zero only when
        /// they share a timestamp.
        /// </summary>
        public static int CompareLows(Bar bar1, Bar bar2)
        {
            var r = bar1.Low32.CompareTo(bar2.Low32);
            return r != 0 ? r : bar1.DateTime.CompareTo(bar2.DateTime);
        }

        public static int CompareHighs(Bar bar1, Bar bar2)
        {
            var r = bar1.High32.CompareTo(bar2.High32);
            return r != 0 ? r : bar1.DateTime.CompareTo(bar2.DateTime);
        }
    }
}
