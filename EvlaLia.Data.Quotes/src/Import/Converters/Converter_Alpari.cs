/*
 * Converts tick lines of the form shown in the attribute into "yyyyMMdd;HHmmssfff;bid;ask".
 * Prepare normalises each line. Detect then checks field shapes on the second line of a sample,
 * and Convert emits the line that TickCompiler parses.
 */
using System;
using System.Text;
using System.Linq;
using EvlaLia;
using EvlaLia.Data.Quotes;

namespace EvlaLia.Data.Quotes.Import.Converters
{
	[Converter("Alpari [2015-07-08 00:00:00.2778820 1.101060 1.101250]")]
	public class Converter_Alpari : Converter
	{
		public override bool Detect(string text)
		{
			// The first line is skipped and only the second line is checked; with fewer than two
			// non-empty lines the text is rejected.
			var line = text.SplitWithoutEmptyEntries('\n').Skip(1).FirstOrDefault();
			if (line == null) return false;

			line = Prepare(line);
			
			var cells = line.SplitWithoutEmptyEntries(';');
			if (cells.Length != 4) return false;
			if (cells[0].Length != 8) return false;
			if (Format.ToInt32(cells[0], 0) == 0) return false;
			// Nine characters is the shortest "HHmmss.f" form, for example "000000.2".
			if (cells[1].Length < 9) return false;
			var second = cells[1].SplitWithoutEmptyEntries('.');
			if (second.Length != 2) return false;
			if (!Format.IsInt32(second[0])) return false;
			if (!Format.IsInt32(second[1])) return false;
			if (!cells[2].Contains(".")) return false;
			if (Format.ToDouble(cells[2], 0d) <= 0) return false;
			if (!cells[3].Contains(".")) return false;
			if (Format.ToDouble(cells[3], 0d) <= 0) return false;

			return true;
		}

		public override string Convert(string line)
		{
			line = Prepare(line);

			var cells = line.SplitWithoutEmptyEntries(';');
			if (cells.Length != 4) return null;
			if (cells[0].Length != 8) return null;
			if (cells[1].Length < 9) return null;
			var second = cells[1].SplitWithoutEmptyEntries('.');
			if (second.Length != 2) return null;

			// "20150708;000000.2778820;1.101060;1.101250" gives
			// "20150708;000000000;1.101060;1.101250": the fractional seconds are dropped and "000"
			// fills the millisecond digits.
			return cells[0] + ";" + second[0] + "000;" + cells[2] + ";" + cells[3];
		}

		/// <summary>
		/// Drops '-' and ':' and turns each run of tab, space or comma into a single ';'.
		/// "2015-07-08 00:00:00.2778820 1.101060" becomes "20150708;000000.2778820;1.101060".
		/// </summary>
		private static string Prepare(string line)
		{
			var sb = new StringBuilder();
			var wasDelimeter = false;
			foreach(var c in line)
			{
				switch(c)
				{
					case '-':
					case ':': 
						continue;
					case '\t':
					case ' ':
					case ',':
						if (!wasDelimeter) sb.Append(';');
						wasDelimeter = true;
						continue;
					default: 
						sb.Append(c); 
						wasDelimeter = false;
						continue;
				}
			}
			return sb.ToString();
		}
	}
}
