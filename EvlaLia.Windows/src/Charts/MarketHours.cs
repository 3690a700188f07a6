/*
 * Parses a text list of trading sessions and reports which sessions cover the hour of a given
 * time.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace EvlaLia.Windows.Charts
{
	public class MarketHours
	{
		public class Market
		{
			public string Name;
			public int StartHour, EndHour;
			public Color Color;
		}

		private readonly List<Market> Markets = new List<Market>();

		/// <summary>
		/// Each line must split into exactly three space-separated parts, for example "A 8-16
		/// Blue"; other lines are skipped. Start and end hours come from the parts before the first
		/// and after the last '-', and become 0 if unreadable. An unreadable colour becomes red.
		/// </summary>
		public MarketHours( string text )
		{
			foreach( string LineText in text.SplitWithoutEmptyEntries( "\n" ) )
			{
				string[] Pairs = LineText.SplitWithoutEmptyEntries( " ", System.StringSplitOptions.RemoveEmptyEntries );
				if( Pairs.Length == 3 )
					this.Markets.Add( new Market()
					{
						Name = Pairs[0],
						StartHour = Format.ToInt32( Pairs[1].SplitWithoutEmptyEntries( "-", System.StringSplitOptions.RemoveEmptyEntries ).FirstOrDefault(), 0 ),
						EndHour = Format.ToInt32( Pairs[1].SplitWithoutEmptyEntries( "-", System.StringSplitOptions.RemoveEmptyEntries ).LastOrDefault(), 0 ),
						Color = Pairs[2].ToColor( Color.Red ),
					} );
			}
		}

		/// <summary>
		/// A market is yielded when the hour of dateTime lies in its span, both ends included. A
		/// span such as 21-5 runs past midnight.
		/// </summary>
		public IEnumerable<Market> GetActiveMarkets( System.DateTime dateTime )
		{
			int Hour = dateTime.Hour;
			foreach( Market Market in Markets )
				if( Market.StartHour <= Market.EndHour ? Market.StartHour <= Hour && Hour <= Market.EndHour : Market.StartHour <= Hour || Hour <= Market.EndHour )
					yield return Market;
		}
	}
}
