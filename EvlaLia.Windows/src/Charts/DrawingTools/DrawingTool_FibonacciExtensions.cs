/*
 * Implements a chart drawing tool that the user places with three clicks, drawing two connecting
 * segments and a set of horizontal level rays whose prices extend the first move (point 1 to point
 * 2) from point 3. The six DateTime/Price fields are the only geometry state: the mouse handlers
 * write them, Draw rebuilds the primitives from them and stores the results in CurrentContext, and
 * the hit tests read those stored primitives. The context Mode moves through Drawing, Saved,
 * Selected and Moving. In Moving, a Mover snapshots the starting geometry and rewrites the fields
 * on each mouse move. Draw must run before the hit tests, because they only see the primitives
 * from the last Draw.
 */
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Editors.Attributes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static EvlaLia.Extentions;
namespace EvlaLia.Windows.Charts.DrawingTools
{
    [DrawingTool("FibonacciExtensions")]
    public class DrawingTool_FibonacciExtensions : DrawingTool<DrawingTool_FibonacciExtensions.CurrentContext>
    {
        public override string Name => "Fibonacci Extensions".Translate();

        #region Settings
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

        [IntProperty("Width", "Width", true, MinValue = 1)]
        public int Width = 1;
        [ColorProperty("Color", "Color")]
        public Color Color
        {
            // The first read with no colour set copies DefaultColor into the backing field, so
            // later reads keep that value.
            get => _color ?? (_color = DefaultColor).Value;
            set => _color = value;
        }
        private Color? _color;
        [EnumProperty("Style", "Style")]
        public LineStyles Style;

        /// <summary>
        /// Space-separated multipliers of the 1→2 price range; Draw skips tokens that IsFloat
        /// rejects.
        /// </summary>
        [StringProperty("Levels", "Levels")]
        public string Levels = "0.618 1.000 1.618 2.618 4.236";
        #endregion

