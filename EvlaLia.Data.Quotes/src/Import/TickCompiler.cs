/*
 * Parses a single "yyyyMMdd;HHmmssfff;bid;ask" line, as produced by the converters, into a Tick,
 * returning null on any malformed part. A -1 index from any helper ends parsing.
 */
using System;
using System.Linq;
using EvlaLia.Strings;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Ticks;

namespace EvlaLia.Data.Quotes.Import
{
	public class TickCompiler : Compiler
	{
		public TickCompiler(string source) : base(source)
		{
		}

		public Tick Compile()
		{
			var index = 0;

			//DateTime
			string date;
			index = GetStringUntil(index, ';', out date);
			if (index == -1) return null;
			if (date.Length != 8) return null;
			var datei = Format.ToInt32(date, 0);
			if (datei == 0) return null;

			index = TakeChar(index, ';');
			if (index == -1) return null;

			string time;
			index = GetStringUntil(index, ';', out time);
			if (index == -1) return null;
			var timei = Format.ToInt32(time, 0);

			DateTime dateTime;
			// The time is decoded from its digits: "143015250" gives 14 hours, 1430 % 100 = 30
			// minutes, 143015 % 100 = 15 seconds and 250 milliseconds. Out-of-range parts make
			// DateTime throw, which returns null.
			try { dateTime = new DateTime(datei / 10000, (datei / 100) % 100, datei % 100, timei / 10000000, (timei / 100000) % 100, (timei / 1000) % 100, timei % 1000); }
			catch (ArgumentOutOfRangeException) { return null; }

			index = TakeChar(index, ';');
			if (index == -1) return null;

			//Bid
			string bidi;
			index = GetStringUntil(index, '.', out bidi);
			if (index == -1) return null;
			index = TakeChar(index, '.');
			if (index == -1) return null;

			string bidf;
			index = GetStringUntil(index, ';', out bidf);
			if (index == -1) return null;
			// Trailing zeros are trimmed, so "101060" becomes "10106" with precision 5, and an
			// all-zero fraction gives precision 0.
			var bidPrecision = (byte)bidf.Length;
			while (bidPrecision > 0 && bidf[bidPrecision - 1] == '0') bidPrecision--;
			if (bidf.Length != bidPrecision)
				bidf = bidf.Substring(0, bidPrecision);

			index = TakeChar(index, ';');
			if (index == -1) return null;

			//Ask
			string aski;
			index = GetStringUntil(index, '.', out aski);
			if (index == -1) return null;
			index = TakeChar(index, '.');
			if (index == -1) return null;

			string askf;
			index = GetStringUntilEnd(index, out askf);
			if (index == -1) return null;
			var askPrecision = (byte)askf.Length;
			while (askPrecision > 0 && askf[askPrecision - 1] == '0') askPrecision--;
			if (askf.Length != askPrecision)
				askf = askf.Substring(0, askPrecision);

			// Both prices use the larger precision. With bid "1.10100" at precision 3 and ask
			// "1.101250" at precision 5, both integer parts and fractions are brought to precision
			// 5.
			var precision = Math.Max(bidPrecision, askPrecision);
			if (precision >= 10) return null;

			var bid32 = Price.ToPrecision(Format.ToInt32(bidi, 0), 0, precision) + Price.ToPrecision(Format.ToInt32(bidf, 0), bidPrecision, precision);
			if (bid32 <= 0) return null;
			var ask32 = Price.ToPrecision(Format.ToInt32(aski, 0), 0, precision) + Price.ToPrecision(Format.ToInt32(askf, 0), askPrecision, precision);
			if (ask32 <= 0) return null;

			// Reversed prices are swapped so that Bid32 never exceeds Ask32.
			if (bid32 > ask32)
			{
				var tmp = bid32;
				bid32 = ask32;
				ask32 = tmp;
			}

			return new Tick
				{
					DateTime = dateTime,
					Precision = precision,
					Bid32 = bid32,
					Ask32 = ask32
				};
		}
	}
}
