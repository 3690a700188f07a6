/*
 * Chart is one pane inside a MultiChart: it keeps its own vertical value range and maps values to
 * pixel rows, while time-to-X mapping, settings, simulation and timeframe all come from the owning
 * MultiChart, which must be assigned before those are used. Preparing, drawing, updating and
 * magnet snapping are passed on to the ChartType, which is created lazily as a candlestick type if
 * none was set. A value becomes a local Y through MaxValue and ValueAspectRatio, and a local Y
 * becomes a screen Y by adding Rect.Top. Save writes name, height, property text, indicators, then
 * experts, and Load reads them back in that same order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using EvlaLia.Collections;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations;
using EvlaLia.Reflection;
using EvlaLia.Streams.Readers;
using EvlaLia.Streams.Writers;
using EvlaLia.Windows.Charts.Data;
using EvlaLia.Windows.Charts.Experts;
using EvlaLia.Windows.Charts.Helpers;
using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Windows.Charts.Types;

namespace EvlaLia.Windows.Charts
{
	public class Chart : IDisposable
	{
		/// <summary>
		/// Owning container; the coordinate, settings and removal members dereference it.
		/// </summary>
		public MultiChart MultiChart;
		public ThreadSafeList<Helper> Helpers = new ThreadSafeList<Helper>();
		public Rectangle Rect;
		private ChartType _chartType;
		public double? FixedMinimum, FixedMaximum;
		/// <summary>
		/// Visible value range; MaxValue maps to local Y 0, and lower values map further down.
		/// </summary>
		public double MinValue, MaxValue;
		/// <summary>
		/// Pixels per unit of value; it scales every value-to-Y conversion.
		/// </summary>
		public double ValueAspectRatio;
		/// <summary>
		/// Number of decimal digits used for rounding and formatting; 0 turns rounding off and
		/// switches to short raw text.
		/// </summary>
		public byte Precision;
		public int VerticalScroll;
		public double VerticalZoom = 1.0;
		public ThreadSafeList<Indicator> Indicators = new ThreadSafeList<Indicator>();
		public ThreadSafeList<Expert> Experts = new ThreadSafeList<Expert>();

		public double[] Levels = new double[0];
		public Color LevelsLineColor = Color.Silver, LevelsTextColor = Color.Black;
		public LineStyles LevelsStyle = LineStyles.Dash;
		public int LevelsThickness = 1;

		public Chart()
		{
			// Every chart starts with a vertical zoom helper already attached.
			this.Add( new Helper_VerticalZoom() { Chart = this } );
		}

		public ChartType Type
		{
			// On first read with no type set, a candlestick type is created and bound to this
			// chart.
			get { return _chartType ?? (_chartType = new ChartType_Bars_Candlestick() { Chart = this }); }
			// The assigned type is re-pointed at this chart; assigning null makes the next read
			// create a fresh candlestick type.
			set { _chartType = value; if( _chartType != null ) _chartType.Chart = this; }
		}

		public ChartSettings Settings { get { return this.MultiChart.Settings; } }
		public Simulation Simulation { get { return this.MultiChart.Simulation; } }
		public Timeframe Timeframe { get { return this.MultiChart.Timeframe; } }

		public int ScreenToY( int screen ) { return screen - this.Rect.Top; }
		public int YToScreen( int Y ) { return Y + this.Rect.Top; }
		public Point ScreenToClient( Point point ) { return new Point( MultiChart.ScreenToX( point.X ), ScreenToY( point.Y ) ); }
		/// <summary>
		/// Example: MaxValue 1.2, ValueAspectRatio 1000 and value 1.1 give (1.2 - 1.1) * 1000 =
		/// 100. Any exception yields 0.
		/// </summary>
		public int ValueToY( double value ) { try { return (int)( (this.MaxValue - value) * this.ValueAspectRatio ); } catch { return 0; } }
		/// <summary>
		/// Inverse of ValueToY, rounded to Precision. A ratio of zero returns 0 instead of
		/// dividing. Example: Y 100 with the numbers above gives 1.2 - 100 / 1000 = 1.1.
		/// </summary>
		public double YToValue( int Y ) { if( this.ValueAspectRatio == 0.0 ) return 0.0; try { return this.RoundValue( this.MaxValue - Y / this.ValueAspectRatio ); } catch { return 0.0; } }

		/// <summary>
		/// The value round-trips through Price's integer form at this precision, which snaps it to
		/// that many decimals.
		/// </summary>
		public double RoundValue( double value )
		{
			if( Precision == 0 )
				return value;
			return (double)Price.ToDouble( Price.ToInt64( value, this.Precision ), this.Precision );
		}

		/// <summary>
		/// The edges are excluded, so a point on the border line is not a hit.
		/// </summary>
		public bool HitTest( Point point )
		{
			if( point.X <= Rect.Left )
				return false;
			if( point.X >= Rect.Right )
				return false;
			if( point.Y <= Rect.Top )
				return false;
			if( point.Y >= Rect.Bottom )
				return false;

			return true;
		}

		/// <summary>
		/// With Precision 4 the format becomes "0.0000", so 1.23456 prints as "1.2346"; with
		/// Precision 0 the default text is passed through MaxSubstring(0, 6).
		/// </summary>
		public string ValueToString( double value )
		{
			if( this.Precision == 0 )
				return value.ToString().MaxSubstring( 0, 6 );

			string Format = "0.";
			for( int i = 0; i < this.Precision; i++ )
				Format += "0";

			return value.ToString( Format );
		}

		/// <summary>
		/// Outside indicator charts, a difference is scaled by 10^Precision and truncated: 0.00123
		/// with Precision 5 gives 123 pps.
		/// </summary>
		public string ValueDiffToString( double value )
		{
			if( this.Type is ChartType_Indicators )
				return value.ToString().MaxSubstring( 0, 6 );
			else
			{
				int power = (int)Math.Pow( 10, this.Precision );
				return ( (int)( value * power ) ).ToString() + " pps";
			}
		}

		#region Common Drawings

		public IEnumerable<Point> ToScreenPoints( IEnumerable<KeyValuePair<DateTime, double>> points )
		{
			foreach( KeyValuePair<DateTime, double> point in points )
				yield return new Point( MultiChart.DateTimeToX( point.Key ), ValueToY( point.Value ) );
		}

		public Point GetPoint( DateTime dateTime, double price )
		{
			return new Point( MultiChart.DateTimeToX( dateTime ), ValueToY( price ) );
		}

		/// <summary>
		/// A y of int.MinValue marks a missing point, and nothing is drawn. The segment is clipped
		/// to MultiChart.Rect and skipped when nothing of it remains.
		/// </summary>
		public void DrawLine( GDI gdi, Pen pen, int x1, int y1, int x2, int y2 )
		{
			if( y1 == int.MinValue || y2 == int.MinValue )
				return;

			Line line = new Line() { Point1 = new PointF( MultiChart.XToScreen( x1 ), YToScreen( y1 ) ), Point2 = new PointF( MultiChart.XToScreen( x2 ), YToScreen( y2 ) ) };

			if( !line.Clip( MultiChart.Rect ) )
				return;

			gdi.Surface.DrawLine( pen, (int)line.Point1.X, (int)line.Point1.Y, (int)line.Point2.X, (int)line.Point2.Y );
		}

		/// <summary>
		/// Anti-aliasing is switched on only for this line and then turned off again; unlike
		/// DrawLine, there is no clipping.
		/// </summary>
		public void DrawSmoothLine( GDI gdi, Pen pen, int x1, int y1, int x2, int y2 )
		{
			gdi.Surface.AntiAlias = true;
			gdi.Surface.DrawLine( pen, MultiChart.XToScreen( x1 ), YToScreen( y1 ), MultiChart.XToScreen( x2 ), YToScreen( y2 ) );
			gdi.Surface.AntiAlias = false;
		}

		public void DrawEllipse( GDI gdi, Pen pen, int x1, int y1, int x2, int y2 )
		{
			gdi.Surface.AntiAlias = true;
			// Only the top-left corner is converted to screen; width and height are the plain
			// local differences.
			gdi.Surface.DrawEllipse( pen, new Rectangle( MultiChart.XToScreen( x1 ), YToScreen( y1 ), x2 - x1, y2 - y1 ) );
			gdi.Surface.AntiAlias = false;
		}

		public void DrawRectangle( GDI gdi, Pen pen, int x1, int y1, int x2, int y2 )
		{
			gdi.Surface.DrawRectangle( pen, new Rectangle( MultiChart.XToScreen( x1 ), YToScreen( y1 ), MultiChart.XToScreen( x2 ) - MultiChart.XToScreen( x1 ), YToScreen( y2 ) - YToScreen( y1 ) ) );
		}

		public void DrawRectangle( GDI gdi, Pen pen, Rectangle rectangle )
		{
			gdi.Surface.DrawRectangle( pen, RectangleToScreen( rectangle ) );
		}

		public Rectangle RectangleToScreen( Rectangle rectangle )
		{
			// Only the position is moved to screen space; the size is kept.
			return new Rectangle( MultiChart.XToScreen( rectangle.Left ), YToScreen( rectangle.Top ), rectangle.Width, rectangle.Height );
		}

		public void FillRectangle( GDI gdi, Brush brush, int x1, int y1, int x2, int y2 )
		{
			// The + 1 makes both end rows and columns filled, so x1 = x2 still paints one pixel.
			gdi.Surface.FillRectangle( brush, new Rectangle( MultiChart.XToScreen( x1 ), YToScreen( y1 ), MultiChart.XToScreen( x2 ) - MultiChart.XToScreen( x1 ) + 1, YToScreen( y2 ) - YToScreen( y1 ) + 1 ) );
		}

		public void FillRectangle( GDI gdi, Brush brush, Rectangle rectangle )
		{
			gdi.Surface.FillRectangle( brush, RectangleToScreen( rectangle ) );
		}

		#endregion

		public virtual void PrepareDraw()
		{
			this.Type.PrepareDraw();
		}

		public virtual void Draw( GDI gdi )
		{
			this.Type.Draw( gdi );
		}

		/// <summary>
		/// The step aims at about 50 pixels per line. With a nonzero Precision, both the step and
		/// MinValue go through Price.ToInt32Safe and are cut to a multiple of 10 by integer
		/// division. MinValue is then raised by the step scaled by range over pane height (exactly
		/// one step when those two spans are equal), and this changes the MinValue field itself. A
		/// zero step draws nothing. The first loop draws short ticks just right of the plot; the
		/// second draws optional grid lines and value labels centred on each line.
		/// </summary>
		public void DrawHorizontalGrid( GDI gdi )
		{
			double GridStep = 50.0 / this.ValueAspectRatio;
			if( this.Precision > 0 )
			{
				GridStep = Price.ToDouble( Price.ToInt32Safe( GridStep, this.Precision ) / 10 * 10, this.Precision );

				int MinValueInt32 = Price.ToInt32Safe( this.MinValue, this.Precision ) / 10 * 10;
				this.MinValue = Price.ToDouble( MinValueInt32, this.Precision );
			}

			if( GridStep == 0.0 )
				return;

			double Height = Rect.Height / this.ValueAspectRatio;
			this.MinValue += GridStep * (this.MaxValue - this.MinValue) / Height;

			for( double value = this.MinValue; value < this.MaxValue; value += GridStep )
				DrawLine( gdi, gdi.BorderPen, Rect.Width, ValueToY( value ), Rect.Width + 2, ValueToY( value ) );

			for( double value = this.MinValue; value < this.MaxValue; value += GridStep )
			{
				if( this.MultiChart.Settings.ShowGrid )
					DrawLine( gdi, gdi.GridPen, 1, ValueToY( value ), Rect.Width - 2, ValueToY( value ) );

				string ValueText = ValueToString( value );
				DrawText( gdi, Settings.ChartFont, Settings.Colors.GridTextColor, Rect.Right + 5, ValueToY( value ) - (gdi.MeasureString( ValueText, Settings.ChartFont ).Height / 2) - 1, ValueText );
			}
		}

		public void DrawText( GDI gdi, Font font, Color color, int x, int y, string text )
		{
			// x and y are relative to Rect, so 0,0 is the pane's top-left corner.
			gdi.Surface.DrawString( text, font, gdi.SolidBrush( color ), new Point( Rect.X + x, Rect.Y + y ) );
		}

		public Rectangle ClipRect
		{
			get
			{
				// The rectangle is inset by one pixel at the top and left, so clipped drawing
				// leaves the border line alone.
				return new Rectangle( Rect.Left + 1, Rect.Top + 1, Rect.Width - 1, Rect.Height - 1 );
			}
		}

		public void SetClipRect( GDI gdi )
		{
			// Pair with ResetClipRect, which clears any clip on the surface, not only this one.
			gdi.Surface.SetClip( ClipRect );
		}

		public void ResetClipRect( GDI gdi )
		{
			gdi.Surface.ResetClip();
		}

		public void Add( Helper helper )
		{
			Helpers.Add( helper );
		}

		public void Add( Indicator indicator )
		{
			this.Indicators.Add( indicator );
		}

		/// <summary>
		/// A pane of indicator type removes itself from the MultiChart once its last indicator is
		/// gone.
		/// </summary>
		public virtual void Remove( Indicator indicator )
		{
			this.Indicators.Remove( indicator );

			// If this is ChartDialogs.IndicatorChart
			if( this.Type is ChartType_Indicators && this.Indicators.Count == 0 )
			{
				this.MultiChart.Charts.Remove( this );
			}
		}

		public void Add( Expert expert )
		{
			this.Experts.Add( expert );
		}

		/// <summary>
		/// Only the expert count is checked here, so an indicator-type pane holding indicators but
		/// no experts is still removed.
		/// </summary>
		public virtual void Remove( Expert expert )
		{
			this.Experts.Remove( expert );

			// If this is ChartDialogs.IndicatorChart
			if( this.Type is ChartType_Indicators && this.Experts.Count == 0 )
			{
				this.MultiChart.Charts.Remove( this );
			}
		}

		public Pen LevelsPen( GDI gdi )
		{
			return gdi.Pen( this.LevelsLineColor, GDI.StyleToDash( this.LevelsStyle ), this.LevelsThickness );
		}

		public IndicatorChartProperties Properties
		{
			// A new wrapper is built on each read.
			get { return new IndicatorChartProperties( this ); }
		}

		private string _name;

		public virtual string Name
		{
			// The type's default name is shown when none was set. Save writes the raw _name, so a
			// default name is not stored.
			get { return _name.DefaultValue( Type.DefaultChartName ); }
			set { _name = value; }
		}

		public void Save( Writer writer )
		{
			writer.Write( 2 );		// version
			writer.Write( _name );
			writer.Write( this.Rect.Height );
			writer.Write( new ObjectProperties( Properties ).Text );

			writer.Write( this.Indicators.Count );
			foreach( Indicator Indicator in this.Indicators )
			{
				writer.Write( Indicator.Factory.GetName( Indicator ) );
				writer.Write( new ObjectProperties( Indicator ).Text );
			}

			writer.Write( this.Experts.Count );
			foreach( Expert Expert in this.Experts )
			{
				writer.Write( Expert.Factory.GetName( Expert ) );
				writer.Write( new ObjectProperties( Expert ).Text );
			}
		}

		/// <summary>
		/// Versions 1 and 2 are accepted, and only version 2 has the expert section. Only the
		/// height is restored; the width is a placeholder of 100. For each entry whose name the
		/// factory cannot create, its settings string is still read so the stream stays aligned.
		/// Loaded items get Settings first, then Reload, then are added.
		/// </summary>
		public void Load( Reader reader )
		{
			int Version = reader.ReadInt32();
			if( Version != 1 && Version != 2 )
				throw new NotSupportedException( "Invalid chart state version: " + Version.ToString() );

			this._name = reader.ReadString();

			int Height = reader.ReadInt32();
			Rect = new Rectangle( 0, 0, 100, Height );

			string State = reader.ReadString();
			new ObjectProperties( Properties ).Text = State;

			int IndicatorCount = reader.ReadInt32();
			for( int i = 0; i < IndicatorCount; i++ )
			{
				Indicator Indicator = Indicator.Factory.CreateInstance( reader.ReadString() );
				if( Indicator != null )
				{
					Indicator.Settings = reader.ReadString();

					Indicator.Reload();

					this.Add( Indicator );
				}
				else
				{
					reader.ReadString();		// read settings too even if could not load indicator
				}
			}

			if( Version > 1 )
			{
				int ExpertCount = reader.ReadInt32();
				for( int i = 0; i < ExpertCount; i++ )
				{
					Expert Expert = Expert.Factory.CreateInstance( reader.ReadString() );
					if( Expert != null )
					{
						Expert.Settings = reader.ReadString();

						Expert.Reload();

						this.Add( Expert );
					}
					else
					{
						reader.ReadString();		// read settings too even if could not load expert
					}
				}
			}
		}

		// Version 0 support needed in order to open Serializable Chart State format which were saved previously
		public void OldLoad( Reader reader )
		{
			// This older format has no version or name. Indicators get their settings through
			// ObjectProperties instead of Settings and Reload, and there is no expert section.
			int Height = reader.ReadInt32();
			Rect = new Rectangle( 0, 0, 100, Height );

			string State = reader.ReadString();
			new ObjectProperties( this.Properties ).Text = State;

			int IndicatorCount = reader.ReadInt32();
			for( int i = 0; i < IndicatorCount; i++ )
			{
				Indicator Indicator = Indicator.Factory.CreateInstance( reader.ReadString() );
				if( Indicator != null )
				{
					string IndicatorSettings = reader.ReadString();
					new ObjectProperties( Indicator ).Text = IndicatorSettings;

					new ObjectProperties( Indicator ).Text = IndicatorSettings;
					this.Add( Indicator );
				}
				else
				{
					reader.ReadString();		// read settings too even if could not load indicator
				}
			}
		}

		public double MagnetPrice( Point point )
		{
			return this.Type.MagnetPrice( point );
		}

		/// <summary>
		/// Only indicators are disposed; helpers and experts are left as they are.
		/// </summary>
		public void Dispose()
		{
			foreach( Indicator Indicator in this.Indicators )
				Indicator.Dispose();
		}

		public void Update()
		{
			this.Type.Update();
		}
	}
}
