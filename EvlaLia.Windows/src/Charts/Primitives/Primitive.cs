/*
 * Base for chart drawing elements: each holds its owning Chart, the draw flags Clipped,
 * Highlighted, AntiAlias and Transparency, and a running MinValue, MaxValue and CurrentValue that
 * the MinMax helpers update as data points are read. Subclasses implement Draw and wrap their GDI
 * calls in the disposable scopes returned by Clipping, AntiAliasing and Transparent, which change
 * surface or pen state when created and undo it on Dispose, so they belong in using blocks. The
 * Highlight helpers swap pens, brushes and colours through GDI only when Highlighted is set, and
 * both HitTest overloads default to false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using EvlaLia.Windows.Charts.Data;

namespace EvlaLia.Windows.Charts.Primitives
{
	public abstract class Primitive
	{
		public readonly Chart Chart;
		public int LayerID;
		public double? CurrentValue;

		/// <summary>
		/// Starts inverted so the first recorded value sets both bounds; if no value is ever
		/// recorded, MinValue stays above MaxValue.
		/// </summary>
		public double MinValue = Double.MaxValue;
		public double MaxValue = Double.MinValue;
		/// <summary>
		/// Sentinel for a missing point, which the MinMax helpers skip and which Bars and Arrows
		/// filter out.
		/// </summary>
		public const Double EmptyValue = int.MinValue;

		public bool Clipped;
		public bool Highlighted;
		public bool AntiAlias;
		public int Transparency;

		protected Primitive(Chart chart)
		{
			this.Chart = chart;
		}

		public MultiChart MultiChart { get { return Chart.MultiChart; } }
		protected ChartSettings Settings { get { return MultiChart.Settings; } }

		/// <summary>
		/// Square of side 2×sensitivity centred on target. Rectangle.Contains includes the left and
		/// top edges and excludes the right and bottom, so with sensitivity 4 and target (10,10) an
		/// x from 6 to 13 hits.
		/// </summary>
		protected bool PointHitTest(Point target, Point point)
		{
			var sensitivity = MultiChart.ScaledMouseSensitivity;
			return new Rectangle(target.X - sensitivity, target.Y - sensitivity, sensitivity * 2, sensitivity * 2).Contains(point);
		}

		public virtual bool HitTest(Point point)
		{
			return false;
		}
		public virtual bool HitTest(Rectangle rectangle)
		{
			return false;
		}
		/// <summary>
		/// Lazy: the bounds change only while the result is enumerated. Only items from index
		/// Bars.Length - PointCount - 1 onward feed MinMax, so 500 bars with PointCount 100 start
		/// at index 399; earlier items pass through unchanged.
		/// </summary>
		protected IEnumerable<KeyValuePair<DateTime, double>> MinMax(IEnumerable<KeyValuePair<DateTime, double>> points)
		{
			var index = 0;
			foreach (var point in points)
			{
				if (index++ >= MultiChart.Bars.Length - MultiChart.PointCount - 1)
					yield return MinMax(point);
				else
					yield return point;
			}
		}
		protected KeyValuePair<DateTime, double> MinMax(KeyValuePair<DateTime, double> point)
		{
			if (point.Value != Primitive.EmptyValue)
			{
				if (MinValue > point.Value)
					MinValue = point.Value;
				if (MaxValue < point.Value)
					MaxValue = point.Value;
				this.CurrentValue = point.Value;
			}
			return point;
		}
		protected double MinMax(double value)
		{
			if (value != Primitive.EmptyValue)
			{
				if (MinValue > value)
					MinValue = value;
				if (MaxValue < value)
					MaxValue = value;
				this.CurrentValue = value;
			}
			return value;
		}

		protected Clipper Clipping(GDI gdi)
		{
			return new Clipper(Clipped ? Chart : null, gdi);
		}

		protected Pen Highlight(GDI gdi, Pen pen)
		{
			return !Highlighted ? pen : gdi.HighlightedPen(pen);
		}
		protected SolidBrush Highlight(GDI gdi, SolidBrush brush)
		{
			return !Highlighted ? brush : gdi.HighlightedBrush(brush);
		}
		protected Color Highlight(GDI gdi, Color color)
		{
			return !Highlighted ? color : gdi.HighlightColor(color);
		}
		protected Color HighlightText(GDI gdi, Color color)
		{
			return !Highlighted ? color : gdi.HighlightTextColor(color);
		}
		/// <summary>
		/// With antiAliased false the scope does nothing. Otherwise anti-aliasing is turned on only
		/// when AntiAlias is set, and Dispose sets the surface flag to false.
		/// </summary>
		protected IDisposable AntiAliasing(GDI gdi, bool antiAliased = true)
		{
			if (!antiAliased)
				return new FakeAntiAliaser();
			return new AntiAliaser(AntiAlias ? Chart : null, gdi);
		}
		/// <summary>
		/// Keeps the RGB channels and sets alpha to 80 of 255; Transparent stays Transparent.
		/// </summary>
		public Color SemiTransparentFill(Color color)
		{
			if (color == Color.Transparent)
				return Color.Transparent;
			return Color.FromArgb(80, color.R, color.G, color.B);
		}

		/// <summary>
		/// Zero transparency gives a scope that does nothing; otherwise the pen colour changes
		/// until Dispose restores the saved colour.
		/// </summary>
		protected Transparenter Transparent(Pen pen)
		{
			if (Transparency == 0)
				return new Transparenter();

			return new PenTransparenter(pen, Transparency);
		}

		protected class Clipper : IDisposable
		{
			readonly Chart Chart;
			readonly GDI GDI;
			public Clipper(Chart chart, GDI gdi)
			{
				this.Chart = chart;
				this.GDI = gdi;
				if (chart != null)
					chart.SetClipRect(gdi);
			}

			#region IDisposable Members

			public void Dispose()
			{
				Chart?.ResetClipRect(GDI);
			}

			#endregion
		}
		private class FakeAntiAliaser : IDisposable
		{
			#region IDisposable Members

			public void Dispose()
			{
			}

			#endregion
		}
		private class AntiAliaser : IDisposable
		{
			readonly Chart Chart;
			readonly GDI GDI;
			public AntiAliaser(Chart chart, GDI gdi)
			{
				this.Chart = chart;
				this.GDI = gdi;
				if (Chart != null)
					gdi.Surface.AntiAlias = true;
			}

			#region IDisposable Members

			public void Dispose()
			{
				if (Chart != null)
					GDI.Surface.AntiAlias = false;
			}

			#endregion
		}
		protected class Transparenter : IDisposable
		{
			public virtual void Dispose()
			{
			}
		}
		protected class PenTransparenter : Transparenter
		{
			private readonly Color OldColor;
			private readonly Pen Pen;

			public PenTransparenter(Pen pen, int transparency)
			{
				Pen = pen;
				OldColor = Pen.Color;
				// Alpha becomes 255 - transparency, since the *255/255 cancels; Color.FromArgb
				// throws for an alpha outside 0..255.
				Pen.Color = Pen.Color == Color.Transparent ? Color.Transparent : Color.FromArgb(255 - transparency * 255 / 255, OldColor.R, OldColor.G, OldColor.B);
			}

			public override void Dispose()
			{
				Pen.Color = OldColor;
				base.Dispose();
			}
		}

		protected void Swap<T>(ref T lhs, ref T rhs)
		{
			var temp = lhs;
			lhs = rhs;
			rhs = temp;
		}
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		public abstract void Draw(GDI gdi);
	}
}
