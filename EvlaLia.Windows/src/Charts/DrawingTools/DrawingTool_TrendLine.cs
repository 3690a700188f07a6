/*
 * Implements a two-anchor line on a named chart of a MultiChart; each end is either a segment end
 * or extended as a ray. Drawing takes two clicks: the first fixes anchor 1 and the hovered chart,
 * and the second fixes anchor 2, adds the tool to the chart and saves it. In between, the active
 * anchor follows the mouse with magnet-snapped prices. A saved line is selected by a click on it.
 * A press on an end or the middle then creates a TrendLineMover, which shifts anchors relative to
 * a snapshot taken at the press until release.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.DrawingTools
{
	[DrawingTool("Trend Line")]
	public class DrawingTool_TrendLine : DrawingTool<DrawingTool_TrendLine.CurrentContext>
	{
		#region Properties

		public override string Name
		{
			get { return "Trend Line".Translate(); }
		}

		[EnumProperty("RightEnd", "Right End")]
		public LineEnds RightEnd = LineEnds.Ray;

		[EnumProperty("LeftEnd", "Left End")]
		public LineEnds LeftEnd = LineEnds.Segment;

		private Color? _color;

		[ColorProperty("Color", "Color")]
		public Color Color
		{
			// Filled from DefaultColor on first read and kept, so later changes to the default do
			// not affect this line.
			get { return (_color ?? (_color = DefaultColor)).Value; }
			set { _color = value; }
		}

		/// <summary>
		/// DateTime.MinValue marks an unset anchor; Draw yields nothing until both anchors are set.
		/// </summary>
		[DateTimeProperty("DateTime1", "Date/time 1")]
		public DateTime DateTime1 = DateTime.MinValue;

		[DoubleProperty("Price1", "Price 1")]
		public double Price1 = double.MinValue;

		[DateTimeProperty("DateTime2", "Date/time 2")]
		public DateTime DateTime2 = DateTime.MinValue;

		[DoubleProperty("Price2", "Price 2")]
		public double Price2 = double.MinValue;

		[EnumProperty("Style", "Style")]
		public LineStyles Style = LineStyles.Solid;

		[IntProperty("Width", "Width", true, MinValue = 1)]
		public int Width = 2;

		#endregion

		#region DrawingTool<CurrentContext> Members

		protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
		{
			if (DateTime1 == DateTime.MinValue || DateTime2 == DateTime.MinValue)
				yield break;

			var chart = multiChart.GetChart(ChartName);
			if (chart == null)
				yield break;

			var pen = gdi.Pen(Color, GDI.StyleToDash(Style), Width);
			// The primitives are stored in the context for hit tests and mouse handlers; the
			// selection points are yielded after the line, so they are painted after it.
			yield return context.Line = new Primitive_TrendLine(chart, pen, DateTime1, Price1, DateTime2, Price2) {AntiAlias = true, LeftRay = LeftEnd == LineEnds.Ray, RightRay = RightEnd == LineEnds.Ray};

			yield return context.Point1 = new Primitive_SelectionPoint(chart, DateTime1, Price1, multiChart.Settings.Colors.DrawingToolColor);
			yield return context.Point2 = new Primitive_SelectionPoint(chart, DateTime2, Price2, multiChart.Settings.Colors.DrawingToolColor);
		}

		protected override bool HitTest(MultiChart multiChart, CurrentContext context)
		{
			// A hit on either point or on the line counts, so the base Highlighted property also
			// reacts near the ends.
			return (context.Point1 != null && context.Point1.HitTest(multiChart.MousePoint))
			       || (context.Point2 != null && context.Point2.HitTest(multiChart.MousePoint))
			       || (context.Line != null && context.Line.HitTest(multiChart.MousePoint));
		}

		protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
		{
			return (context.Point1 != null && context.Point1.HitTest(rectangle))
			       || (context.Point2 != null && context.Point2.HitTest(rectangle))
			       || (context.Line != null && context.Line.HitTest(rectangle));
		}

		protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
		{
			// Uses the chart under the mouse, which may differ from ChartName; events over no
			// chart are ignored.
			var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));

			if (chart == null)
			{
				return null;
			}

			switch (context.Mode)
			{
				case Modes.Drawing:
					var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));

					if (!dateTime.HasValue)
						return null;

					// While Price2 still equals NA, anchor 1 and ChartName track the hovered
					// chart; afterwards only anchor 2 moves, and only over the same chart.
					if (Price2 == NA)
					{
						ChartName = chart.Name;
						Price1 = chart.MagnetPrice(multiChart.MousePoint);
						DateTime1 = dateTime.Value;
					}
					else
					{
						if (ChartName != chart.Name)
							return Cursors.No;

						Price2 = chart.MagnetPrice(multiChart.MousePoint);
						DateTime2 = dateTime.Value;
					}
					return Cursors.Cross;

				case Modes.Saved:
					if (context.Line != null && context.Line.HitTest(multiChart.MousePoint))
						return Cursors.Hand;
					break;

				case Modes.Selected:
					// Cursor hints appear only over the chart that owns the line.
					if (ChartName != chart.Name)
						return null;

					if (context.Line != null)
						switch (context.Line.DetailedHitTest(multiChart.MousePoint))
						{
							case Primitive_TrendLine.HitTestResults.Point1:
							case Primitive_TrendLine.HitTestResults.Point2:
								return Cursors.Cross;

							case Primitive_TrendLine.HitTestResults.Middle:
								return Cursors.SizeAll;
						}
					break;

				case Modes.Moving:
					if (ChartName != chart.Name)
						return null;

					return context.Mover.Move(chart, multiChart.MousePoint);
			}

			return null;
		}

		protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
		{
			var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));

			if (chart == null)
				return null;

			switch (context.Mode)
			{
				case Modes.Drawing:
					var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));

					if (!dateTime.HasValue)
						return null;

					// First click: anchor 2 is copied from anchor 1, so both date/times are set
					// and the line draws at once; once Price2 differs from NA, later events take
					// the second-anchor branch.
					if (Price2 == NA)
					{
						DateTime1 = dateTime.Value;
						ChartName = chart.Name;
						Price1 = chart.MagnetPrice(multiChart.MousePoint);
						Price2 = Price1;
						DateTime2 = DateTime1;
					}
					else
					{
						if (ChartName != chart.Name)
							return Cursors.No;

						Price2 = chart.MagnetPrice(multiChart.MousePoint);
						DateTime2 = dateTime.Value;

						// Second click: the tool is added and saved, which also raises Finished
						// because the mode leaves Drawing.
						multiChart.AddDrawingTool(this);
						context.Mode = Modes.Saved;
					}
					break;

				case Modes.Saved:
					if (context.Line != null && context.Line.HitTest(multiChart.MousePoint))
					{
						context.Mode = Modes.Selected;
						return null;
					}
					break;


				case Modes.Selected:
					if (context.Line != null)
						switch (context.Line.DetailedHitTest(multiChart.MousePoint))
						{
							// A press off the line deselects it.
							case Primitive_TrendLine.HitTestResults.None:
								context.Mode = Modes.Saved;
								return null;

							case Primitive_TrendLine.HitTestResults.Point1:
							case Primitive_TrendLine.HitTestResults.Point2:
							case Primitive_TrendLine.HitTestResults.Middle:
								// The mover snapshots both anchors and the press point; entering
								// Moving opens the undo transaction, and the first Move is applied
								// at once.
								context.Mover = new TrendLineMover(this, multiChart.MousePoint, context.Line.DetailedHitTest(multiChart.MousePoint));
								context.Mode = Modes.Moving;
								return context.Mover.Move(chart, multiChart.MousePoint);
						}
					return null;

				case Modes.Moving:
					// A press during Moving ends the drag the same way mouse up does, committing
					// the transaction.
					context.Mode = Modes.Selected;
					return null;
			}

			return null;
		}

		protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
		{
			// Returning to Selected commits the drag's transaction.
			if (context.Mode == Modes.Moving)
				context.Mode = Modes.Selected;
			return null;
		}

		public override void Clone(DrawingTool tool)
		{
			// The cast throws if tool is not a DrawingTool_TrendLine. Only style settings are
			// copied; anchors, ends and ChartName on the target stay as they are, and reading
			// Color here resolves it from DefaultColor if it was never set.
			var tool2 = ((DrawingTool_TrendLine) tool);
			tool2.Timeframes = Timeframes;
			tool2.Color = Color;
			tool2.Style = Style;
			tool2.Width = Width;
		}

		#endregion

		public class CurrentContext : Context
		{
			public Primitive_TrendLine Line;
			public Primitive_SelectionPoint Point1;
			public Primitive_SelectionPoint Point2;
			public TrendLineMover Mover;
		}

		/// <summary>
		/// Each call recomputes the anchors from the snapshot taken at the press, so repeated moves
		/// and rounding do not accumulate.
		/// </summary>
		public class TrendLineMover
		{
			private readonly DrawingTool_TrendLine Line;
			private readonly Point StartingPoint;
			private readonly DateTime StartingDateTime1;
			private readonly double StartingPrice1;
			private readonly DateTime StartingDateTime2;
			private readonly double StartingPrice2;
			private readonly Primitive_TrendLine.HitTestResults Mode;

			public TrendLineMover(DrawingTool_TrendLine line, Point point, Primitive_TrendLine.HitTestResults mode)
			{
				Line = line;
				StartingPoint = point;
				StartingDateTime1 = line.DateTime1;
				StartingPrice1 = line.Price1;
				StartingDateTime2 = line.DateTime2;
				StartingPrice2 = line.Price2;
				Mode = mode;
			}

			/// <summary>
			/// Point1 and Point2 move one anchor to the mouse; Middle shifts both by the mouse's
			/// pixel offset. A No cursor means the mouse x could not be mapped to a time, and that
			/// anchor keeps its value.
			/// </summary>
			public Cursor Move(Chart chart, Point point)
			{
				switch (Mode)
				{
					case Primitive_TrendLine.HitTestResults.Point1:
						var dateTime1 = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
						if (!dateTime1.HasValue)
							return Cursors.No;
						Line.DateTime1 = dateTime1.Value;
						Line.Price1 = chart.MagnetPrice(point);
						return Cursors.Cross;

					case Primitive_TrendLine.HitTestResults.Point2:
						var dateTime2 = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
						if (!dateTime2.HasValue)
							return Cursors.No;
						Line.DateTime2 = dateTime2.Value;
						Line.Price2 = chart.MagnetPrice(point);
						Console.WriteLine(Line.Price2);
						return Cursors.Cross;

					case Primitive_TrendLine.HitTestResults.Middle:
						// If the magnet snapped the price, the screen y of the snapped price
						// replaces the raw mouse y.
						var y = chart.MagnetPrice(point) != chart.YToValue(chart.ScreenToY(point.Y))
							? chart.YToScreen(chart.ValueToY(chart.MagnetPrice(point)))
							: point.Y;
						// Pixel offset becomes a price offset: with the press at y 100, the mouse
						// at y 120 and ValueAspectRatio 10, deltaValue is 2 and prices 50 and 55
						// become 48 and 53.
						var deltaValue = (y - StartingPoint.Y)/chart.ValueAspectRatio;
						Line.Price1 = StartingPrice1 - deltaValue;
						Line.Price2 = StartingPrice2 - deltaValue;

						// On bar charts both prices are rounded to the chart's precision.
						if (chart.Type is ChartType_Bars)
						{
							Line.Price1 = EvlaLia.Data.Quotes.Price.Round(Line.Price1, chart.Precision);
							Line.Price2 = EvlaLia.Data.Quotes.Price.Round(Line.Price2, chart.Precision);
						}

						// The time shift also works in pixels: an anchor that started at x 300,
						// with the mouse 40 px right of the press, maps x 340 back to a time.
						var deltaX = point.X - StartingPoint.X;
						var newX1 = chart.MultiChart.DateTimeToX(StartingDateTime1) + deltaX;
						var newX2 = chart.MultiChart.DateTimeToX(StartingDateTime2) + deltaX;

						var newDateTime1 = chart.MultiChart.XToDateTime(newX1);
						var newDateTime2 = chart.MultiChart.XToDateTime(newX2);

						// Both prices are already written at this point, so a No cursor still
						// keeps the vertical shift.
						if (!newDateTime1.HasValue || !newDateTime2.HasValue)
							return Cursors.No;

						Line.DateTime1 = newDateTime1.Value;
						Line.DateTime2 = newDateTime2.Value;
						return Cursors.SizeAll;
				}
				return null;
			}
		}
	}
}
