/*
 * Indicator that shows its free-text Type as its name, requires 100 bars and yields no primitives
 * to draw.
 */
using System;
using System.Collections.Generic;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.Indicators.Experimental
{
	[Indicator("Experimental")]
	public class Indicator_Experimental : Indicator
	{
		[StringProperty("Type", "Type")]
		public string Type;

		public override int MinBarCount { get { return 100;} }

		public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
		{
			yield break;
		}

		public override string ToString()
		{
			return Type;
		}
	}
}
