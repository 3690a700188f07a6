/*
 * Implements a three-point pitchfork drawing tool: three clicks place an anchor and two further
 * points, and drawing then extends a central line from the anchor through the midpoint of the
 * other two, joined to parallel fork lines with filled bands between them. The six date/price
 * fields are the tool's persistent state, and each Draw rebuilds every primitive from them into
 * the per-instance context. The mouse handlers move the context through Drawing, Saved, Selected
 * and Moving modes and read the primitives from the last Draw for hit testing. When a drag starts,
 * a PitchforkMover takes a snapshot of the points, and each mouse move recomputes the points from
 * that snapshot.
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
    [DrawingTool("Pitchfork")]
    public class DrawingTool_Pitchfork : DrawingTool<DrawingTool_Pitchfork.CurrentContext>
    {
        /// <summary>
        /// Per-instance drawing state: the primitives from the latest Draw, which the hit tests
        /// read, plus the active mover while a drag is in progress.
        /// </summary>
        public class CurrentContext : Context
        {
            /// <summary>
            /// Each selection point is null while its date is still DateTime.MinValue, so
            /// PointsHitTest only succeeds once all three exist.
            /// </summary>
            public Primitive_SelectionPoint Point1;
            public Primitive_SelectionPoint Point2;
            public Primitive_SelectionPoint Point3;
            public Primitive_TrendLine CentralLine;
            public Primitive_TrendLine CrossLine;
            /// <summary>
            /// Cleared and refilled on every Draw, and iterated by the hit tests, all under a lock
            /// on this list; being readonly keeps that lock object stable.
            /// </summary>
            public readonly List<Primitive_TrendLine> ForkLines = new List<Primitive_TrendLine>();
            public PitchforkMover Mover;
        }

        /// <summary>
        /// Drags one point or the whole pitchfork, depending on which part was hit when the drag
        /// began.
        /// </summary>
        public class PitchforkMover
        {
            private readonly DrawingTool_Pitchfork Tool;
            private readonly Point StartingPoint;
            private readonly DateTime StartingDateTime1;
            private readonly double StartingPrice1;
            private readonly DateTime StartingDateTime2;
            private readonly double StartingPrice2;
            private readonly DateTime StartingDateTime3;
            private readonly double StartingPrice3;
            private readonly Primitive_Triangle.HitTestResults Mode;

            /// <summary>
            /// Copies all six coordinates at press time so every Move works from the original
            /// position plus the total mouse offset, rather than adding up small per-move deltas.
            /// </summary>
            public PitchforkMover(DrawingTool_Pitchfork tool, Point point, Primitive_Triangle.HitTestResults mode)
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
                // Refuses the move with a "no" cursor when the raw X maps to the default DateTime.
                if(chart.MultiChart.XToDateTime(point.X) == default(DateTime))
                    return Cursors.No;

                switch(Mode)
                {
                    // Point modes place the grabbed point directly under the cursor, snapped to
                    // the magnet price, and leave the other two points alone.
                    case Primitive_Triangle.HitTestResults.Point1:
                        {
                            var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                            if(dateTime == null)
                                return Cursors.No;
                            Tool.DateTime1 = (DateTime)dateTime;
                            Tool.Price1 = chart.MagnetPrice(point);
                            return Cursors.Cross;
                        }
                    case Primitive_Triangle.HitTestResults.Point2:
                        {
                            var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                            if(dateTime == null)
                                return Cursors.No;
                            Tool.DateTime2 = (DateTime)dateTime;
                            Tool.Price2 = chart.MagnetPrice(point);
                            return Cursors.Cross;
                        }
                    case Primitive_Triangle.HitTestResults.Point3:
                        {
                            var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                            if(dateTime == null)
                                return Cursors.No;
                            Tool.DateTime3 = (DateTime)dateTime;
                            Tool.Price3 = chart.MagnetPrice(point);
                            return Cursors.Cross;
                        }
                    case Primitive_Triangle.HitTestResults.Middle:
                        {
                            // Uses the raw cursor Y unless magnet snapping changed the price; in
                            // that case the snapped price is converted back to screen Y so the
                            // vertical offset follows the snapped value.
                            var movedVAR = chart.MagnetPrice(point) == chart.YToValue(chart.ScreenToY(point.Y)) ? point.Y : chart.YToScreen(chart.ValueToY(chart.MagnetPrice(point)));
                            // diffX is a pixel offset applied to each point's X; diffY turns the
                            // pixel offset into a price offset through the chart's value aspect
                            // ratio.
                            var diffX = point.X - StartingPoint.X;
                            var diffY = (movedVAR - StartingPoint.Y)/chart.ValueAspectRatio;

                            // Each starting date is turned into X, shifted by diffX and turned
                            // back. For example, with diffX 15 a point that started at X 200 moves
                            // to the date at X 215. All three conversions are checked before
                            // anything is assigned, so a refused move leaves the tool unchanged.
                            var movedX = chart.MultiChart.DateTimeToX(StartingDateTime1) + diffX;
                            var movedDate = chart.MultiChart.XToDateTime(movedX);
                            if(movedDate == null)
                                return Cursors.No;

                            var movedX2 = chart.MultiChart.DateTimeToX(StartingDateTime2) + diffX;
                            var movedDate2 = chart.MultiChart.XToDateTime(movedX2);
                            if(movedDate2 == null)
                                return Cursors.No;

                            var movedX3 = chart.MultiChart.DateTimeToX(StartingDateTime3) + diffX;
                            var movedDate3 = chart.MultiChart.XToDateTime(movedX3);
                            if(movedDate3 == null)
                                return Cursors.No;

                            // The same price delta is subtracted from all three starting prices,
                            // which keeps the shape's vertical proportions.
                            Tool.Price1 = StartingPrice1 - diffY;
                            Tool.Price2 = StartingPrice2 - diffY;
                            Tool.Price3 = StartingPrice3 - diffY;
                            // Round the prices on bar charts
                            if(chart.Type is ChartType_Bars)
                            {
                                // Bar charts get prices rounded to the chart precision after
                                // shifting, since an unrounded delta can leave values between
                                // ticks.
                                Tool.Price1 = EvlaLia.Data.Quotes.Price.Round(Tool.Price1, chart.Precision);
                                Tool.Price2 = EvlaLia.Data.Quotes.Price.Round(Tool.Price2, chart.Precision);
                                Tool.Price3 = EvlaLia.Data.Quotes.Price.Round(Tool.Price3, chart.Precision);
                            }

                            Tool.DateTime1 = (DateTime)movedDate;
                            Tool.DateTime2 = (DateTime)movedDate2;
                            Tool.DateTime3 = (DateTime)movedDate3;
                            return Cursors.SizeAll;
                        }
                }

                // Reached only for the None mode, where there is nothing to move and no cursor is
                // chosen.
                return null;
            }
        }

        [EnumProperty("Style", "Style")]
        public LineStyles Style;

        private Color? _color;

        [ColorProperty("Color", "Color")]
        public Color Color
        {
            // The first read fixes the color to DefaultColor; after that the stored value is used
            // even if the default changes.
            get { return (_color ?? (_color = DefaultColor)).Value; }
            set { _color = value; }
        }

        /// <summary>
        /// DateTime.MinValue marks a point as not yet placed; Draw skips a point's selection marker
        /// until its date is set.
        /// </summary>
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
        public int Width = 2;

        /// <summary>
        /// Space-separated fork levels as multiples of the offset from the handle midpoint to point
        /// 2; entries that convert to 0 are skipped.
        /// </summary>
        [StringProperty("Levels", "Levels")]
        public string Levels = "0.5 1";

        /// <summary>
        /// Space-separated hex colors, with or without '#', matched in order to the nonzero levels;
        /// levels with no valid color use Color.
        /// </summary>
        [StringProperty("LevelColors", "Level colors")]
        public string LevelColors = "009B00 000099";

        /// <summary>
        /// Lazily yields primitives in drawing order: selection points (possibly null), central
        /// line, cross line, then a band polygon and a fork line on each side for each level.
        /// </summary>
        protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
        {
            var chart = multiChart.GetChart(ChartName);
            if(chart == null)
                yield break;

            // The assignments store each point in the context as it is yielded, so hit tests see
            // the same instances that were drawn.
            yield return context.Point1 = DateTime1 == DateTime.MinValue ? null : new Primitive_SelectionPoint(chart, DateTime1, Price1, multiChart.Settings.Colors.DrawingToolColor);
            yield return context.Point2 = DateTime2 == DateTime.MinValue ? null : new Primitive_SelectionPoint(chart, DateTime2, Price2, multiChart.Settings.Colors.DrawingToolColor);
            yield return context.Point3 = DateTime3 == DateTime.MinValue ? null : new Primitive_SelectionPoint(chart, DateTime3, Price3, multiChart.Settings.Colors.DrawingToolColor);

            // Lines need all three points; while drawing is incomplete only the placed markers are
            // produced.
            if(context.Point1 == null || context.Point2 == null || context.Point3 == null)
                yield break;

            // Main line
            var x1 = multiChart.DateTimeToX(context.Point1.DateTime);
            var y1 = chart.ValueToY(context.Point1.Price);
            // yc comes from the average of the two handle prices and xc from the average of their
            // X positions. For example, handles at X 100 and 140 give xc 120.
            var yc = chart.ValueToY((context.Point2.Price + context.Point3.Price)/2);
            var xc = (multiChart.DateTimeToX(context.Point2.DateTime) + multiChart.DateTimeToX(context.Point3.DateTime))/2;

            var pen = gdi.Pen(Color, GDI.StyleToDash(Style), Width);
            // The central line runs from the anchor to the midpoint; the same pen is shared with
            // the cross line.
            yield return context.CentralLine = new Primitive_TrendLine(chart, pen, new Point(x1, y1), new Point(xc, yc));

            // Cross line
            yield return context.CrossLine = new Primitive_TrendLine(chart, pen, context.Point2.DateTime, context.Point2.Price, context.Point3.DateTime, context.Point3.Price)
            {
                LeftRay = false,
                RightRay = false
            };

            // k and b for the Y = kX + b
            double k = (double)(y1 - yc)/(x1 - xc);
            // k and b describe the central line in pixel space, and every fork line reuses slope
            // k.
            double b = y1 - k*x1;
            // diffX and diffY are the pixel offset from point 2 to the midpoint. Scaled by a
            // level, they put fork origins on the cross line: level 1 lands on point 3 on one side
            // and point 2 on the other, and level 0.5 halfway.
            int diffX = xc - multiChart.DateTimeToX(context.Point2.DateTime);
            int diffY = yc - chart.ValueToY(context.Point2.Price);

            // Fork lines
            Point leftPoint1 = new Point(xc, yc);
            // Each side's first band starts from the central line, running from the midpoint to
            // the right edge of the client area.
            Point leftPoint2 = new Point(multiChart.ClientRect.Width, (int)(k*multiChart.ClientRect.Width + b));
            Point prevRightPoint1 = new Point(xc, yc);
            Point prevRightPoint2 = new Point(multiChart.ClientRect.Width, (int)(k*multiChart.ClientRect.Width + b));
            // The lock keeps hit tests from iterating the list while it is cleared and refilled.
            lock(context.ForkLines)
            {
                context.ForkLines.Clear();

                // Colors
                var forkColors = LevelColors
                    .SplitWithoutEmptyEntries(" ")
                    .Select(x => x.Replace("#", ""))
                    .Select(x => ParseLevelColor(x))
                    .Where(x => x != null)
                    .Select(x => (Color)x)
                    .ToArray();

                // index advances only for nonzero levels, so colors pair with usable levels in
                // order. An unparsable color entry was already dropped, which shifts later colors
                // one level earlier.
                int index = 0;
                foreach(var levelString in Levels.SplitWithoutEmptyEntries(" "))
                {
                    // Falls back to the main color when fewer colors than levels are given.
                    var forkColor = Color;
                    if(index < forkColors.Length)
                        forkColor = forkColors[index];

                    var forkPen = gdi.Pen(forkColor, GDI.StyleToDash(Style), Width);
                    // A level string that fails to convert yields 0 and is then skipped.
                    var level = Format.ToDouble(levelString, 0);
                    
                    if(level != 0)
                    {
                        // The fork origin on this side is the midpoint shifted by the level-scaled
                        // offset; the sum is a double until it is truncated into a Point.
                        var fork1X = xc + diffX * level;
                        var fork1Y = yc + diffY * level;

                        Point left1Point1 = new Point((int)fork1X, (int)fork1Y);
                        // leftdb is how far the origin sits below the central line's value at the
                        // same X; subtracting it at the right edge keeps the fork parallel. For
                        // example, with k 0.5, b 10 and origin (100, 40): 0.5*100+10-40 = 20, so
                        // at width 800 the end Y is 410-20 = 390.
                        double leftdb = k*fork1X + b - fork1Y;
                        Point left1Point2 = new Point(multiChart.ClientRect.Width, (int)(k*multiChart.ClientRect.Width + b - leftdb));

                        // Fills the band between the previous boundary on this side and the new
                        // fork line, so bands adjoin in the order the levels are listed.
                        yield return new Primitive_Polygon(chart, forkColor, new[] { leftPoint1, leftPoint2, left1Point2, left1Point1 })
                        {
                            Clipped = true
                        };

                        // Only the fork lines are kept in the context; band polygons are yielded
                        // but never hit-tested.
                        var forkLine = new Primitive_TrendLine(chart, forkPen, left1Point1, left1Point2)
                        {
                            Clipped = true
                        };
                        context.ForkLines.Add(forkLine);
                        yield return forkLine;


                        // The opposite side mirrors the offset by subtracting it, and then uses
                        // the same parallel construction.
                        var fork2X = xc - diffX * level;
                        var fork2Y = yc - diffY * level;

                        Point right1Point1 = new Point((int)fork2X, (int)fork2Y);
                        double rightdb = k*fork2X + b - fork2Y;
                        Point right1Point2 = new Point(multiChart.ClientRect.Width, (int)(k*multiChart.ClientRect.Width + b - rightdb));

                        yield return new Primitive_Polygon(chart, forkColor, new[] { prevRightPoint1, prevRightPoint2, right1Point2, right1Point1 })
                        {
                            Clipped = true
                        };

                        var forkLine2 = new Primitive_TrendLine(chart, forkPen, right1Point1, right1Point2)
                        {
                            Clipped = true
                        };
                        context.ForkLines.Add(forkLine2);
                        yield return forkLine2;


                        ++index;
                        // This level's fork lines become the inner edges of the next level's
                        // bands.
                        leftPoint1 = left1Point1;
                        leftPoint2 = left1Point2;
                        prevRightPoint1 = right1Point1;
                        prevRightPoint2 = right1Point2;
                    }
                }
            }
        }

        /// <summary>
        /// Prepends '#' and asks ColorConverter for a color; any conversion exception gives null,
        /// which the caller filters out.
        /// </summary>
        private static object ParseLevelColor(string text)
        {
            try
            {
                return new ColorConverter().ConvertFromString("#" + text);
            }
            catch(Exception)
            {
                return null;
            }
        }

        protected override bool HitTest(MultiChart multiChart, CurrentContext context)
        {
            // True when the mouse is over a selection point or over any line from the last Draw.
            return PointsHitTest(multiChart, context) || LinesHitTest(multiChart, context);
        }

        protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
        {
            return PointsHitTest(multiChart, context, rectangle) || LinesHitTest(multiChart, context, rectangle);
        }

        /// <summary>
        /// Reports no hit until all three points exist, even if one of the placed markers is under
        /// the mouse.
        /// </summary>
        private bool PointsHitTest(MultiChart multiChart, CurrentContext context)
        {
            if(context.Point1 == null)
                return false;

            if(context.Point2 == null)
                return false;

            if(context.Point3 == null)
                return false;

            return context.Point1.HitTest(multiChart.MousePoint) || context.Point2.HitTest(multiChart.MousePoint) || context.Point3.HitTest(multiChart.MousePoint);
        }

        protected bool PointsHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
        {
            if(context.Point1 == null)
                return false;

            if(context.Point2 == null)
                return false;

            if(context.Point3 == null)
                return false;

            return context.Point1.HitTest(rectangle) || context.Point2.HitTest(rectangle) || context.Point3.HitTest(rectangle);
        }


        /// <summary>
        /// Checks the central line, then the cross line, then the fork lines; band polygons are not
        /// tested.
        /// </summary>
        private bool LinesHitTest(MultiChart multiChart, CurrentContext context)
        {
            if(context.CentralLine != null && context.CentralLine.HitTest(multiChart.MousePoint))
                return true;

            if(context.CrossLine != null && context.CrossLine.HitTest(multiChart.MousePoint))
                return true;

            lock(context.ForkLines)
            {
                foreach(var forkLine in context.ForkLines)
                {
                    if(forkLine.HitTest(multiChart.MousePoint))
                        return true;
                }
            }

            return false;
        }

        protected bool LinesHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
        {
            if(context.CentralLine != null && context.CentralLine.HitTest(rectangle))
                return true;

            if(context.CrossLine != null && context.CrossLine.HitTest(rectangle))
                return true;

            lock(context.ForkLines)
            {
                foreach(var forkLine in context.ForkLines)
                {
                    if(forkLine.HitTest(rectangle))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Points are checked before lines, so where a point overlaps a line the drag moves that
        /// single point instead of the whole shape.
        /// </summary>
        private Primitive_Triangle.HitTestResults DetailedHitTest(MultiChart multiChart, CurrentContext context)
        {
            if(context.Point1 != null && context.Point1.HitTest(multiChart.MousePoint))
                return Primitive_Triangle.HitTestResults.Point1;

            if(context.Point2 != null && context.Point2.HitTest(multiChart.MousePoint))
                return Primitive_Triangle.HitTestResults.Point2;

            if(context.Point3 != null && context.Point3.HitTest(multiChart.MousePoint))
                return Primitive_Triangle.HitTestResults.Point3;

            if(LinesHitTest(multiChart, context))
                return Primitive_Triangle.HitTestResults.Middle;

            return Primitive_Triangle.HitTestResults.None;
        }

        /// <summary>
        /// Picks the chart under the mouse, then lets the current mode decide what the movement
        /// changes and which cursor to show.
        /// </summary>
        protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
        {
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if(chart == null)
                return null;

            switch(context.Mode)
            {
                case Modes.Drawing:
                    // In drawing mode the stage is inferred from which price is still unset: the
                    // first point follows the mouse before the first click, then the second, then
                    // the third.
                    if(Price2 == NA)
                    {
                        var dateTime1 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        if(dateTime1 == null)
                            return null;
                        DateTime1 = (DateTime)dateTime1;
                        // The chart is fixed at the first stage; later stages and moves refuse any
                        // other chart.
                        ChartName = chart.Name;
                        Price1 = chart.MagnetPrice(multiChart.MousePoint);
                    }
                    else if(Price3 == NA)
                    {
                        if(ChartName != chart.Name)
                            return Cursors.No;
                        var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        if(dateTime == null)
                            return Cursors.No;
                        DateTime2 = (DateTime)dateTime;
                        Price2 = chart.MagnetPrice(multiChart.MousePoint);
                    }
                    else
                    {
                        if(ChartName != chart.Name)
                            return Cursors.No;
                        var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        if(dateTime == null)
                            return Cursors.No;
                        DateTime3 = (DateTime)dateTime;
                        Price3 = chart.MagnetPrice(multiChart.MousePoint);
                    }
                    return Cursors.Cross;
                // An unselected tool only signals that it can be clicked.
                case Modes.Saved:
                    if(HitTest(multiChart))
                        return Cursors.Hand;
                    break;
                // A selected tool shows a cross over a point handle and a move cursor over a line,
                // matching what a press would drag.
                case Modes.Selected:
                    if(ChartName != chart.Name)
                        return null;

                    if(PointsHitTest(multiChart, context))
                        return Cursors.Cross;

                    if(LinesHitTest(multiChart, context))
                        return Cursors.SizeAll;

                    return null;
                case Modes.Moving:
                    if(ChartName != chart.Name)
                        return null;
                    // In Moving mode each mouse move goes to the mover created on mouse down.
                    return context.Mover == null ? null : context.Mover.Move(chart, multiChart.MousePoint);
            }

            return null;
        }

        /// <summary>
        /// Clicks step the mode machine: three clicks finish drawing, a click on the tool selects
        /// it, a click on a selected tool starts a drag, and a click elsewhere deselects it.
        /// </summary>
        protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
        {
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if(chart == null)
                return null;

            switch(context.Mode)
            {
                case Modes.Drawing:
                    if(Price2 == NA)
                    {
                        var dateTime1 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        if(dateTime1 == null)
                            return null;
                        DateTime1 = (DateTime)dateTime1;
                        ChartName = chart.Name;
                        // The first click fixes point 1 and copies it into point 2, so point 2
                        // starts at the anchor and the next events go to the second stage.
                        Price1 = chart.MagnetPrice(multiChart.MousePoint);

                        // Fix default values
                        Price2 = Price1;
                        DateTime2 = DateTime1;
                    }
                    else if(Price3 == NA)
                    {
                        if(ChartName != chart.Name)
                            return Cursors.No;
                        var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        if(dateTime == null)
                            return Cursors.No;
                        DateTime2 = (DateTime)dateTime;
                        // The second click fixes point 2 and seeds point 3 from it, so point 3
                        // then follows the mouse from there.
                        Price2 = chart.MagnetPrice(multiChart.MousePoint);

                        // Fix default values
                        DateTime3 = DateTime2;
                        Price3 = Price2;
                    }
                    else
                    {
                        if(ChartName != chart.Name)
                            return Cursors.No;
                        var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        if(dateTime == null)
                            return Cursors.No;
                        DateTime3 = (DateTime)dateTime;
                        Price3 = chart.MagnetPrice(multiChart.MousePoint);
                        // The third click completes the shape, adds the tool to the multi-chart
                        // and saves it.
                        multiChart.AddDrawingTool(this);
                        context.Mode = Modes.Saved;
                    }
                    break;
                case Modes.Saved:
                    if(HitTest(multiChart))
                    {
                        context.Mode = Modes.Selected;
                        return null;
                    }
                    break;
                case Modes.Selected:
                    if(PointsHitTest(multiChart, context) || LinesHitTest(multiChart, context))
                    {
                        // The detailed hit result decides whether one point or the whole shape
                        // moves; calling Move at once applies the press position, which is a zero
                        // offset for a whole-shape drag.
                        context.Mover = new PitchforkMover(this, multiChart.MousePoint, DetailedHitTest(multiChart, context));
                        context.Mode = Modes.Moving;
                        return context.Mover.Move(chart, multiChart.MousePoint);
                    }

                    // A click away from the selected tool deselects it.
                    context.Mode = Modes.Saved;
                    return null;
                case Modes.Moving:
                    // A press while still moving ends the drag and keeps the tool selected.
                    context.Mode = Modes.Selected;
                    return null;
            }

            return null;
        }

        protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
        {
            // Releasing the button ends a drag, and the tool stays selected.
            if(context.Mode == Modes.Moving)
                context.Mode = Modes.Selected;

            return null;
        }

        public override void Clone(DrawingTool tool)
        {
            // Copies only Timeframes and Color onto the target; points, style, width and levels
            // are left as they are.
            var t = (DrawingTool_Pitchfork)tool;

            t.Timeframes = Timeframes;
            t.Color = Color;
        }

        public override string Name
        {
            // The display name is passed through translation each time it is read.
            get { return "Pitchfork".Translate(); }
        }
    }
}
