/*
 * Base class for items drawn on a MultiChart. Subclasses must implement Draw, and may override the
 * mouse handlers (which return a cursor, null by default) and HitTest (false by default). It also
 * turns parallel date and value arrays into point lists, leaving out NA entries, and computes a
 * single price from a bar for a chosen source. Serialize and Deserialize pass the object's
 * settings as text through ObjectProperties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Data.Quotes.Bars;

namespace EvlaLia.Windows.Charts
{
	public abstract class ChartObject
	{
		/// <summary>
		/// Marker for "no value". It is the most negative finite double, and the helpers below
		/// compare values against it exactly.
		/// </summary>
		protected const double NA = -double.MaxValue;

		public abstract void Draw(MultiChart multiChart, GDI gdi);
		public virtual Cursor OnMouseMove(MultiChart multiChart) { return null; }
		public virtual Cursor OnMouseDown(MultiChart multiChart) { return null; }
		public virtual Cursor OnMouseUp(MultiChart multiChart) { return null; }
		public virtual Cursor OnMouseDoubleClick(MultiChart multiChart) { return null; }
		public virtual bool HitTest(MultiChart multiChart) { return false; }

		/// <summary>
		/// The object's settings as text, as ObjectProperties writes them; Deserialize reads them back.
		/// </summary>
		public string Serialize() { return EvlaLia.Reflection.ObjectProperties.Serialize(this); }
		public void Deserialize(string text) { EvlaLia.Reflection.ObjectProperties.Deserialize(this, text); }

		protected KeyValuePair<DateTime, double>[] ToPoints(DateTime[] dateTimes, double[] values)
		{
			// Dates and values pair up by index, so lengths that differ are rejected before any
			// point is built.
			if (dateTimes.Length != values.Length)
			{
				throw new IndexOutOfRangeException("Non-equal array sizes");
			}

			var points = new List<KeyValuePair<DateTime, double>>();
			for (var i = 0; i < dateTimes.Length; i++)
			{
				var value = values[i];
				// Keeps only values strictly between NA and double.MaxValue. NA itself, either
				// infinity and NaN (which fails every comparison) are skipped, so 1.25 is kept
				// while -double.MaxValue is dropped.
				if (!(value != NA && value > NA && value < double.MaxValue))
				{
					continue;
				}

				try
				{
					points.Add(new KeyValuePair<DateTime, double>(dateTimes[i], value));
				}
				catch
				{
				}
			}

			return points.ToArray();
		}

		[Obfuscation(Exclude = true, ApplyToMembers = true)]
		public enum Sources
		{
			Close,
			Open,
			High,
			Low,
			MedianPrice,
			TypicalPrice,
			WeightedClose,
		}

		public static double GetPriceFromSource(Bar bar, Sources source)
		{
			switch (source)
			{
				case Sources.Close:
					return bar.Close;
				case Sources.Open:
					return bar.Open;
				case Sources.High:
					return bar.High;
				case Sources.Low:
					return bar.Low;
				case Sources.MedianPrice:
					return (bar.High + bar.Low) / 2.0;
				case Sources.TypicalPrice:
					return (bar.High + bar.Low + bar.Close) / 3.0;
				case Sources.WeightedClose:
					// Close is counted twice: with High 12, Low 8 and Close 11 the result is
					// (12+8+11+11)/4 = 10.5.
					return (bar.High + bar.Low + bar.Close + bar.Close) / 4.0;
				default:
					throw new NotSupportedException("Unsupported price source type: " + source);
			}
		}

		protected KeyValuePair<DateTime, double>[] ShiftPoints(MultiChart multiChart, DateTime[] dateTimes, double[] values, int shift)
		{
			if (dateTimes.Length != values.Length)
			{
				throw new IndexOutOfRangeException("Non-equal array sizes");
			}

			var points = new List<KeyValuePair<DateTime, double>>();
			// A positive shift extends the time axis with future timestamps from the chart and
			// resizes values to the same length. The appended tail is filled with NA, so 10 dates
			// with 3 future times become 13 entries whose last 3 values are NA.
			if (shift > 0)
			{
				dateTimes = dateTimes.Select(x => x).Concat(multiChart.GetFutureDateTimes(shift)).ToArray();

				var size = dateTimes.Length - values.Length;
				Array.Resize(ref values, dateTimes.Length);
				for (var index = 0; index < size; index++)
				{
					values[values.Length - index - 1] = NA;
				}
			}

			// NA is passed to Shift as the filler value, so any entries it fills that way are
			// dropped by the loop below.
			values = values.Shift(shift, NA);

			for (var i = 0; i < dateTimes.Length; i++)
			{
				// Unlike ToPoints, only exact NA is excluded here; infinities and NaN are kept.
				if (values[i] != NA)
				{
					points.Add(new KeyValuePair<DateTime, double>(dateTimes[i], values[i]));
				}
			}

			return points.ToArray();
		}
	}
}