        #region Implementation
        /// <summary>
        /// Per-render cache of the primitives produced by Draw, which HitTest, RectangleHitTest and
        /// the mouse handlers read.
        /// </summary>
        public class CurrentContext : Context
        {
            public Primitive_SelectionPoint Point1;
            public Primitive_SelectionPoint Point2;
            public Primitive_SelectionPoint Point3;
            public Primitive_Line Line12;
            public Primitive_Line Line23;
            /// <summary>
            /// Built only when all three points exist and is never yielded for drawing; it is used
            /// only for the detailed hit test that decides between dragging one vertex and moving
            /// the whole figure.
            /// </summary>
            public Primitive_Triangle Triangle;
            public Mover Mover;
            /// <summary>
            /// Starts empty rather than null, so the foreach loops in the hit tests need no null
            /// check before the first Draw.
            /// </summary>
            public Primitive_HorizontalRay[] LevelLines = new Primitive_HorizontalRay[0];
        }
        /// <summary>
        /// Yields primitives in drawing order and fills the context as it goes. A DateTime still
        /// equal to DateTime.MinValue marks a point that is not placed yet, so its primitives are
        /// yielded as null.
        /// </summary>
        protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
        {
            #region Prepare chart
            var chart = multiChart.GetChart(ChartName);
            // Without the named chart nothing is yielded, and the context keeps the primitives
            // from the previous Draw.
            if (chart == null) yield break;
            #endregion

            #region Controls
            // Point 1
            yield return context.Point1 =
                DateTime1 == DateTime.MinValue ? null :
                new Primitive_SelectionPoint(chart, DateTime1, Price1, multiChart.Settings.Colors.DrawingToolColor);

            // Point 2
            yield return context.Point2 =
                DateTime2 == DateTime.MinValue ? null :
                new Primitive_SelectionPoint(chart, DateTime2, Price2, multiChart.Settings.Colors.DrawingToolColor);

            // Point 3
            yield return context.Point3 =
                DateTime3 == DateTime.MinValue ? null :
                new Primitive_SelectionPoint(chart, DateTime3, Price3, multiChart.Settings.Colors.DrawingToolColor);
            #endregion

            #region Primitives
            // Tool
            var pen = gdi.Pen(Color, GDI.StyleToDash(Style), Width);

            // Segment 1→2 exists only once both endpoints are placed; during drawing, point 2
            // follows the cursor.
            yield return context.Line12 = DateTime1 == DateTime.MinValue || DateTime2 == DateTime.MinValue ? null :
                new Primitive_Line(chart, pen, DateTime1, Price1, DateTime2, Price2) { AntiAlias = true, Clipped = true };

            yield return context.Line23 = DateTime2 == DateTime.MinValue || DateTime3 == DateTime.MinValue ? null :
                new Primitive_Line(chart, pen, DateTime2, Price2, DateTime3, Price3) { AntiAlias = true, Clipped = true };

            var lines = new List<Primitive_HorizontalRay>();
            // Levels need all three points, because each one is anchored at point 3.
            if (DateTime1 != DateTime.MinValue && DateTime2 != DateTime.MinValue && DateTime3 != DateTime.MinValue)
            {
                foreach (var level in 
                    Levels.SplitWithoutEmptyEntries(" ", StringSplitOptions.RemoveEmptyEntries)
                    .Where(x => x.IsFloat()).Select(x => x.ToDouble(0)))
                {
                    // Example: Price1 = 100, Price2 = 110, Price3 = 105 and level 1.618 give range
                    // 10 and levelPrice 105 + 16.18 = 121.18. A downward first move gives a
                    // negative range, so the levels fall below point 3.
                    var range = Price2 - Price1;
                    var levelPrice = Price3 + range * level;
                    // The ray starts at point 3's time and extends to the right only.
                    var levelLine = new Primitive_HorizontalRay(chart, pen, DateTime3, levelPrice) { AntiAlias = true, Clipped = true , RightRay = true};
                    lines.Add(levelLine);
                    yield return levelLine;
                    // Each level is labelled with its multiplier, not its price, placed just above
                    // the ray.
                    yield return new Primitive_Text(chart, DateTime3, levelPrice, level.ToString(), Locations.Above, multiChart.Settings.ChartFont, Color) { AntiAlias = true, Clipped = true, YOffset = 5 };
                }
            }
            // Replaced on every Draw, so the hit tests see only the levels from the latest render,
            // or none if a point is missing.
            context.LevelLines = lines.ToArray();

            // Triangle is only assigned here, so it is not cleared when a point goes missing.
            if (context.Point1 != null && context.Point2 != null && context.Point3 != null)
            {
                context.Triangle = new Primitive_Triangle(chart, Color, DateTime1, Price1, DateTime2, Price2, DateTime3, Price3) { AntiAlias = true, Clipped = true };
            }
            #endregion
        }
        /// <summary>
        /// Checks the point markers first, then the two segments, then the level rays, and returns
        /// true on the first hit. The text labels are not tested.
        /// </summary>
        protected override bool HitTest(MultiChart multiChart, CurrentContext context)
        {
            if (context.Point1 != null && context.Point1.HitTest(multiChart.MousePoint)) return true;
            if (context.Point2 != null && context.Point2.HitTest(multiChart.MousePoint)) return true;
            if (context.Point3 != null && context.Point3.HitTest(multiChart.MousePoint)) return true;
            if (context.Line12 != null && context.Line12.HitTest(multiChart.MousePoint)) return true;
            if (context.Line23 != null && context.Line23.HitTest(multiChart.MousePoint)) return true;
            foreach (var line in context.LevelLines) if (line.HitTest(multiChart.MousePoint)) return true;

            return false;
        }
        /// <summary>
        /// Same order as HitTest, but tests against a selection rectangle instead of the mouse
        /// position.
        /// </summary>
        protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
        {
            if (context.Point1 != null && context.Point1.HitTest(rectangle)) return true;
            if (context.Point2 != null && context.Point2.HitTest(rectangle)) return true;
            if (context.Point3 != null && context.Point3.HitTest(rectangle)) return true;
            if (context.Line12 != null && context.Line12.HitTest(rectangle)) return true;
            if (context.Line23 != null && context.Line23.HitTest(rectangle)) return true;
            foreach (var line in context.LevelLines) if (line.HitTest(rectangle)) return true;
            return false;
        }

