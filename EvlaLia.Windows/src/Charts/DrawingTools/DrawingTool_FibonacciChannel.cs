/*
 * Draws a Fibonacci channel on a chart: a base trend line through two anchor points, a parallel
 * channel line whose offset comes from a third anchor, and further parallel lines at user-set
 * multiples of that offset. Mouse handlers move the tool through Drawing, Saved, Selected and
 * Moving modes. The first click places point 1, the second fixes point 2, derives point 3 and
 * registers the tool. Later drags go through ChannelMover, which shifts the endpoints or the whole
 * line, or through ChannelResizer, which moves point 3. Draw stores the primitives it creates in
 * CurrentContext, and the hit tests and mouse handlers read them back from there.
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
    [DrawingTool("Fibonacci Channel")]
    public class DrawingTool_FibonacciChannel : DrawingTool<DrawingTool_FibonacciChannel.CurrentContext>
    {
        /// <summary>
        /// DateTime.MinValue here means unset, and Draw yields nothing until all three dates have
        /// been set.
        /// </summary>
        [DateTimeProperty("DateTime1", "Date/time 1")]
        public DateTime DateTime1 = DateTime.MinValue;

        [DoubleProperty("Price1", "Price 1")]
        public double Price1 = Double.MinValue;

        /// <summary>
        /// Only the Ray value matters: it sets LeftRay on every line drawn, including the channel
        /// and level lines, and RightEnd does the same for RightRay.
        /// </summary>
        [EnumProperty("LeftEnd", "Left End")]
        public LineEnds LeftEnd = LineEnds.Ray;

        [DateTimeProperty("DateTime2", "Date/time 2")]
        public DateTime DateTime2 = DateTime.MinValue;

        [DoubleProperty("Price2", "Price 2")]
        public double Price2 = Double.MinValue;

        /// <summary>
        /// Point 3 is not on the base line. Its vertical distance from the line through points 1
        /// and 2 sets the channel width, so moving points 1 or 2 also changes the width.
        /// </summary>
        [DateTimeProperty("DateTime3", "Date/time 3")]
        public DateTime DateTime3 = DateTime.MinValue;

        [EnumProperty("RightEnd", "Right End")]
        public LineEnds RightEnd = LineEnds.Ray;

        [DoubleProperty("Price3", "Price 3")]
        public double Price3 = Double.MinValue;

        [IntProperty("Width", "Width", true, MinValue = 1)]
        public int Width = 2;

        private Color? _color;

        [ColorProperty("Color", "Color")]
        public Color Color
        {
            // The first read stores DefaultColor in the backing field, so a later change to
            // DefaultColor does not affect a tool whose color has already been read.
            get => _color ?? (_color = DefaultColor).Value;
            set => _color = value;
        }

        [EnumProperty("Style", "Style")]
        public LineStyles Style;

        private string _levels;

        [StringProperty("Levels", "Levels")]
        public string Levels
        {
            // Unlike Color, the fallback is not stored, so a tool without its own levels follows
            // changes to the program setting until Levels is assigned.
            get => _levels ?? Program.Settings.FibonacciChannelLevels;
            set => _levels = value;
        }

        /// <summary>
        /// Because it is subtracted after division by ValueAspectRatio, -70 places Price3 at
        /// 70/ratio above the mean of Price1 and Price2.
        /// </summary>
        private const int DefaultDistance_pips = -70;

        /// <summary>
        /// Returns the price offset from the base line to point 3 at DateTime3. It works in chart
        /// x/y units: it fits y = slope*x + b through points 1 and 2, takes y3 minus the line's y
        /// at x3, and divides by the aspect ratio. Example: (0,100) and (100,0) give slope -1 and b
        /// 100; x3=50, y3=20 gives 20-50=-30, and with ratio 3 the result is 10.
        /// </summary>
        private double ChannelWidth(MultiChart multiChart)
        {
            double x1 = multiChart.DateTimeToX(DateTime1);
            double x2 = multiChart.DateTimeToX(DateTime2);
            double x3 = multiChart.DateTimeToX(DateTime3);

            var chart = multiChart.GetChart(ChartName);
            if (chart == null)
                return 0;

            double y1 = chart.ValueToY(Price1);
            double y2 = chart.ValueToY(Price2);
            double y3 = chart.ValueToY(Price3);

            // The difference is truncated to int, so anchors less than one unit apart horizontally
            // count as a vertical line and give width 0 instead of dividing by zero.
            if ((int)(x2 - x1) == 0)
                return 0;

            var slope = (y2 - y1) / (x2 - x1);
            var b = y1 - slope * x1;

            if (chart.ValueAspectRatio == 0)
                return 0;

            // The sign is flipped, so a negative y offset becomes a positive price offset.
            return -((y3 - slope * x3 - b) / chart.ValueAspectRatio);
        }

        protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
        {
            if (DateTime1 == DateTime.MinValue || DateTime2 == DateTime.MinValue || DateTime3 == DateTime.MinValue)
                yield break;

            var chart = multiChart.GetChart(ChartName);
            if (chart == null)
                yield break;

            // One pen is shared by every line of the tool, so Color, Style and Width apply
            // uniformly.
            var pen = gdi.Pen(Color, GDI.StyleToDash(Style), Width);

            yield return context.TrendLine = new Primitive_TrendLine(chart, pen, DateTime1, Price1, DateTime2, Price2)
            {
                LeftRay = (LeftEnd == LineEnds.Ray),
                RightRay = (RightEnd == LineEnds.Ray)
            };

            // The channel line keeps the base line's times and adds the same price offset at both
            // ends, so it stays parallel to the base line.
            yield return context.ChannelLine = new Primitive_TrendLine(chart, pen, DateTime1, Price1 + ChannelWidth(multiChart), DateTime2, Price2 + ChannelWidth(multiChart))
            {
                LeftRay = (LeftEnd == LineEnds.Ray),
                RightRay = (RightEnd == LineEnds.Ray)
            };

            yield return context.Point1 = new Primitive_SelectionPoint(chart, DateTime1, Price1, multiChart.Settings.Colors.DrawingToolColor);
            yield return context.Point2 = new Primitive_SelectionPoint(chart, DateTime2, Price2, multiChart.Settings.Colors.DrawingToolColor);
            yield return context.Point3 = new Primitive_SelectionPoint(chart, DateTime3, Price3, multiChart.Settings.Colors.DrawingToolColor);

            // Draw is an iterator, so the lock stays held while it is suspended at each yield
            // below. The hit tests lock the same list and wait until enumeration finishes or is
            // disposed. The list is rebuilt on every draw.
            lock (context.FibonacciLines)
            {
                context.FibonacciLines.Clear();
                var distances = Levels.SplitWithoutEmptyEntries(" ").Select(x => Format.ToDouble(x, 0)).ToArray();
                foreach (var distance in distances)
                {
                    // Each level line sits at offset width*(1+distance), so distance 0 coincides
                    // with the channel line and -1 with the base line. Example: width 10 with
                    // level 0.618 gives an offset of 16.18.
                    var line = new Primitive_TrendLine(chart, pen, DateTime1, Price1 + ChannelWidth(multiChart) + ChannelWidth(multiChart) * distance, DateTime2, Price2 + ChannelWidth(multiChart) + ChannelWidth(multiChart) * distance)
                    {
                        LeftRay = (LeftEnd == LineEnds.Ray),
                        RightRay = (RightEnd == LineEnds.Ray)
                    };
                    context.FibonacciLines.Add(line);

                    yield return line;
                }
            }
        }

        /// <summary>
        /// Only the lines count as a hit. Selection points are tested separately in the mouse
        /// handlers.
        /// </summary>
        protected override bool HitTest(MultiChart multiChart, CurrentContext context)
        {
            if (context.TrendLine != null && context.TrendLine.HitTest(multiChart.MousePoint))
                return true;

            if (context.ChannelLine != null && context.ChannelLine.HitTest(multiChart.MousePoint))
                return true;

            lock (context.FibonacciLines)
            {
                foreach (var line in context.FibonacciLines)
                {
                    if (line.HitTest(multiChart.MousePoint))
                        return true;
                }
            }

            return false;
        }

        protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
        {
            if (context.TrendLine != null && context.TrendLine.HitTest(rectangle))
                return true;

            if (context.ChannelLine != null && context.ChannelLine.HitTest(rectangle))
                return true;

            lock (context.FibonacciLines)
            {
                foreach (var line in context.FibonacciLines)
                {
                    if (line.HitTest(rectangle))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Per-view state: the primitives from the last Draw, which the hit tests use, plus the
        /// active mover or resizer while dragging.
        /// </summary>
        public class CurrentContext : Context
        {
            public Primitive_TrendLine TrendLine;
            public Primitive_TrendLine ChannelLine;
            public Primitive_SelectionPoint Point1;
            public Primitive_SelectionPoint Point2;
            public Primitive_SelectionPoint Point3;
            public ChannelMover Mover;
            public ChannelResizer Resizer;

            public readonly List<Primitive_TrendLine> FibonacciLines = new List<Primitive_TrendLine>();
        }

        /// <summary>
        /// Returns the cursor to show for the current mode. In Drawing mode it also makes the
        /// unplaced points follow the mouse, and in Moving mode it applies the drag.
        /// </summary>
        protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
        {
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null)
                return null;

            // A zero ratio would make the Price3 formula below divide by zero.
            if (chart.ValueAspectRatio == 0)
                return null;

            switch (context.Mode)
            {
                case Modes.Drawing:
                    ChartName = chart.Name;
                    // Before the first click, point 1 simply follows the mouse.
                    if (Price2 == NA)
                    {
                        var dateTime1 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        if (dateTime1 == null)
                            return null;

                        DateTime1 = dateTime1.Value;
                        Price1 = chart.MagnetPrice(multiChart.MousePoint);
                    }
                    else
                    {
                        var dateTime2 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        // Point 3's time is the midpoint in x of points 1 and 2, using DateTime2
                        // as stored before this move updates it.
                        var dateTime3 = multiChart.XToDateTime((multiChart.DateTimeToX(DateTime1) + multiChart.DateTimeToX(DateTime2)) / 2);
                        if (dateTime2 == null | dateTime3 == null)
                            return null;

                        DateTime2 = dateTime2.Value;
                        DateTime3 = dateTime3.Value;

                        Price2 = chart.MagnetPrice(multiChart.MousePoint);
                        // Example: Price1 1.0, Price2 2.0 and ratio 100 give 1.5 + 70/100 = 2.2.
                        Price3 = (Price1 + Price2) / 2 - DefaultDistance_pips / chart.ValueAspectRatio;

                        // On bar charts Price3 is rounded to the chart's price precision.
                        if (chart.Type is ChartType_Bars)
                            Price3 = Price.Round(Price3, chart.Precision);
                    }

                    return Cursors.Cross;

                case Modes.Saved:
                    if (HitTest(multiChart))
                        return Cursors.Hand;

                    break;

                case Modes.Selected:
                    {
                        if (ChartName != chart.Name)
                            return null;

                        // Point 3 is checked first, so it wins where it overlaps the base line.
                        if (context.Point3 != null && context.Point3.HitTest(multiChart.MousePoint))
                            return Cursors.Cross;
                        if (context.TrendLine != null)
                        {
                            var result = context.TrendLine.DetailedHitTest(multiChart.MousePoint);
                            switch (result)
                            {
                                case Primitive_TrendLine.HitTestResults.Point1:
                                case Primitive_TrendLine.HitTestResults.Point2:
                                    return Cursors.Cross;

                                case Primitive_TrendLine.HitTestResults.Middle:
                                    return Cursors.SizeAll;
                            }
                        }

                        return null;
                    }

                case Modes.Moving:
                    {
                        if (ChartName != chart.Name)
                            return null;

                        // A resizer takes priority over the mover. OnMouseDown clears it for any
                        // drag that does not start on point 3.
                        if (context.Resizer != null)
                            return context.Resizer.Move(chart, multiChart.MousePoint);

                        return context.Mover.Move(chart, multiChart.MousePoint);
                    }
            }

            return null;
        }

        /// <summary>
        /// Advances the mode state machine. In Drawing mode the first click places point 1 and the
        /// second completes the tool. Clicks in Saved and Selected mode select, deselect or start a
        /// drag, and a click while Moving ends the drag.
        /// </summary>
        protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
        {
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null)
                return null;

            switch (context.Mode)
            {
                case Modes.Drawing:
                    if (Price2 == NA)
                    {
                        var dateTime1 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        if (dateTime1 == null)
                            return null;

                        DateTime1 = dateTime1.Value;
                        ChartName = chart.Name;

                        Price1 = chart.MagnetPrice(multiChart.MousePoint);
                        // Collapsing point 2 onto point 1 gives Price2 a real value, so the
                        // following moves and the next click take the second-point branch.
                        Price2 = Price1;

                        DateTime2 = DateTime1;
                    }
                    else
                    {
                        var dateTime2 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        var dateTime3 = multiChart.XToDateTime((multiChart.DateTimeToX(DateTime1) + multiChart.DateTimeToX(DateTime2)) / 2);
                        if (dateTime2 == null | dateTime3 == null)
                            return null;

                        DateTime2 = dateTime2.Value;
                        DateTime3 = dateTime3.Value;

                        Price2 = chart.MagnetPrice(multiChart.MousePoint);
                        Price3 = (Price1 + Price2) / 2 - DefaultDistance_pips / chart.ValueAspectRatio;

                        if (chart.Type is ChartType_Bars)
                            Price3 = Price.Round(Price3, chart.Precision);

                        // The tool is registered with the chart only on the second click, after
                        // all three anchors exist.
                        multiChart.AddDrawingTool(this);

                        context.Mode = Modes.Saved;
                    }

                    break;

                case Modes.Saved:
                    if (HitTest(multiChart))
                    {
                        context.Mode = Modes.Selected;
                        return null;
                    }

                    break;

                case Modes.Selected:
                    {
                        // A press on point 3 starts a resize, which changes only the channel
                        // width.
                        if (context.Point3.HitTest(multiChart.MousePoint))
                        {
                            context.Resizer = new ChannelResizer(this);
                            context.Mode = Modes.Moving;
                            return Cursors.Cross;
                        }

                        // Clears any resizer left from an earlier drag so that the Moving branch
                        // in OnMouseMove uses the new mover.
                        context.Resizer = null;

                        var result = context.TrendLine.DetailedHitTest(multiChart.MousePoint);
                        switch (result)
                        {
                            case Primitive_TrendLine.HitTestResults.None:
                                context.Mode = Modes.Saved;
                                return null;

                            case Primitive_TrendLine.HitTestResults.Point1:
                            case Primitive_TrendLine.HitTestResults.Point2:
                            case Primitive_TrendLine.HitTestResults.Middle:
                                // The mover records the anchors as they are now, and the first
                                // Move is applied at once so the cursor reflects the drag
                                // immediately.
                                context.Mover = new ChannelMover(this, multiChart.MousePoint, context.TrendLine.DetailedHitTest(multiChart.MousePoint));
                                context.Mode = Modes.Moving;
                                return context.Mover.Move(chart, multiChart.MousePoint);
                        }

                        return null;
                    }

                // A click while Moving ends the drag, the same as OnMouseUp.
                case Modes.Moving:
                    context.Mode = Modes.Selected;
                    return null;
            }

            return null;
        }

        protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
        {
            if (context.Mode == Modes.Moving)
                context.Mode = Modes.Selected;

            return null;
        }

        /// <summary>
        /// Drags the base line's anchors. The Mode value picks which end moves, or the whole line
        /// for Middle. Point 3 is left untouched, so the channel width is recomputed from its fixed
        /// position.
        /// </summary>
        public class ChannelMover
        {
            private readonly DrawingTool_FibonacciChannel Channel;
            private readonly Point StartingPoint;
            private readonly DateTime StartingDateTime1;
            private readonly double StartingPrice1;
            private readonly DateTime StartingDateTime2;
            private readonly double StartingPrice2;
            private readonly Primitive_TrendLine.HitTestResults Mode;

            public ChannelMover(DrawingTool_FibonacciChannel channel, Point point, Primitive_TrendLine.HitTestResults mode)
            {
                Channel = channel;
                StartingPoint = point;
                StartingDateTime1 = channel.DateTime1;
                StartingPrice1 = channel.Price1;
                StartingDateTime2 = channel.DateTime2;
                StartingPrice2 = channel.Price2;
                Mode = mode;
            }

            public Cursor Move(Chart chart, Point point)
            {
                switch (Mode)
                {
                    case Primitive_TrendLine.HitTestResults.Point1:
                        // Keeps point 1 strictly before point 2 in time. A null conversion
                        // compares as false here and is caught by the null check below.
                        if (chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X)) >= Channel.DateTime2)
                            return Cursors.No;

                        var dateTime1 = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                        if (dateTime1 == null)
                            return Cursors.No;

                        Channel.DateTime1 = dateTime1.Value;
                        Channel.Price1 = chart.MagnetPrice(point);
                        return Cursors.Cross;

                    case Primitive_TrendLine.HitTestResults.Point2:
                        if (chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X)) <= Channel.DateTime1)
                            return Cursors.No;

                        var dateTime2 = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                        if (dateTime2 == null)
                            return Cursors.No;

                        Channel.DateTime2 = dateTime2.Value;
                        Channel.Price2 = chart.MagnetPrice(point);
                        return Cursors.Cross;

                    case Primitive_TrendLine.HitTestResults.Middle:
                        // Vertical drag distance in screen units. The code uses the raw mouse y
                        // when the magnet leaves the price unchanged, and otherwise the screen y
                        // of the magnetized price.
                        var deltaY_pips = (chart.MagnetPrice(point) == chart.YToValue(chart.ScreenToY(point.Y)) ? point.Y : chart.YToScreen(chart.ValueToY(chart.MagnetPrice(point)))) - StartingPoint.Y;

                        // Example: a 20-unit drag with ratio 100 gives 0.2, and both prices drop
                        // by 0.2 from their starting values.
                        var delta_pips = deltaY_pips / chart.ValueAspectRatio;

                        Channel.Price1 = StartingPrice1 - delta_pips;
                        Channel.Price2 = StartingPrice2 - delta_pips;

                        if (chart.Type is ChartType_Bars)
                        {
                            Channel.Price1 = Price.Round(Channel.Price1, chart.Precision);
                            Channel.Price2 = Price.Round(Channel.Price2, chart.Precision);
                        }

                        // Offsets are applied to the starting positions rather than accumulated,
                        // so repeated Move calls during one drag do not drift.
                        var deltaX = point.X - StartingPoint.X;
                        var newX1 = chart.MultiChart.DateTimeToX(StartingDateTime1) + deltaX;
                        var newX2 = chart.MultiChart.DateTimeToX(StartingDateTime2) + deltaX;

                        var newDateTime1 = chart.MultiChart.XToDateTime(newX1);
                        var newDateTime2 = chart.MultiChart.XToDateTime(newX2);
                        if (newDateTime1 == null || newDateTime2 == null)
                            return Cursors.No;

                        Channel.DateTime1 = newDateTime1.Value;
                        Channel.DateTime2 = newDateTime2.Value;

                        return Cursors.SizeAll;
                }

                return null;
            }
        }

        /// <summary>
        /// Moves point 3 to the mouse without any constraint. The channel and level lines follow
        /// through ChannelWidth.
        /// </summary>
        public class ChannelResizer
        {
            private readonly DrawingTool_FibonacciChannel Channel;

            public ChannelResizer(DrawingTool_FibonacciChannel channel)
            {
                Channel = channel;
            }

            public Cursor Move(Chart chart, Point point)
            {
                var dateTime3 = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                if (dateTime3 == null)
                    return Cursors.No;

                Channel.DateTime3 = dateTime3.Value;
                Channel.Price3 = chart.MagnetPrice(point);

                return Cursors.SizeAll;
            }
        }

        /// <summary>
        /// Copies style settings and timeframes onto another Fibonacci channel, but no anchors.
        /// Reading Levels and Color here resolves their fallbacks, so the target stores fixed
        /// values even where this tool follows the defaults.
        /// </summary>
        public override void Clone(DrawingTool tool)
        {
            var t = (DrawingTool_FibonacciChannel)tool;
            t.Timeframes = Timeframes;
            t.Color = Color;
            t.Style = Style;
            t.Width = Width;
            t.Levels = Levels;
            t.LeftEnd = LeftEnd;
            t.RightEnd = RightEnd;
        }

        /// <summary>
        /// The display name is passed through Translate on every read.
        /// </summary>
        public override string Name => "Fibonacci Channel".Translate();
    }
}
