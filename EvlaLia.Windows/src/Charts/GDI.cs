/*
 * GDI wraps one Graphics in a GDISurface and caches pens, solid brushes and gradient brushes per
 * instance, keyed by the values that define them, so repeated drawing reuses the same objects
 * until Dispose. Fonts and measured text sizes sit in static dictionaries shared by every
 * instance, and sizes are cached per font and measuring mode with 256 entries each. The predefined
 * chart pens and brushes read their colours from ChartSettings on first access and keep them from
 * then on. The highlight helpers derive lighter fill colours and darker text colours for
 * emphasised items.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using EvlaLia;
using EvlaLia.Collections;
using EvlaLia.Windows.Charts.Surfaces;
using EvlaLia.Windows.Charts.Surfaces.GDI;
using EvlaLia.Windows.Common;

namespace EvlaLia.Windows.Charts
{
	public class GDI : IDisposable
	{
		private readonly Graphics Graphics;
		private readonly ChartSettings Settings;
		public readonly ISurface Surface;

		public GDI( Graphics graphics, ChartSettings settings )
		{
			this.Graphics = graphics;
			this.Surface = new GDISurface( graphics );
			this.Settings = settings;
		}

		public static GDI Main = new GDI( null, null );		// just for loading fonts and calculating picture sizes in memory

		private static Cursor _noCursor;
		public static Cursor NoCursor
		{
			get
			{
				// The blank cursor is loaded once from Cursors/blank.cur under the static folder
				// and shared afterwards.
				return _noCursor ?? (_noCursor = Win.LoadCustomCursor( EvlaLia.Extentions.CombinePath( EvlaLia.Extentions.CombinePath( EvlaLia.Windows.Settings.StaticFolder, "Cursors" ), "blank.cur" )) );
			}
		}

		private readonly Dictionary<string, Pen> Pens = new Dictionary<string, Pen>();

		/// <summary>
		/// The key joins colour, dash style and width, so equal arguments return the same Pen
		/// instance; changing or disposing a returned pen affects every other caller that holds it.
		/// </summary>
		public Pen Pen( Color color, DashStyle style = DashStyle.Solid, float width = 1.0f )
		{
			string key = color.ToString() + " " + style.ToString() + " " + width.ToString();
			Pen Pen = Pens.GetValue( key, default( Pen ) );

			if( Pen == null )
				Pens.Add( key, Pen = new Pen( color ) { DashStyle = style, Width = width } );

			return Pen;
		}

		/// <summary>
		/// The argument order differs from the other overload: thickness comes before style here.
		/// </summary>
		public Pen Pen( Color color, int thickness, LineStyles style )
		{
			return Pen( color, StyleToDash( style ), thickness );
		}

		public static DashStyle StyleToDash( LineStyles style )
		{
			// Any LineStyles value outside these four throws NotSupportedException.
			switch( style )
			{
				case LineStyles.Solid: return DashStyle.Solid;
				case LineStyles.Dot: return DashStyle.Dot;
				case LineStyles.Dash: return DashStyle.Dash;
				case LineStyles.DashDot: return DashStyle.DashDot;
				default: throw new NotSupportedException( "Invalid style: " + style.ToString() );
			}
		}

		private readonly Dictionary<Color, SolidBrush> SolidBrushes = new Dictionary<Color, SolidBrush>();

		public SolidBrush SolidBrush( Color color )
		{
			// One brush per colour, created on first request.
			return SolidBrushes.GetValue( color, default( SolidBrush ) ) ?? (SolidBrushes[color] = new SolidBrush( color ));
		}

		private readonly Dictionary<string, LinearGradientBrush> LinearGradientBrushes = new Dictionary<string, LinearGradientBrush>();

		public LinearGradientBrush LinearGradientBrush( Point point1, Point point2, Color color1, Color color2 )
		{
			// Both points are part of the key, because the gradient depends on its geometry as
			// well as its colours.
			string key = point1.ToString() + " " + point2.ToString() + " " + color1.ToString() + " " + color2.ToString();

			return LinearGradientBrushes.GetValue( key, default( LinearGradientBrush ) ) ?? (LinearGradientBrushes[key] = new LinearGradientBrush( point1, point2, color1, color2 ));
		}

		private static readonly Dictionary<string, Font> Fonts = new Dictionary<string, Font>();

		/// <summary>
		/// Fonts are static and outlive any GDI instance; Dispose leaves them in place.
		/// </summary>
		public static Font Font( string name, float size )
		{
			string key = name + " " + size.ToString();

			return Fonts.GetValue( key, default( Font ) ) ?? (Fonts[key] = new Font( name, size ));
		}

		/// <summary>
		/// The outer key is font text plus measuring mode, and each inner cache maps text to its
		/// size.
		/// </summary>
		private static readonly Dictionary<string, CacheDictionary<string, Size>> MeasuredTexts = new Dictionary<string, CacheDictionary<string, Size>>();

		/// <summary>
		/// Typographic layout with no wrapping that also counts trailing spaces, used for the
		/// Graphics-based measurement.
		/// </summary>
		private static readonly StringFormat StringFormat = new StringFormat( StringFormat.GenericTypographic ) { Trimming = StringTrimming.None, FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap };

		/// <summary>
		/// Null or empty text returns an empty size. When countWhiteSpace is true the size comes
		/// from TextRenderer, otherwise from Graphics.MeasureString with the typographic format.
		/// The two modes can give different sizes, so they are cached under separate keys. The lock
		/// covers only finding or creating the inner cache.
		/// </summary>
		public Size MeasureString( string text, Font font, bool countWhiteSpace = false )
		{
			if( !text.HasValue() )
				return new Size();

			string key = font.ToString() + countWhiteSpace.ToString();

			CacheDictionary<string, Size> Texts;
			lock( MeasuredTexts )
			{
				Texts = MeasuredTexts.GetValue( key, default( CacheDictionary<string, Size> ) ) ?? (MeasuredTexts[key] = new CacheDictionary<string, Size>( 256 ));
			}

			Size Size;

			if( !Texts.TryGetValue( text, out Size ) )
			{
				Size = (countWhiteSpace) ? TextRenderer.MeasureText( text, font ) : Graphics.MeasureString( text, font, new SizeF(), StringFormat ).ToSize();
				Texts[text] = Size;
			}

			return Size;
		}

		/// <summary>
		/// Besides releasing this instance's pens and brushes, this also empties the static
		/// text-size cache that all instances share.
		/// </summary>
		public void Dispose()
		{
			foreach( Pen Pen in Pens.Values )
				Pen.Dispose();

			Pens.Clear();

			foreach( SolidBrush Brush in SolidBrushes.Values )
				Brush.Dispose();

			foreach( LinearGradientBrush Brush in LinearGradientBrushes.Values )
				Brush.Dispose();

			SolidBrushes.Clear();

			MeasuredTexts.Clear();
		}

		public static void Flush()
		{
			// Clears cached text sizes for every instance, under the same lock MeasureString uses.
			lock( MeasuredTexts )
			{
				MeasuredTexts.Clear();
			}
		}

		#region Predefained Chart Vars

		/// <summary>
		/// Each predefined pen or brush is built from Settings on first access and kept, so later
		/// colour changes in Settings do not reach this instance.
		/// </summary>
		public Pen BorderPen { get { return borderPen ?? (borderPen = Pen( Settings.Colors.BorderColor )); } }
		private Pen borderPen;
		public Pen GridPen { get { return gridPen ?? (gridPen = Pen( Settings.Colors.GridColor, DashStyle.Dash )); } }
		private Pen gridPen;
		public Pen DailyGridPen { get { return dailyGridPen ?? (dailyGridPen = Pen( Settings.Colors.GridColor, DashStyle.Dash, 2 )); } }
		private Pen dailyGridPen;

		public Pen BullBarPen { get { return bullBarPen ?? (bullBarPen = Pen( Settings.Colors.BullBarColor )); } }
		private Pen bullBarPen;
		/// <summary>
		/// Shadow pens use the bar colour at alpha 30, which draws them faintly.
		/// </summary>
		public Pen BullBarShadowPen { get { return bullBarShadowPen ?? (bullBarShadowPen = Pen( Color.FromArgb( 30, Settings.Colors.BullBarColor ) )); } }
		private Pen bullBarShadowPen;
		public Pen BearBarPen { get { return bearBarPen ?? (bearBarPen = Pen( Settings.Colors.BearBarColor )); } }
		private Pen bearBarPen;
		public Pen BearBarShadowPen { get { return bearBarShadowPen ?? (bearBarShadowPen = Pen( Color.FromArgb( 30, Settings.Colors.BearBarColor ) )); } }
		private Pen bearBarShadowPen;

		public Brush BullCandleBrush { get { return bullCandleBrush ?? (bullCandleBrush = SolidBrush( Settings.Colors.BullCandleColor )); } }
		private Brush bullCandleBrush;
		public Brush BearCandleBrush { get { return bearCandleBrush ?? (bearCandleBrush = SolidBrush( Settings.Colors.BearCandleColor )); } }
		private Brush bearCandleBrush;

		public Pen LineChartPen { get { return lineChartPen ?? (lineChartPen = Pen( Settings.Colors.LineChartColor )); } }
		private Pen lineChartPen;

		public Pen DrawingToolPen { get { return drawingToolPen ?? (drawingToolPen = Pen( Settings.Colors.DrawingToolColor )); } }
		private Pen drawingToolPen;
		public Pen DrawingToolSelectedPen { get { return drawingToolSelectedPen ?? (drawingToolSelectedPen = Pen( Settings.Colors.DrawingToolColor, DashStyle.Dash )); } }
		private Pen drawingToolSelectedPen;
		public Brush DrawingToolInverseBrush { get { return drawingToolInverseBrush ?? (drawingToolInverseBrush = SolidBrush( Settings.Colors.DrawingToolColor )); } }
		private Brush drawingToolInverseBrush;

		#endregion

		public void DrawText( Font font, Color color, int x, int y, string text )
		{
			Surface.DrawString( text, font, SolidBrush( color ), new Point( x, y ) );
		}

		#region Highlight methods

		/// <summary>
		/// The colour is lightened with ControlPaint.LightLight, but the original alpha is put
		/// back; Transparent stays Transparent.
		/// </summary>
		public Color HighlightColor( Color color )
		{
			if( color == Color.Transparent )
				return Color.Transparent;

			byte Alpha = color.A;
			color = ControlPaint.LightLight( color );
			color = Color.FromArgb( Alpha, color.R, color.G, color.B );

			return color;
		}

		public Color HighlightTextColor( Color color )
		{
			if( color == Color.Transparent )
				return Color.Transparent;

			// Text is darkened with ControlPaint.DarkDark.
			return ControlPaint.DarkDark( color );
		}

		public Pen HighlightedPen( Pen pen )
		{
			return Pen( HighlightColor( pen.Color ), pen.DashStyle, pen.Width );
		}

		public SolidBrush HighlightedBrush( SolidBrush brush )
		{
			return SolidBrush( HighlightColor( brush.Color ) );
		}

		public float Scale
		{
			get
			{
				// The larger of the two DPI values over 96; for example, 144 dpi gives 1.5.
				return Math.Max( Graphics.DpiX, Graphics.DpiY ) / 96f;
			}
		}

		#endregion
	}
}