        /// <summary>
        /// Returns the cursor to show for the current mode. While drawing, it also moves the point
        /// that is not yet fixed to follow the mouse.
        /// </summary>
        protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
        {
            #region Prepare chart
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null) return null;
            #endregion

            // The drawing sub-step is chosen by which price is still NA. OnMouseDown copies the
            // fixed point into the next one, so that price stops being NA after each click.
            if (context.Mode == Modes.Drawing)
            {
                if (Price2 == NA)
                {
                    // Before the first click, point 1 tracks the cursor, and the tool takes the
                    // chart under the mouse as its own.
                    var unknownDateTime1 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (!unknownDateTime1.HasValue) return null;
                    DateTime1 = unknownDateTime1.Value;

                    ChartName = chart.Name;
                    Price1 = chart.MagnetPrice(multiChart.MousePoint);
                }
                else if (Price3 == NA)
                {
                    // Points 2 and 3 must lie on the chart where point 1 was placed.
                    if (ChartName != chart.Name) return Cursors.No;
                    var dateTime2 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (!dateTime2.HasValue) return Cursors.No;
                    DateTime2 = dateTime2.Value;

                    Price2 = chart.MagnetPrice(multiChart.MousePoint);
                }
                else
                {
                    if (ChartName != chart.Name) return Cursors.No;
                    var dateTime3 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (!dateTime3.HasValue) return Cursors.No;
                    DateTime3 = dateTime3.Value;

                    Price3 = chart.MagnetPrice(multiChart.MousePoint);
                }
                return Cursors.Cross;
            }
            else if (context.Mode == Modes.Saved)
            {
                if (HitTest(multiChart, context)) return Cursors.Hand;
                return null;
            }
            else if (context.Mode == Modes.Selected)
            {
                // Shows a cross over a vertex and a move cursor inside the triangle; anything else
                // falls through to null.
                if (ChartName != chart.Name) return null;

                if (context.Triangle != null)
                {
                    switch (context.Triangle.DetailedHitTest(multiChart.MousePoint))
                    {
                        case Primitive_Triangle.HitTestResults.Point1:
                        case Primitive_Triangle.HitTestResults.Point2:
                        case Primitive_Triangle.HitTestResults.Point3: return Cursors.Cross;
                        case Primitive_Triangle.HitTestResults.Middle: return Cursors.SizeAll;
                    }
                }
            }
            else if (context.Mode == Modes.Moving)
            {
                if (ChartName != chart.Name) return null;

                if (context.Mover != null)
                    return context.Mover.Move(chart, multiChart.MousePoint);
            }

            return null;
        }
        /// <summary>
        /// Advances the drawing sequence on each click and switches between Saved, Selected and
        /// Moving for a finished tool.
        /// </summary>
        protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
        {
            #region Prepare chart
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null) return null;
            #endregion

