/*
 * Defines a chart rectangle tool that spans two corner points, each a date/time and a price, and
 * drives it through a mouse state machine kept in context.Mode: Drawing, Saved, Selected and
 * Moving. Draw rebuilds the rectangle and its helper primitives into the per-view CurrentContext
 * on each call. The hit tests and mouse handlers read those primitives back, so they find nothing
 * until Draw has run. A drag hands a RectangleMover the corner values captured at mouse down, and
 * each later mouse move recomputes the corners from that snapshot.
 */
using EvlaLia.Data.Quotes;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Editors.Attributes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EvlaLia.Windows.Charts.DrawingTools
{
	[DrawingTool("Rectangle")]
	public class DrawingTool_Rectangle : DrawingTool<DrawingTool_Rectangle.CurrentContext>
	{
		/// <summary>
		/// DateTime.MinValue marks a corner as unset, and Draw yields nothing until both dates
		/// differ from it.
		/// </summary>
		[DateTimeProperty("DateTime1", "Date/time 1")] public DateTime DateTime1 = DateTime.MinValue;
		[DoubleProperty("Price1", "Price 1")] public double Price1 = double.MinValue;
		[DateTimeProperty("DateTime2", "Date/time 2")] public DateTime DateTime2 = DateTime.MinValue;
		[DoubleProperty("Price2", "Price 2")] public double Price2 = double.MinValue;
		[EnumProperty("LeftEnd", "Left End")] public LineEnds LeftEnd;
		[EnumProperty("RightEnd", "Right End")] public LineEnds RightEnd;
		/// <summary>
		/// The first read stores DefaultColor in _color, so later reads return that stored value
		/// rather than reading DefaultColor again.
		/// </summary>
		[ColorProperty("Color", "Color")] public Color Color { get => _color ?? (_color = DefaultColor).Value; set => _color = value; }
		[BoolProperty("Filled", "Filled", "RectangleEmpty", "RectangleFilled")] public bool Filled = true;

		private Color? _color = null;

		protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
		{
			if (DateTime1 == DateTime.MinValue || DateTime2 == DateTime.MinValue)
				yield break;

			Chart chart = multiChart.GetChart(ChartName);
			if (chart == null)
				yield break;

			// The rectangle and both edge lines extend as rays on a side whose end is set to Ray.
			context.Rectangle = new Primitive_Rectangle(chart, Color, DateTime1, Price1, DateTime2, Price2) { LeftRay = LeftEnd == LineEnds.Ray, RightRay = RightEnd == LineEnds.Ray, Clipped = true, Filled = Filled };
			yield return context.Rectangle;

			yield return context.Point1 = new Primitive_SelectionPoint(chart, DateTime1, Price1, multiChart.Settings.Colors.DrawingToolColor);
			yield return context.Point2 = new Primitive_SelectionPoint(chart, DateTime2, Price2, multiChart.Settings.Colors.DrawingToolColor);
			// TopLine lies at Price1 and BottomLine at Price2, whichever is higher. They are kept
			// in the context for HitTest but are not yielded, so they are not drawn as separate
			// primitives. Because they come after the last yield, they are assigned only if the
			// caller enumerates to the end.
			context.TopLine = new Primitive_TrendLine(chart, null, context.Point1.DateTime, context.Point1.Price, context.Point2.DateTime, context.Point1.Price) { LeftRay = LeftEnd == LineEnds.Ray, RightRay = RightEnd == LineEnds.Ray };
			context.BottomLine = new Primitive_TrendLine(chart, null, context.Point1.DateTime, context.Point2.Price, context.Point2.DateTime, context.Point2.Price) { LeftRay = LeftEnd == LineEnds.Ray, RightRay = RightEnd == LineEnds.Ray };
		}

		protected override bool HitTest(MultiChart multiChart, CurrentContext context)
		{
			if (context.Point1 == null)
				return false;
			if (context.Point2 == null)
				return false;
			if (multiChart.GetChart(ChartName) == null)
				return false;

			try
			{
				// Only the two corners and the two horizontal edges count as a point hit; the fill
				// and the vertical sides do not. Any exception from a primitive hit test is
				// treated as a miss.
				return context.Point1.HitTest(multiChart.MousePoint) || context.Point2.HitTest(multiChart.MousePoint) || context.TopLine.HitTest(multiChart.MousePoint) || context.BottomLine.HitTest(multiChart.MousePoint);
			}
			catch (Exception)
			{
				return false;
			}
		}

		protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
		{
			if (context.Point1 == null)
				return false;
			if (context.Point2 == null)
				return false;
			// Unlike HitTest, area selection tests the rectangle primitive itself.
			return context.Rectangle.HitTest(rectangle);
		}

		protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
		{
			Chart chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
			if (chart == null)
				return null;

			switch (context.Mode)
			{
				case Modes.Drawing:
					// While Price2 equals NA, the first corner follows the mouse. The first click
					// copies Price1 into Price2, and from then on moves drag the second corner
					// instead.
					if (Price2 == NA)
					{
						DateTime? datetime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
						if (datetime == null)
							return null;
						DateTime1 = datetime.Value;
						ChartName = chart.Name;
						Price1 = chart.MagnetPrice(multiChart.MousePoint);
					}
					else
					{
						// The second corner must stay on the chart that holds the first. Elsewhere
						// the No cursor is shown and nothing changes.
						if (ChartName != chart.Name)
							return Cursors.No;
						DateTime? datetime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
						if (datetime == null)
							return Cursors.No;
						DateTime2 = datetime.Value;
						Price2 = chart.MagnetPrice(multiChart.MousePoint);
					}
					return Cursors.Cross;
				case Modes.Saved:
					if (HitTest(multiChart, context))
						return Cursors.Hand;
					break;
				case Modes.Selected:
					if (ChartName != chart.Name)
						return null;
					if (context.Rectangle != null)
					{
						Primitive_Rectangle.HitTestResults subresult = context.Rectangle.DetailedHitTest(multiChart.MousePoint);
						switch (subresult)
						{
							case Primitive_Rectangle.HitTestResults.Point1:
							case Primitive_Rectangle.HitTestResults.Point2:
								return Cursors.Cross;
							case Primitive_Rectangle.HitTestResults.Middle:
								return Cursors.SizeAll;
						}
					}
					break;
				case Modes.Moving:
					if (ChartName != chart.Name)
						return null;
					if (context.Mover != null)
						return context.Mover.Move(chart, multiChart.MousePoint);
					break;
			}
			return null;
		}

		protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
		{
			Chart chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
			if (chart == null)
				return null;

			switch (context.Mode)
			{
				case Modes.Drawing:
					if (Price2 == NA)
					{
						DateTime? datetime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
						if (datetime == null)
							return null;
						DateTime1 = datetime.Value;
						ChartName = chart.Name;
						Price1 = chart.MagnetPrice(multiChart.MousePoint);
						// Collapsing the second corner onto the first moves Price2 off NA, so the
						// Price2 == NA tests here and in OnMouseMove send the following events to
						// the second corner. It also gives Draw a zero-size rectangle until the
						// mouse moves.
						Price2 = Price1;
						DateTime2 = DateTime1;
					}
					else
					{
						if (ChartName != chart.Name)
							return Cursors.No;

						DateTime? datetime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
						if (datetime == null)
							return Cursors.No;
						DateTime2 = datetime.Value;
						Price2 = chart.MagnetPrice(multiChart.MousePoint);

						// The second click commits the tool: it is registered with the chart
						// container and leaves Drawing for Saved.
						multiChart.AddDrawingTool(this);
						context.Mode = Modes.Saved;
					}
					break;

				case Modes.Saved:
					if (HitTest(multiChart, context))
					{
						context.Mode = Modes.Selected;
						return null;
					}
					break;

				case Modes.Selected:
					if (context.Rectangle != null)
					{
						Primitive_Rectangle.HitTestResults subresult = context.Rectangle.DetailedHitTest(multiChart.MousePoint);
						switch (subresult)
						{
							// A miss deselects it. Corner hits resize and a Middle hit drags.
							case Primitive_Rectangle.HitTestResults.None:
								context.Mode = Modes.Saved;
								return null;
							case Primitive_Rectangle.HitTestResults.Point1:
							case Primitive_Rectangle.HitTestResults.Point2:
							case Primitive_Rectangle.HitTestResults.Middle:
								// The mover snapshots the current corners and which part was hit,
								// repeating the hit test with the same mouse point. The first Move
								// call applies it at once, which for Middle is a zero offset.
								context.Mover = new RectangleMover(this, multiChart.MousePoint, context.Rectangle.DetailedHitTest(multiChart.MousePoint));
								context.Mode = Modes.Moving;
								return context.Mover.Move(chart, multiChart.MousePoint);
						}
					}
					break;

				case Modes.Moving:
					// A click while Moving ends the drag, the same as OnMouseUp.
					context.Mode = Modes.Selected;
					break;
			}
			return null;
		}

		protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
		{
			if (context.Mode == Modes.Moving)
				context.Mode = Modes.Selected;
			return null;
		}

		public override void Clone(DrawingTool tool)
		{
			// Copies only Timeframes, Color and Filled. Corners, end styles and chart name stay as
			// they are on the destination.
			DrawingTool_Rectangle destTool = (DrawingTool_Rectangle)tool;
			destTool.Timeframes = Timeframes;
			destTool.Color = Color;
			destTool.Filled = Filled;
		}

		public override string Name => EvlaLia.Extentions.Translate("Rectangle", null);

		/// <summary>
		/// Per-view state filled by Draw and read by the hit tests. Mover is set only by a drag
		/// begun in Selected mode.
		/// </summary>
		public class CurrentContext : Context
		{
			public Primitive_Rectangle Rectangle;
			public Primitive_SelectionPoint Point1;
			public Primitive_SelectionPoint Point2;
			public Primitive_TrendLine TopLine;
			public Primitive_TrendLine BottomLine;
			public RectangleMover Mover;
		}

		/// <summary>
		/// Applies a drag relative to the state captured at mouse down. Each Move recomputes from
		/// that snapshot rather than adding to the last result, so offsets and rounding do not
		/// build up across moves.
		/// </summary>
		public class RectangleMover
		{
			private readonly DrawingTool_Rectangle Tool;

			private readonly Point StartingPoint;
			private readonly DateTime StartingDateTime1;
			private readonly double StartingPrice1;

			private readonly DateTime StartingDateTime2;
			private readonly double StartingPrice2;

			/// <summary>
			/// Move mode
			/// </summary>
			private readonly Primitive_Rectangle.HitTestResults Mode;

			public RectangleMover(DrawingTool_Rectangle tool, Point point, Primitive_Rectangle.HitTestResults mode)
			{
				Tool = tool;
				StartingPoint = point;
				StartingDateTime1 = tool.DateTime1;
				StartingPrice1 = tool.Price1;
				StartingDateTime2 = tool.DateTime2;
				StartingPrice2 = tool.Price2;
				Mode = mode;
			}

			public Cursor Move(Chart chart, Point point)
			{
				{
					DateTime? datetime = chart.MultiChart.XToDateTime(point.X);
					if (datetime == DateTime.MinValue)
						return Cursors.No;
				}

				switch (Mode)
				{
					// Dragging a corner moves only that corner to the mouse position; the other
					// corner stays where it was.
					case Primitive_Rectangle.HitTestResults.Point1:
						{
							DateTime? datetime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
							if (datetime == null)
								return Cursors.No;

							Tool.DateTime1 = datetime.Value;
							Tool.Price1 = chart.MagnetPrice(point);
						}
						return Cursors.Cross;
					case Primitive_Rectangle.HitTestResults.Point2:
						{
							DateTime? datetime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
							if (datetime == null)
								return Cursors.No;

							Tool.DateTime2 = datetime.Value;
							Tool.Price2 = chart.MagnetPrice(point);
						}
						return Cursors.Cross;
					case Primitive_Rectangle.HitTestResults.Middle:
						{
							// Offsets are measured from StartingPoint. For example, with
							// StartingPoint (100, 200), the mouse at (130, 180) and a
							// ValueAspectRatio of 10, offsetX is 30 and offsetPrice is -2, so a
							// Price1 captured as 50 becomes 52. Moving up raises both prices.
							int offsetX = point.X - StartingPoint.X;
							double offsetPrice = (point.Y - StartingPoint.Y) / chart.ValueAspectRatio;

							{
								// Time shifts by pixels: each captured date is converted to X,
								// shifted by offsetX, and converted back. If either shifted X has
								// no date, No is returned before any field is written, leaving the
								// tool unchanged.
								int offsetStartingX = chart.MultiChart.DateTimeToX(StartingDateTime1) + offsetX;
								DateTime? offsetStartingDateTime = chart.MultiChart.XToDateTime(offsetStartingX);
								if (offsetStartingDateTime == null)
									return Cursors.No;

								int offsetEndingX = chart.MultiChart.DateTimeToX(StartingDateTime2) + offsetX;
								DateTime? offsetEndingDateTime = chart.MultiChart.XToDateTime(offsetEndingX);
								if (offsetEndingDateTime == null)
									return Cursors.No;

								Tool.Price1 = StartingPrice1 - offsetPrice;
								Tool.Price2 = StartingPrice2 - offsetPrice;

								// On bar charts both prices are rounded to the chart's precision
								// after the shift.
								if (chart.Type is ChartType_Bars)
								{
									Tool.Price1 = Price.Round(Tool.Price1, chart.Precision);
									Tool.Price2 = Price.Round(Tool.Price2, chart.Precision);
								}

								Tool.DateTime1 = offsetStartingDateTime.Value;
								Tool.DateTime2 = offsetEndingDateTime.Value;
							}
						}
						return Cursors.SizeAll;
					// None, or any other result, leaves the tool unchanged.
					default:
						return null;
				}
			}
		}
	}
}
