/*
 * Implements a chart drawing tool that places a circle defined by two date/price anchors, driven
 * by a per-tool context and a mode state machine. The mouse handlers move the context through
 * Drawing, Saved, Selected and Moving. During Drawing, the first press fixes both anchors at one
 * spot, and the second press sets the second anchor and registers the tool with the chart. Draw
 * rebuilds the circle primitive and three selection handles each time it is enumerated and stores
 * them in the context, where hit testing and the mouse handlers read them. Dragging is handed to a
 * CircleMover, which captures the anchors at press time and rewrites them on each move.
 */
namespace EvlaLia.Windows.Charts.DrawingTools
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;

	using EvlaLia.Data.Quotes;
	using EvlaLia.Windows.Charts.Primitives;
	using EvlaLia.Windows.Editors.Attributes;

	[DrawingTool("Circle")]
	public class DrawingTool_Circle : DrawingTool<DrawingTool_Circle.CurrentContext>
	{
		#region Properties

		/// <summary>
		/// First anchor. It stays at DateTime.MinValue until placed, and Draw yields nothing while
		/// either date still holds that value.
		/// </summary>
		[DateTimeProperty("DateTime1", "Date/time 1")]
		public DateTime DateTime1 = DateTime.MinValue;

		[DoubleProperty("Price1", "Price 1")]
		public Double Price1 = Double.MinValue;

		[DateTimeProperty("DateTime2", "Date/time 2")]
		public DateTime DateTime2 = DateTime.MinValue;

		[DoubleProperty("Price2", "Price 2")]
		public Double Price2 = Double.MinValue;

		[BoolProperty("Filled", "Filled", "RectangleEmpty", "RectangleFilled")]
		public Boolean Filled = true;

		/// <summary>
		/// Backing field for Color. It stays null until the first read or an explicit set.
		/// </summary>
		private Color? _color;
		[ColorProperty("Color", "Color")]
		public Color Color
		{
			get
			{
				// The first read stores DefaultColor in the field, so later reads return that
				// stored value instead of reading DefaultColor again.
				if (!this._color.HasValue) 
					return (this._color = DefaultColor).Value;
				return this._color.GetValueOrDefault();
			}
			set { this._color = value; }
		}

		#endregion

		#region Draw

		/// <summary>
		/// The context fields are assigned as the sequence is enumerated, so handles exist for hit
		/// testing only after a caller has iterated this result.
		/// </summary>
		protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
		{
			if (this.DateTime1 == DateTime.MinValue || this.DateTime2 == DateTime.MinValue)
				yield break;

			// If the tool's chart is not present in the multi-chart, the tool draws nothing.
			var chart = multiChart.GetChart(this.ChartName);
			if (chart == null)
				yield break;

			yield return context.Circle = new Primitive_Circle(chart, this.Color,
				this.DateTime1, this.Price1,
				this.DateTime2, this.Price2)
			{
				Clipped = true,
				Filled = this.Filled,
			};
			yield return context.Point1 = new Primitive_SelectionPoint(chart, this.DateTime1, this.Price1, multiChart.Settings.Colors.DrawingToolColor);
			yield return context.Point2 = new Primitive_SelectionPoint(chart, this.DateTime2, this.Price2, multiChart.Settings.Colors.DrawingToolColor);
			// The centre handle sits at the pixel midpoint of the two anchors. For example,
			// x1=100, x2=200, y1=50 and y2=150 give a centre of (150, 100).
			var x1 = multiChart.DateTimeToX(this.DateTime1);
			var x2 = multiChart.DateTimeToX(this.DateTime2);
			var y1 = chart.ValueToY(this.Price1);
			var y2 = chart.ValueToY(this.Price2);
			yield return context.CentralPoint = new Primitive_SelectionPoint(chart, (x1 + x2) / 2, (y1 + y2) / 2, multiChart.Settings.Colors.DrawingToolColor);
		}

		#endregion

		#region HitTest

		/// <summary>
		/// Only the three handles count as hits here: the two anchors and the centre, not the
		/// circle's body.
		/// </summary>
		protected override Boolean HitTest(MultiChart multiChart, CurrentContext context)
		{
			if (context.Point1 == null)
				return false;
			if (context.Point2 == null)
				return false;
			if (multiChart.GetChart(this.ChartName) == null)
				return false;
			// Any exception thrown during the handle checks is reported as a miss rather than
			// propagated.
			try
			{
				if (context.Point1.HitTest(multiChart.MousePoint))
					return true;
				if (context.Point2.HitTest(multiChart.MousePoint))
					return true;
				if (context.CentralPoint.HitTest(multiChart.MousePoint))
					return true;
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Same checks as HitTest, but each handle is tested against a selection rectangle instead
		/// of the mouse point.
		/// </summary>
		protected override Boolean RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
		{
			if (context.Point1 == null)
				return false;
			if (context.Point2 == null)
				return false;
			if (multiChart.GetChart(this.ChartName) == null)
				return false;
			try
			{
				if (context.Point1.HitTest(rectangle))
					return true;
				if (context.Point2.HitTest(rectangle))
					return true;
				if (context.CentralPoint.HitTest(rectangle))
					return true;
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		#endregion

		#region On...

		protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
		{
			// The chart under the mouse is the first chart whose own hit test accepts the mouse
			// point. If no chart is under the mouse, no cursor is returned.
			var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
			if (chart == null)
				return null;

			switch (context.Mode)
			{
				case Modes.Drawing:
					{
						// While the second anchor is still unset, the first anchor follows the
						// mouse as a preview before the first press. After that, the second anchor
						// follows instead.
						if (this.Price2 == NA)
						{
							var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
							if (dateTime == null)
								return null;

							this.DateTime1 = dateTime.Value;
							this.ChartName = chart.Name;
							this.Price1 = chart.MagnetPrice(multiChart.MousePoint);
						}
						else
						{
							// The second anchor must lie on the chart where the first was placed,
							// so a different chart gets a No cursor.
							if (this.ChartName != chart.Name)
								return Cursors.No;

							var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
							if (dateTime == null)
								return Cursors.No;

							this.DateTime2 = dateTime.Value;
							this.Price2 = chart.MagnetPrice(multiChart.MousePoint);
						}
						return Cursors.Cross;
					}
				case Modes.Saved:
					{
						if (this.HitTest(multiChart, context))
							return Cursors.Hand;
						break;
					}
				case Modes.Selected:
					{
						if (this.ChartName != chart.Name)
							return null;

						if (context.Circle != null)
						{
							// DetailedHitTest classifies the point as an anchor, the middle, or
							// neither. The cursor hints at resizing for an anchor and at a
							// whole-shape move for the middle.
							switch (context.Circle.DetailedHitTest(multiChart.MousePoint))
							{
								case Primitive_Circle.HitTestResults.Point1:
								case Primitive_Circle.HitTestResults.Point2:
									{
										return Cursors.Cross;
									}
								case Primitive_Circle.HitTestResults.Middle:
									{
										return Cursors.SizeAll;
									}
							}
						}
						return null;
					}
				case Modes.Moving:
					{
						if (this.ChartName != chart.Name)
							return null;

						// Move recomputes the anchors from the values captured at press time and
						// returns the cursor to show.
						if (context.Mover != null)
							return context.Mover.Move(chart, multiChart.MousePoint);
						return null;
					}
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
					{
						// The first press collapses both anchors onto the pressed point, so the
						// circle has zero size until the mouse moves. It also gives the else
						// branch a set Price2 on the next press.
						if (this.Price2 == NA)
						{
							var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
							if (dateTime == null)
								return null;

							this.DateTime1 = dateTime.Value;
							this.ChartName = chart.Name;
							this.Price1 = chart.MagnetPrice(multiChart.MousePoint);
							this.Price2 = this.Price1;
							this.DateTime2 = this.DateTime1;
						}
						else
						{
							if (this.ChartName != chart.Name)
								return Cursors.No;

							var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
							if (dateTime == null)
								return Cursors.No;

							this.DateTime2 = dateTime.Value;
							this.Price2 = chart.MagnetPrice(multiChart.MousePoint);

							// The second press completes the shape, so the tool is registered with
							// the chart and becomes a saved, unselected tool.
							multiChart.AddDrawingTool(this);
							context.Mode = Modes.Saved;
						}
						break;
					}
				case Modes.Saved:
					{
						if (this.HitTest(multiChart, context))
						{
							context.Mode = Modes.Selected;
							return null;
						}
						break;
					}
				case Modes.Selected:
					{
						if (context.Circle != null)
						{
							switch (context.Circle.DetailedHitTest(multiChart.MousePoint))
							{
								// A press outside the circle's handles deselects it.
								case Primitive_Circle.HitTestResults.None:
									{
										context.Mode = Modes.Saved;
										return null;
									}
								case Primitive_Circle.HitTestResults.Point1:
								case Primitive_Circle.HitTestResults.Point2:
								case Primitive_Circle.HitTestResults.Middle:
									{
										// The mover captures the anchors now and remembers which
										// part was grabbed. Calling Move at once applies the press
										// point: for Middle the offset is zero, while an anchor
										// snaps to the magnet price under the mouse.
										context.Mover = new CircleMover(this, multiChart.MousePoint, context.Circle.DetailedHitTest(multiChart.MousePoint));
										context.Mode = Modes.Moving;

										return context.Mover.Move(chart, multiChart.MousePoint);
									}
							}
						}
						return null;
					}
				case Modes.Moving:
					{
						// A further press while moving ends the move, the same as OnMouseUp does.
						context.Mode = Modes.Selected;
						return null;
					}
			}

			return null;
		}

		protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
		{
			if (context.Mode == Modes.Moving)
				context.Mode = Modes.Selected;
			return null;
		}

		#endregion

		#region Clone

		/// <summary>
		/// Copies only the style settings (timeframes, colour and fill) onto another circle tool,
		/// not its anchors. The cast throws if the target is not a DrawingTool_Circle.
		/// </summary>
		public override void Clone(DrawingTool tool)
		{
			var dest = (DrawingTool_Circle)tool;
			dest.Timeframes = this.Timeframes;
			dest.Color = this.Color;
			dest.Filled = this.Filled;
		}

		#endregion

		#region Name

		public override String Name { get { return "Circle".Translate(); } }

		#endregion

		#region CurrentContext

		/// <summary>
		/// Per-tool state shared between Draw, the hit tests and the mouse handlers. The primitives
		/// are replaced on each Draw, and Mover lives only for one drag.
		/// </summary>
		public class CurrentContext : Context
		{
			public Primitive_Circle Circle;
			public Primitive_SelectionPoint Point1;
			public Primitive_SelectionPoint Point2;
			public Primitive_SelectionPoint CentralPoint;
			public CircleMover Mover;
		}

		#endregion

		#region CircleMover

		/// <summary>
		/// Applies one drag gesture to a circle tool. All offsets are measured from the press point
		/// and the anchors captured at construction, so repeated Move calls do not accumulate
		/// error.
		/// </summary>
		public class CircleMover
		{
			#region Variables

			private readonly DrawingTool_Circle Tool;
			private readonly Point StartingPoint;
			private readonly DateTime StartingDateTime1;
			private readonly Double StartingPrice1;
			private readonly DateTime StartingDateTime2;
			private readonly Double StartingPrice2;
			private readonly Primitive_Circle.HitTestResults Mode;

			#endregion

			#region Constructor

			public CircleMover(DrawingTool_Circle tool, Point point, Primitive_Circle.HitTestResults mode)
			{
				this.Tool = tool;
				this.StartingPoint = point;
				this.StartingDateTime1 = tool.DateTime1;
				this.StartingPrice1 = tool.Price1;
				this.StartingDateTime2 = tool.DateTime2;
				this.StartingPrice2 = tool.Price2;
				this.Mode = mode;
			}

			#endregion

			#region Move

			/// <summary>
			/// Point1 and Point2 move a single anchor to the mouse, taking the magnet price there.
			/// Middle shifts both anchors by the mouse's offset from the press point.
			/// </summary>
			public Cursor Move(Chart chart, Point point)
			{
				if (chart.MultiChart.XToDateTime(point.X) == DateTime.MinValue)
					return Cursors.No;

				switch (this.Mode)
				{
					case Primitive_Circle.HitTestResults.Point1:
						{
							var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
							if (dateTime == null)
								return Cursors.No;
							this.Tool.DateTime1 = dateTime.Value;
							this.Tool.Price1 = chart.MagnetPrice(point);
							return Cursors.Cross;
						}
					case Primitive_Circle.HitTestResults.Point2:
						{
							var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
							if (dateTime == null)
								return Cursors.No;
							this.Tool.DateTime2 = dateTime.Value;
							this.Tool.Price2 = chart.MagnetPrice(point);
							return Cursors.Cross;
						}
					case Primitive_Circle.HitTestResults.Middle:
						{
							var deltaX = point.X - this.StartingPoint.X;
							// The vertical pixel offset is converted to a price offset and
							// subtracted from both starting prices. For example, a 30 px drag with
							// a ratio of 10 gives 3, so both prices drop by 3.
							var deltaPrice = (point.Y - this.StartingPoint.Y) / chart.ValueAspectRatio;

							// Each anchor's starting date is turned back into an x, shifted by the
							// same pixel offset, and turned back into a date. Both conversions are
							// checked before anything is assigned, so a failed conversion leaves
							// the tool unchanged.
							var x1 = chart.MultiChart.DateTimeToX(this.StartingDateTime1) + deltaX;
							var dateTime1 = chart.MultiChart.XToDateTime(x1);
							if (dateTime1 == null)
								return Cursors.No;
							var x2 = chart.MultiChart.DateTimeToX(this.StartingDateTime2) + deltaX;
							var dateTime2 = chart.MultiChart.XToDateTime(x2);
							if (dateTime2 == null)
								return Cursors.No;

                            this.Tool.Price1 = this.StartingPrice1 - deltaPrice;
                            this.Tool.Price2 = this.StartingPrice2 - deltaPrice;
                            // Only on bar-type charts are the shifted prices rounded to the
                            // chart's price precision.
                            if (chart.Type is Types.ChartType_Bars)
                            {
                                this.Tool.Price1 = Price.Round(this.Tool.Price1, chart.Precision);
                                this.Tool.Price2 = Price.Round(this.Tool.Price2, chart.Precision);
                            }

                            this.Tool.DateTime1 = dateTime1.Value;
							this.Tool.DateTime2 = dateTime2.Value;
							return Cursors.SizeAll;
						}
					default:
						return null;
				}
			}

			#endregion
		}

		#endregion
	}
}