            if (context.Mode == Modes.Drawing)
            {
                // sub-mode 1
                if (Price2 == NA)
                {
                    var unknownDateTime1 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (!unknownDateTime1.HasValue) return null;
                    DateTime1 = unknownDateTime1.Value;

                    ChartName = chart.Name;
                    Price1 = chart.MagnetPrice(multiChart.MousePoint);

                    // Seeding point 2 with point 1 makes Price2 non-NA, which moves the next mouse
                    // move and click into the second step, and lets segment 1→2 render at zero
                    // length at once.
                    Price2 = Price1;
                    DateTime2 = DateTime1;
                }
                else if (Price3 == NA)
                {
                    if (ChartName != chart.Name) return Cursors.No;
                    var dateTime2 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (!dateTime2.HasValue) return Cursors.No;
                    DateTime2 = dateTime2.Value;

                    Price2 = chart.MagnetPrice(multiChart.MousePoint);

                    // Point 3 starts on point 2, so the next step is selected and segment 2→3 is
                    // drawn from point 2 while the mouse moves.
                    DateTime3 = DateTime2;
                    Price3 = Price2;
                }
                else
                {
                    if (ChartName != chart.Name) return Cursors.No;
                    var dateTime3 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (!dateTime3.HasValue) return Cursors.No;
                    DateTime3 = dateTime3.Value;

                    Price3 = chart.MagnetPrice(multiChart.MousePoint);

                    // The third click registers the tool with the chart and finishes drawing.
                    multiChart.AddDrawingTool(this);
                    context.Mode = Modes.Saved;
                }
            }
            else if (context.Mode == Modes.Saved)
            {
                // A click on a saved tool selects it only if it hits a point, a segment or a
                // level. A miss leaves it saved.
                if (HitTest(multiChart, context))
                {
                    context.Mode = Modes.Selected;
                    return null;
                }
            }
            else if (context.Mode == Modes.Selected)
            {

                if (context.Triangle != null)
                {
                    switch (context.Triangle.DetailedHitTest(multiChart.MousePoint))
                    {
                        case Primitive_Triangle.HitTestResults.Point1:
                        case Primitive_Triangle.HitTestResults.Point2:
                        case Primitive_Triangle.HitTestResults.Point3:
                        case Primitive_Triangle.HitTestResults.Middle:
                            // The Mover captures the current geometry and which part was grabbed,
                            // so each later Move is computed from this starting state and not
                            // cumulatively.
                            context.Mover = new Mover(this,
                                multiChart.MousePoint,
                                context.Triangle.DetailedHitTest(multiChart.MousePoint));
                            context.Mode = Modes.Moving;

                            // Calling Move at once snaps a grabbed vertex to the cursor. For
                            // Middle the offset is zero at this moment.
                            return context.Mover.Move(chart, multiChart.MousePoint);
                        default:
                            // A click outside the triangle deselects the tool.
                            context.Mode = Modes.Saved;
                            return null;
                    }
                }

                context.Mode = Modes.Saved;
                return null;
            }
            else if (context.Mode == Modes.Moving)
            {
                context.Mode = Modes.Selected;
                return null;
            }

