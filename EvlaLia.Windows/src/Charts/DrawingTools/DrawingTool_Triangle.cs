/*
 * Lets the user place, select and drag a triangle on one chart of a multi-chart by clicking three
 * points. Three date/price pairs on the tool hold the shape. Draw turns them into selection
 * handles and a triangle primitive and stores these in the per-view context. The mouse handlers
 * move the context through Drawing, Saved, Selected and Moving modes and rely on those stored
 * primitives for hit tests. While Moving, a TriangleMover rewrites the tool's coordinates from a
 * snapshot taken when the drag began.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Data.Quotes;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.DrawingTools
{
	[DrawingTool("Triangle")]
	public class DrawingTool_Triangle : DrawingTool<DrawingTool_Triangle.CurrentContext>
	{
		/// <summary>
		/// Per-view state shared between Draw and the mouse handlers: the primitives produced by
		/// the last Draw call and the active mover during a drag.
		/// </summary>
		public class CurrentContext : DrawingTool.Context
		{
			public Primitive_Triangle Triangle;
			public Primitive_SelectionPoint Point1;
			public Primitive_SelectionPoint Point2;
			public Primitive_SelectionPoint Point3;
			public TriangleMover Mover;
		}
		private Color? _color;
		[ColorProperty("Color", "Color")]
		public Color Color
		{
			// The first read falls back to DefaultColor and stores it, so later changes to
			// DefaultColor no longer affect a tool whose color has already been read.
			get { return _color ?? (_color = DefaultColor).Value; }
			set { _color = value; }
		}
		[DateTimeProperty("DateTime1", "Date/time 1")]
		public DateTime DateTime1 = DateTime.MinValue;
		[DoubleProperty("Price1", "Price 1")]
		public double Price1 = double.MinValue;
		[DateTimeProperty("DateTime2", "Date/time 2")]
		public DateTime DateTime2 = DateTime.MinValue;
		[DoubleProperty("Price2", "Price 2")]
		public double Price2 = double.MinValue;
		[DateTimeProperty("DateTime3", "Date/time 3")]
		public DateTime DateTime3 = DateTime.MinValue;
		[DoubleProperty("Price3", "Price 3")]
		public double Price3 = double.MinValue;
		[BoolProperty("Filled", "Filled", "RectangleEmpty", "RectangleFilled")]
		public bool Filled = true;
		/// <summary>
		/// Each handle is stored in the context and yielded; a handle is null while its date is
		/// still DateTime.MinValue. The triangle primitive is built only when all three handles
		/// exist, so a half-placed tool shows handles without a shape.
		/// </summary>
		protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
		{
			var chart = multiChart.GetChart(ChartName);
			if (chart == null)
				yield break;
			yield return context.Point1 = DateTime1 == DateTime.MinValue ? null : new Primitive_SelectionPoint(chart, DateTime1, Price1, multiChart.Settings.Colors.DrawingToolColor);
			yield return context.Point2 = DateTime2 == DateTime.MinValue ? null : new Primitive_SelectionPoint(chart, DateTime2, Price2, multiChart.Settings.Colors.DrawingToolColor);
			yield return context.Point3 = DateTime3 == DateTime.MinValue ? null : new Primitive_SelectionPoint(chart, DateTime3, Price3, multiChart.Settings.Colors.DrawingToolColor);
			if (context.Point1 != null && context.Point2 != null && context.Point3 != null)
				yield return context.Triangle = new Primitive_Triangle(chart, Color, DateTime1, Price1, DateTime2, Price2, DateTime3, Price3)
				{
					AntiAlias = true,
					Clipped = true,
					Filled = Filled,
				};
		}
		/// <summary>
		/// Only the three handles count as hits, not the triangle's edges or interior, and nothing
		/// is hit until all three points are placed.
		/// </summary>
		protected override bool HitTest(MultiChart multiChart, CurrentContext context)
		{
			if (context.Point1 == null)
				return false;
			if (context.Point2 == null)
				return false;
			if (context.Point3 == null)
				return false;
			return context.Point1.HitTest(multiChart.MousePoint) || context.Point2.HitTest(multiChart.MousePoint) || context.Point3.HitTest(multiChart.MousePoint);
		}
		/// <summary>
		/// Same handle-only rule as HitTest, applied to a selection rectangle.
		/// </summary>
		protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, System.Drawing.Rectangle rectangle)
		{
			if (context.Point1 == null)
				return false;
			if (context.Point2 == null)
				return false;
			if (context.Point3 == null)
				return false;
			return context.Point1.HitTest(rectangle) || context.Point2.HitTest(rectangle) || context.Point3.HitTest(rectangle);
		}
		protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
		{
			// The chart under the mouse is found first; with no chart there, every mode returns a
			// null cursor.
			var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
			if (chart == null)
				return null;
			switch (context.Mode)
			{
				case Modes.Drawing: //Preparing drawing object
					// Placement order follows the click sequence. Before the first click, point 1
					// follows the mouse. The first click copies point 1 into point 2, so later
					// moves drag point 2. The second click copies point 2 into point 3, so after
					// it point 3 follows the mouse.
					if (Price2 == NA)
					{
						var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
						if (dateTime == null)
							return null;
						DateTime1 = dateTime.Value;
						// Point 1 fixes which chart owns the tool; later points must stay on that
						// chart.
						ChartName = chart.Name;
						Price1 = chart.MagnetPrice(multiChart.MousePoint);
					}
					else if (Price3 == NA)
					{
						// Over a different chart the point is left unchanged and a No cursor is
						// shown.
						if (ChartName != chart.Name)
							return Cursors.No;
						var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
						if (dateTime == null)
							return Cursors.No;
						DateTime2 = dateTime.Value;
						Price2 = chart.MagnetPrice(multiChart.MousePoint);
					}
					else
					{
						if (ChartName != chart.Name)
							return Cursors.No;
						var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
						if (dateTime == null)
							return Cursors.No;
						DateTime3 = dateTime.Value;
						Price3 = chart.MagnetPrice(multiChart.MousePoint);
					}
					return Cursors.Cross;
				case Modes.Saved:
					// In Saved mode only hovering a handle changes the cursor, which hints that a
					// click there will select the tool.
					if (context.Point1 != null && context.Point2 != null && context.Point3 != null && (context.Point1.HitTest(multiChart.MousePoint) || context.Point2.HitTest(multiChart.MousePoint) || context.Point3.HitTest(multiChart.MousePoint)))
					{
						return Cursors.Hand;
					}
					return null;
				case Modes.Selected:
					if (ChartName != chart.Name)
						return null;
					if (context.Triangle != null)
					{
						// Handle hits offer a cross cursor for reshaping; a hit inside the
						// triangle offers SizeAll for moving the whole shape.
						switch (context.Triangle.DetailedHitTest(multiChart.MousePoint))
						{
							case Primitive_Triangle.HitTestResults.Point1:
							case Primitive_Triangle.HitTestResults.Point2:
							case Primitive_Triangle.HitTestResults.Point3:
								return Cursors.Cross;
							case Primitive_Triangle.HitTestResults.Middle:
								return Cursors.SizeAll;
						}
					}
					return null;
				case Modes.Moving:
					if (ChartName != chart.Name)
						return null;
					if (context.Mover != null)
						return context.Mover.Move(chart, multiChart.MousePoint);
					return null;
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
				case Modes.Drawing: //Preparing drawing object
					// The same three branches as OnMouseMove, but here the click commits the
					// current point and seeds the next point with it, so the next rubber-band
					// starts from the last click.
					if (Price2 == NA)
					{
						var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
						if (dateTime == null)
							return null;
						DateTime1 = dateTime.Value;
						ChartName = chart.Name;
						Price1 = chart.MagnetPrice(multiChart.MousePoint);
						Price2 = Price1;
						DateTime2 = DateTime1;
					}
					else if (Price3 == NA)
					{
						if (ChartName != chart.Name)
							return Cursors.No;
						var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
						if (dateTime == null)
							return Cursors.No;
						DateTime2 = dateTime.Value;
						Price2 = chart.MagnetPrice(multiChart.MousePoint);
						DateTime3 = DateTime2;
						Price3 = Price2;
					}
					else
					{
						if (ChartName != chart.Name)
							return Cursors.No;
						var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
						if (dateTime == null)
							return Cursors.No;
						DateTime3 = dateTime.Value;
						Price3 = chart.MagnetPrice(multiChart.MousePoint);
						// The third click registers the finished tool with the multi-chart and
						// leaves Drawing mode.
						multiChart.AddDrawingTool(this);
						context.Mode = Modes.Saved;
					}
					break;
				case Modes.Saved:
					// A click on a handle selects a saved tool; clicks elsewhere leave it in Saved
					// mode.
					if (context.Point1 != null && context.Point2 != null && context.Point3 != null && (context.Point1.HitTest(multiChart.MousePoint) || context.Point2.HitTest(multiChart.MousePoint) || context.Point3.HitTest(multiChart.MousePoint)))
					{
						context.Mode = Modes.Selected;
						return null;
					}
					break;
				case Modes.Selected:
					if (context.Triangle != null)
					{
						switch (context.Triangle.DetailedHitTest(multiChart.MousePoint))
						{
							case Primitive_Triangle.HitTestResults.Point1:
							case Primitive_Triangle.HitTestResults.Point2:
							case Primitive_Triangle.HitTestResults.Point3:
							case Primitive_Triangle.HitTestResults.Middle:
								// The mover snapshots the current coordinates before its first
								// Move, so all later offsets are measured from the press position.
								context.Mover = new TriangleMover(this, multiChart.MousePoint, context.Triangle.DetailedHitTest(multiChart.MousePoint));
								context.Mode = Modes.Moving;
								return context.Mover.Move(chart, multiChart.MousePoint);
							case Primitive_Triangle.HitTestResults.None:
								// Clicking outside the triangle drops the selection.
								context.Mode = Modes.Saved;
								return null;
						}
					}
					break;
				case Modes.Moving:
					context.Mode = Modes.Selected;
					return null;
			}
			return null;
		}
		protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
		{
			// Releasing the button ends a drag but keeps the tool selected.
			if (context.Mode == Modes.Moving)
				context.Mode = Modes.Selected;
			return null;
		}
		/// <summary>
		/// Drags one vertex or the whole triangle. It uses coordinates captured when the drag
		/// began, so each Move recomputes from those originals instead of adding up small steps.
		/// </summary>
		public class TriangleMover
		{
			private readonly DrawingTool_Triangle Tool;
			private readonly Point StartingPoint;
			private readonly DateTime StartingDateTime1;
			private readonly double StartingPrice1;
			private readonly DateTime StartingDateTime2;
			private readonly double StartingPrice2;
			private readonly DateTime StartingDateTime3;
			private readonly double StartingPrice3;
			/// <summary>
			/// The part grabbed at mouse-down; it decides which coordinates Move rewrites.
			/// </summary>
			private readonly Primitive_Triangle.HitTestResults Mode;
			public TriangleMover(DrawingTool_Triangle tool, Point point, Primitive_Triangle.HitTestResults mode)
			{
				Tool = tool;
				StartingPoint = point;
				StartingDateTime1 = tool.DateTime1;
				StartingPrice1 = tool.Price1;
				StartingDateTime2 = tool.DateTime2;
				StartingPrice2 = tool.Price2;
				StartingDateTime3 = tool.DateTime3;
				StartingPrice3 = tool.Price3;
				Mode = mode;
			}
			public Cursor Move(Chart chart, Point point)
			{
				if (chart.MultiChart.XToDateTime(point.X) == DateTime.MinValue)
					return Cursors.No;
				switch (Mode)
				{
					// Vertex drags place that vertex at the mouse position, snapped by
					// MagnetPrice, and leave the other two vertices alone.
					case Primitive_Triangle.HitTestResults.Point1:
						{
							var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
							if (dateTime == null)
								return Cursors.No;
							Tool.DateTime1 = dateTime.Value;
							Tool.Price1 = chart.MagnetPrice(point);
						}
						return Cursors.Cross;
					case Primitive_Triangle.HitTestResults.Point2:
						{
							var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
							if (dateTime == null)
								return Cursors.No;
							Tool.DateTime2 = dateTime.Value;
							Tool.Price2 = chart.MagnetPrice(point);
						}
						return Cursors.Cross;
					case Primitive_Triangle.HitTestResults.Point3:
						{
							var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
							if (dateTime == null)
								return Cursors.No;
							Tool.DateTime3 = dateTime.Value;
							Tool.Price3 = chart.MagnetPrice(point);
						}
						return Cursors.Cross;
					case Primitive_Triangle.HitTestResults.Middle:
						{
							// The horizontal shift stays in pixels and is applied to each start
							// date's X. The vertical pixel shift becomes a price shift by dividing
							// by ValueAspectRatio. For example, dragging 20 px down with a ratio
							// of 10 gives 2, and every start price is reduced by 2.
							var offset1 = point.X - StartingPoint.X;
							var offset2 = (point.Y - StartingPoint.Y) / chart.ValueAspectRatio;
							//Time
							var dateTime1 = chart.MultiChart.DateTimeToX(StartingDateTime1) + offset1;
							// All three shifted dates are checked before any field is written. If
							// one falls outside the time axis, Move returns No and the triangle
							// stays where it was, so it never ends up partly moved.
							var dateTime1a = chart.MultiChart.XToDateTime(dateTime1);
							if (dateTime1a == null)
								return Cursors.No;
							var dateTime2 = chart.MultiChart.DateTimeToX(StartingDateTime2) + offset1;
							var dateTime2a = chart.MultiChart.XToDateTime(dateTime2);
							if (dateTime2a == null)
								return Cursors.No;
							var dateTime3 = chart.MultiChart.DateTimeToX(StartingDateTime3) + offset1;
							var dateTime3a = chart.MultiChart.XToDateTime(dateTime3);
							if (dateTime3a == null)
								return Cursors.No;
							//Set the values
							Tool.Price1 = StartingPrice1 - offset2;
							Tool.Price2 = StartingPrice2 - offset2;
							Tool.Price3 = StartingPrice3 - offset2;
							// Only bar charts round moved prices to the chart's precision; other
							// chart types keep the unrounded shifted prices.
							if (chart.Type is ChartType_Bars)
							{
								Tool.Price1 = Price.Round(Tool.Price1, chart.Precision);
								Tool.Price2 = Price.Round(Tool.Price2, chart.Precision);
								Tool.Price3 = Price.Round(Tool.Price3, chart.Precision);
							}
							Tool.DateTime1 = dateTime1a.Value;
							Tool.DateTime2 = dateTime2a.Value;
							Tool.DateTime3 = dateTime3a.Value;
						}
						return Cursors.SizeAll;
				}
				return null;
			}
		}
		/// <summary>
		/// Copies only timeframes, color and fill onto the target tool; the three date/price points
		/// are not copied.
		/// </summary>
		public override void Clone(DrawingTool tool)
		{
			var clone = (DrawingTool_Triangle)tool;
			clone.Timeframes = Timeframes;
			clone.Color = Color;
			clone.Filled = Filled;
		}
		public override string Name => "Triangle".Translate();
	}
}
