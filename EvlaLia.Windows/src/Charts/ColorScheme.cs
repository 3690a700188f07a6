/*
 * Holds the colors a chart is painted with. Each color is a public field carrying a ColorProperty
 * attribute, from the editors attribute namespace, that gives an identifier and a readable label.
 * Defaults come from Color.FromArgb: three arguments give a fully opaque color, while with four
 * arguments the first is alpha on a 0 to 255 scale. DrawingColors is the one member not stored in
 * the scheme itself; it reads and writes the shared program settings, so every scheme shows the
 * same value and changing it affects them all.
 */
using EvlaLia.Windows.Editors.Attributes;

using System.Drawing;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.IO;

namespace EvlaLia.Windows.Charts
{
	public class ColorScheme
	{
		[ColorProperty("BackgroundColor", "Background color")]
		public Color BackgroundColor = Color.FromArgb(0, 0, 0);
		[ColorProperty("CanvasBackgroundColor", "Canvas background color")]
		public Color CanvasBackgroundColor = Color.FromArgb(5, 0, 174, 219);
		[ColorProperty("CanvasBackgroundGradientColor", "Canvas background gradient color")]
		public Color CanvasBackgroundGradientColor = Color.FromArgb(25, 0, 174, 219);
		[ColorProperty("BorderColor", "Border color")]
		public Color BorderColor = Color.FromArgb(100, 255, 255, 255);
		[ColorProperty("GridColor", "Grid color")]
		public Color GridColor = Color.FromArgb(100, 119, 136, 153);
		[ColorProperty("GridTextColor", "Grid text color")]
		public Color GridTextColor = Color.FromArgb(255, 255, 255);
		[ColorProperty("BullBarColor", "Bull bar color")]
		public Color BullBarColor = Color.FromArgb(0, 255, 0);
		[ColorProperty("BearBarColor", "Bear bar color")]
		public Color BearBarColor = Color.FromArgb(0, 255, 0);
		[ColorProperty("BullCandleColor", "Bull candle color")]
		public Color BullCandleColor = Color.FromArgb(0, 0, 0);
		[ColorProperty("BearCandleColor", "Bear candle color")]
		public Color BearCandleColor = Color.FromArgb(255, 255, 255);
		[ColorProperty("LineChartColor", "Line chart color")]
		public Color LineChartColor = Color.FromArgb(0, 255, 0);
		[ColorProperty("DrawingToolColor", "Drawing tool color")]
		public Color DrawingToolColor = Color.FromArgb(88, 117, 232);
		[ColorProperty("DrawingToolTextColor", "Drawing tool text color")]
		public Color DrawingToolTextColor = Color.White;
		[ColorProperty("AskPriceIndicatorColor", "Ask price indicator color")]
		public Color AskPriceIndicatorColor = Color.FromArgb(145, 201, 255);
		[ColorProperty("BidPriceIndicatorColor", "Bid price indicator color")]
		public Color BidPriceIndicatorColor = Color.FromArgb(255, 201, 145);
		[ColorProperty("OrderOpenPriceBackColor", "Order open price background color")]
		public Color OrderOpenPriceBackColor = Color.White;
		[ColorProperty("OrderOpenPriceTextColor", "Order open price text color")]
		public Color OrderOpenPriceTextColor = Color.Black;
		[ColorProperty("OrderTargetPriceBackColor", "Order target price background color")]
		public Color OrderTargetPriceBackColor = Color.DarkGray;
		[ColorProperty("OrderTargetPriceTextColor", "Order target price text color")]
		public Color OrderTargetPriceTextColor = Color.White;
		[ColorProperty("OrderStopLossPriceBackColor", "Order stop loss price background color")]
		public Color OrderStopLossPriceBackColor = Color.Red;
		[ColorProperty("OrderStopLossPriceTextColor", "Order stop loss price text color")]
		public Color OrderStopLossPriceTextColor = Color.White;
		[ColorProperty("OrderTakeProfitPriceBackColor", "Order take profit price background color")]
		public Color OrderTakeProfitPriceBackColor = Color.Green;
		[ColorProperty("OrderTakeProfitPriceTextColor", "Order take profit price text color")]
		public Color OrderTakeProfitPriceTextColor = Color.White;
		[ColorProperty("CrossColor", "Cross color")]
		public Color CrossColor = Color.FromArgb(57, 79, 100);
		[TextProperty("DrawingColors", "Drawing Colors (leave one to avoid random selection)")]
		public string DrawingColors { get => Program.Settings.DrawingColorsText; set => Program.Settings.DrawingColorsText = value; }
	}
}