            return null;
        }
        protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
        {
            // Releasing the button ends a drag but keeps the tool selected.
            if (context.Mode == Modes.Moving) context.Mode = Modes.Selected;
            return null;
        }

        /// <summary>
        /// Copies only the timeframes, colour and levels onto the target tool; its points, width
        /// and style are left as they are.
        /// </summary>
        public override void Clone(DrawingTool tool)
        {
            var t = (DrawingTool_FibonacciExtensions)tool;
            t.Timeframes = this.Timeframes;
            t.Color = this.Color;
            t.Levels = this.Levels;
        }

        /// <summary>
        /// Drags one vertex or the whole three-point figure, measured against the state captured
        /// when the drag started.
        /// </summary>
        public class Mover
        {
            private readonly DrawingTool_FibonacciExtensions Tool;
            private readonly Point StartingPoint;
            private readonly DateTime StartingDateTime1;
            private readonly double StartingPrice1;
            private readonly DateTime StartingDateTime2;
            private readonly double StartingPrice2;
            private readonly DateTime StartingDateTime3;
            private readonly double StartingPrice3;
            private readonly Primitive_Triangle.HitTestResults Mode;
            public Mover(DrawingTool_FibonacciExtensions tool, Point point, Primitive_Triangle.HitTestResults mode)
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
                #region Validation
                if (chart.MultiChart.XToDateTime(point.X) == DateTime.MinValue) return Cursors.No;
                #endregion

                if (Mode == Primitive_Triangle.HitTestResults.Point1)
                {
                    // Dragging a single vertex places it at the cursor's time and magnet price,
                    // like a drawing click.
                    var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                    if (!dateTime.HasValue) return Cursors.No;
                    Tool.DateTime1 = dateTime.Value;

                    Tool.Price1 = chart.MagnetPrice(point);

                    return Cursors.Cross;
                }
                else if (Mode == Primitive_Triangle.HitTestResults.Point2)
                {
                    var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                    if (!dateTime.HasValue) return Cursors.No;
                    Tool.DateTime2 = dateTime.Value;

                    Tool.Price2 = chart.MagnetPrice(point);

                    return Cursors.Cross;
                }
                else if (Mode == Primitive_Triangle.HitTestResults.Point3)
                {
                    var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                    if (!dateTime.HasValue) return Cursors.No;
                    Tool.DateTime3 = dateTime.Value;

                    Tool.Price3 = chart.MagnetPrice(point);

                    return Cursors.Cross;
                }
                else if (Mode == Primitive_Triangle.HitTestResults.Middle)
                {
                    // The pixel offset from the drag start is converted to price units with the
                    // chart's value aspect ratio. For example, 30 px down at a ratio of 10 px per
                    // unit gives deltaY = 3.
                    var deltaX = point.X - StartingPoint.X;
                    var deltaY = (point.Y - StartingPoint.Y) / chart.ValueAspectRatio;

                    // Each vertex is shifted in screen X from its original position and mapped
                    // back to a time, so the figure moves by the same pixel distance.
                    var x1 = chart.MultiChart.DateTimeToX(StartingDateTime1) + deltaX;
                    var dateTime1 = chart.MultiChart.XToDateTime(x1);

                    var x2 = chart.MultiChart.DateTimeToX(StartingDateTime2) + deltaX;
                    var dateTime2 = chart.MultiChart.XToDateTime(x2);

                    var x3 = chart.MultiChart.DateTimeToX(StartingDateTime3) + deltaX;
                    var dateTime3 = chart.MultiChart.XToDateTime(x3);
                    #region Validation
                    // If any shifted vertex falls outside the time axis, the figure is left
                    // unchanged and a No cursor is shown.
                    if (!dateTime1.HasValue) return Cursors.No;
                    if (!dateTime2.HasValue) return Cursors.No;
                    if (!dateTime3.HasValue) return Cursors.No;
                    #endregion

                    // Screen Y grows downward, so subtracting deltaY makes a downward drag lower
                    // all three prices by the same amount.
                    Tool.Price1 = StartingPrice1 - deltaY;
                    Tool.Price2 = StartingPrice2 - deltaY;
                    Tool.Price3 = StartingPrice3 - deltaY;

                    #region Alignment correction
                    // On bar charts, the shifted prices are rounded to the chart's precision so
                    // they line up with price steps.
                    if (chart.Type is ChartType_Bars)
                    {
                        Tool.Price1 = EvlaLia.Data.Quotes.Price.Round(Tool.Price1, chart.Precision);
                        Tool.Price2 = EvlaLia.Data.Quotes.Price.Round(Tool.Price2, chart.Precision);
                        Tool.Price3 = EvlaLia.Data.Quotes.Price.Round(Tool.Price3, chart.Precision);
                    }
                    #endregion

                    // Times are written only after all three conversions have succeeded, so the
                    // figure is never partly moved in time.
                    Tool.DateTime1 = dateTime1.Value;
                    Tool.DateTime2 = dateTime2.Value;
                    Tool.DateTime3 = dateTime3.Value;

                    return Cursors.SizeAll;
                }

                return null;
            }
        }
        #endregion
    }
}
