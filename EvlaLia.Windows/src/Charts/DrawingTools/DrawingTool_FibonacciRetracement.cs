/*
 * Implements the Fibonacci retracement drawing tool. Two anchors, each a date/time and a price,
 * define a base line, and one horizontal line is drawn for every level percentage in the Levels
 * text. The mouse handlers run a mode state machine kept in the context: two clicks in Drawing
 * mode place the anchors and save the tool, a click on a saved tool selects it, and dragging an
 * anchor or the middle of the base line moves it through a ChannelMover. Draw rebuilds the
 * context's level lines on each call, and the hit tests read those lines under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.DrawingTools
{
    /// <summary>
    /// The anchor fields start at their unset values; Draw produces nothing until both date/times
    /// have been set.
    /// </summary>
    [DrawingToolAttribute("Fibonacci Retracement")]
    public class DrawingTool_FibonacciRetracement : DrawingTool<DrawingTool_FibonacciRetracement.CurrentContext>
    {
        [DateTimeProperty("DateTime1", "Date/time 1")]
        public DateTime DateTime1 = DateTime.MinValue;

        [DoubleProperty("Price1", "Price 1")]
        public double Price1 = -1.7976931348623157E+308;

        [DateTimeProperty("DateTime2", "Date/time 2")]
        public DateTime DateTime2 = DateTime.MinValue;

        /// <summary>
        /// The Drawing-mode handlers compare Price2 with NA to decide whether the first or the
        /// second anchor is being placed.
        /// </summary>
        [DoubleProperty("Price2", "Price 2")]
        public double Price2 = -1.7976931348623157E+308;

        private Color? _color;

        [ColorProperty("Color", "Color")]
        public Color Color
        {
            // On the first read with no colour set, DefaultColor is stored, so later changes to
            // DefaultColor no longer affect this tool.
            get
            {
                return (this._color ?? (this._color = new Color?(this.DefaultColor))).GetValueOrDefault();
            }
            set
            {
                this._color = new Color?(value);
            }
        }

        [EnumProperty("Style", "Style")]
        public LineStyles Style;

        /// <summary>
        /// The editor attribute keeps the width at 1 or more.
        /// </summary>
        [IntProperty("Width", "Width", true, MinValue = 1)]
        public int Width = 2;

        private string _levels;

        [StringProperty("Levels", "Levels")]
        public string Levels
        {
            // Space-separated level percentages. While unset, each read falls back to the current
            // program setting, so changes to that setting show on tools that never had their own
            // levels.
            get
            {
                return this._levels ?? Program.Settings.FibonacciRetracementLevels;
            }
            set
            {
                this._levels = value;
            }
        }

        /// <summary>
        /// Yields nothing until both date/times differ from MinValue and the tool's chart exists.
        /// The base line uses a dashed 1-pixel pen in the None, Selected and Moving modes and a
        /// thinner dotted pen in any other mode. The level lines use the tool's own colour, style
        /// and width.
        /// </summary>
        protected override IEnumerable<EvlaLia.Windows.Charts.Primitives.Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
        {
            if (!(this.DateTime1 == DateTime.MinValue) && !(this.DateTime2 == DateTime.MinValue))
            {
                Chart chart = multiChart.GetChart(this.ChartName);
                if (chart != null)
                {
                    Pen pen = gdi.Pen(this.Color, GDI.StyleToDash(this.Style), this.Width);
                    yield return context.BaseLine = new Primitive_Line(chart, context.Mode == Modes.None || context.Mode == Modes.Selected || context.Mode == Modes.Moving ? gdi.Pen(this.Color, DashStyle.Dash, 1f) : gdi.Pen(this.Color, DashStyle.Dot, 0.5f), this.DateTime1, this.Price1, this.DateTime2, this.Price2) { AntiAlias = true };
                    // The selection points at the two anchors use the chart's drawing-tool colour
                    // rather than the tool's own colour.
                    yield return context.Point1 = new Primitive_SelectionPoint(chart, this.DateTime1, this.Price1, multiChart.Settings.Colors.DrawingToolColor);
                    yield return context.Point2 = new Primitive_SelectionPoint(chart, this.DateTime2, this.Price2, multiChart.Settings.Colors.DrawingToolColor);
                    // The lock is held while the level list is cleared and refilled, because the
                    // hit tests copy the list under the same lock.
                    lock (context.FibonacciLines)
                    {
                        context.FibonacciLines.Clear();
                        // Empty entries left by repeated spaces are dropped, and each remaining
                        // word is parsed as a number.
                        IEnumerable<double> source = from x in this.Levels.SplitWithoutEmptyEntries(" ", StringSplitOptions.RemoveEmptyEntries)
                                                     select Format.ToDouble(x);
                        double diff = this.Price2 - this.Price1;
                        foreach (double level in source)
                        {
                            // diffBars is the bar distance from anchor 1 to anchor 2 and is
                            // negative when anchor 2 is earlier. If anchor 1 is earlier, lines run
                            // from DateTime1 to DateTime2 passed with diffBars to BarCache.Offset.
                            // Otherwise they run from DateTime1 passed with diffBars to Offset, up
                            // to DateTime1. For example, anchors at global bars 10 and 30 give
                            // diffBars 20.
                            int diffBars = multiChart.BarCache.GlobalIndexOf(this.DateTime2) - multiChart.BarCache.GlobalIndexOf(this.DateTime1);
                            DateTime? lineStart = this.DateTime1 < this.DateTime2 ? new DateTime?(this.DateTime1) : multiChart.BarCache.Offset(this.DateTime1, diffBars);
                            DateTime? lineEnd = this.DateTime1 < this.DateTime2 ? multiChart.BarCache.Offset(this.DateTime2, diffBars) : new DateTime?(this.DateTime1);
                            // A level is skipped when either offset gives no date/time.
                            if (lineStart.HasValue && lineEnd.HasValue)
                            {
                                // Level 0 lies at Price2 and level 100 at Price1. For example,
                                // with Price1 100, Price2 120 and level 61.8, diff is 20 and the
                                // price is 120 - 20 * 61.8 / 100 = 107.64. The label shows the
                                // level with one decimal.
                                Primitive_Line line = new Primitive_Line(chart, pen, lineStart.Value, this.Price2 - (diff * level / 100.0), lineEnd.Value, this.Price2 - (diff * level / 100.0))
                                {
                                    RightComment = level.ToString("0.0"),
                                    RightCommentFont = multiChart.Settings.ChartFont,
                                    RightCommentColor = this.Color,
                                    Clipped = true
                                };
                                yield return line;
                                context.FibonacciLines.Add(line);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The tool counts as hit when the pointer touches the base line or any level line drawn
        /// last; the selection points are not tested separately.
        /// </summary>
        protected override bool HitTest(MultiChart multiChart, CurrentContext context)
        {
            if ((context.BaseLine != null) && context.BaseLine.HitTest(multiChart.MousePoint))
                return true;

            lock (context.FibonacciLines)
            {
                foreach (Primitive_Line line in context.FibonacciLines.ToArray())
                {
                    if (line.HitTest(multiChart.MousePoint))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same rule as HitTest, applied to a rectangle instead of the pointer position.
        /// </summary>
        protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
        {
            bool lineHit = (context.BaseLine != null) && context.BaseLine.HitTest(rectangle);
            if (lineHit == true)
                return true;

            lock (context.FibonacciLines)
            {
                foreach (Primitive_Line line in context.FibonacciLines.ToArray())
                {
                    if (line.HitTest(rectangle))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the cursor for the pointer position. In Drawing mode it also moves the anchor
        /// being placed, so the preview follows the pointer. Null means no cursor of its own, which
        /// includes the pointer being over no chart.
        /// </summary>
        protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
        {
            Chart chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null)
                return null;

            switch (context.Mode)
            {
                case DrawingTool.Modes.Drawing:

                    DateTime? dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (!dateTime.HasValue)
                        return null;

                    // Before the first click, the first anchor follows the pointer. After it, the
                    // second anchor follows, but only on the chart where the first was placed;
                    // elsewhere the No cursor is shown.
                    if (this.Price2 == NA)
                    {
                        this.ChartName = chart.Name;
                        this.Price1 = chart.MagnetPrice(multiChart.MousePoint);
                        this.DateTime1 = dateTime.Value;
                    }
                    else
                    {
                        if (this.ChartName != chart.Name)
                            return Cursors.No;
                        this.Price2 = chart.MagnetPrice(multiChart.MousePoint);
                        this.DateTime2 = dateTime.Value;
                    }

                    return Cursors.Cross;

                case DrawingTool.Modes.Saved:

                    if (this.HitTest(multiChart))
                        return Cursors.Hand;

                    break;
                case DrawingTool.Modes.Selected:

                    if (this.ChartName != chart.Name)
                        return null;

                    // In Selected mode the cursor shows what a press would do: Cross over an end
                    // of the base line and SizeAll over its middle.
                    if (context.BaseLine != null)
                    {
                        switch (context.BaseLine.DetailedHitTest(multiChart.MousePoint))
                        {
                            case Primitive_Line.HitTestResults.Point1:
                            case Primitive_Line.HitTestResults.Point2:
                                return Cursors.Cross;
                            case Primitive_Line.HitTestResults.Middle:
                                return Cursors.SizeAll;
                        }
                    }
                    break;
                case DrawingTool.Modes.Moving:

                    if (this.ChartName != chart.Name)
                        return null;

                    return context.Mover.Move(chart, multiChart.MousePoint);
            }

            return null;
        }

        /// <summary>
        /// Advances the mode state machine on a button press; each case below is one step.
        /// </summary>
        protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
        {
            Chart chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null)
                return null;

            switch (context.Mode)
            {
                case DrawingTool.Modes.Drawing:

                    DateTime? dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (!dateTime.HasValue)
                        return null;

                    // First click: both anchors are set to the click, so the preview starts with
                    // zero length, and Price2 no longer marks the first step.
                    if (this.Price2 == NA)
                    {
                        this.ChartName = chart.Name;
                        this.Price1 = chart.MagnetPrice(multiChart.MousePoint);
                        this.DateTime1 = dateTime.Value;

                        this.Price2 = Price1;
                        this.DateTime2 = DateTime1;
                    }
                    else
                    {
                        if (this.ChartName != chart.Name)
                            return Cursors.No;
                        this.Price2 = chart.MagnetPrice(multiChart.MousePoint);
                        this.DateTime2 = dateTime.Value;
                        // The second click fixes anchor 2, hands the tool to the chart to be
                        // added, and leaves Drawing mode.
                        multiChart.AddDrawingTool(this);
                        context.Mode = Modes.Saved;
                    }
                    break;
                case DrawingTool.Modes.Saved:

                    // A click on a saved tool selects it; a click that misses leaves it Saved.
                    if (this.HitTest(multiChart))
                    {
                        context.Mode = Modes.Selected;
                        break;
                    }
                    break;
                case DrawingTool.Modes.Selected:

                    if (context.BaseLine != null)
                    {
                        switch (context.BaseLine.DetailedHitTest(multiChart.MousePoint))
                        {
                            case Primitive_Line.HitTestResults.Point1:
                            case Primitive_Line.HitTestResults.Point2:
                            case Primitive_Line.HitTestResults.Middle:
                                // The mover records the anchors as they are at the press. The
                                // immediate Move with the same point then gives zero shift for
                                // Middle, or sets the grabbed end from the pointer for Point1 and
                                // Point2.
                                context.Mover = new ChannelMover(this, multiChart.MousePoint, context.BaseLine.DetailedHitTest(multiChart.MousePoint));
                                context.Mode = Modes.Moving;
                                return context.Mover.Move(chart, multiChart.MousePoint);
                        }
                        // A press off the base line deselects the tool.
                        context.Mode = Modes.Saved;
                    }
                    break;
                case DrawingTool.Modes.Moving:

                    // A press while already moving ends the move.
                    context.Mode = Modes.Selected;
                    break;
            }

            return null;
        }

        /// <summary>
        /// Releasing the button ends a move and keeps the tool selected.
        /// </summary>
        protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
        {
            if (context.Mode == Modes.Moving)
                context.Mode = Modes.Selected;

            return null;
        }

        /// <summary>
        /// Copies timeframes, style settings and levels to the given tool, which the cast requires
        /// to be a Fibonacci retracement; the anchors and chart name are not copied. Because Levels
        /// falls back to the setting when unset, the copy receives that value as its own fixed
        /// levels.
        /// </summary>
        public override void Clone(DrawingTool tool)
        {
            var newtool = (DrawingTool_FibonacciRetracement)tool;
            newtool.Timeframes = this.Timeframes;
            newtool.Color = this.Color;
            newtool.Style = this.Style;
            newtool.Width = this.Width;
            newtool.Levels = this.Levels;
        }

        public override string Name
        {
            get { return "Fibonacci Retracement".Translate(); }
        }

        /// <summary>
        /// State shared by Draw, the hit tests and the mouse handlers: the primitives drawn last,
        /// the current mode, and the active mover.
        /// </summary>
        public class CurrentContext : Context
        {
            public Primitive_Line BaseLine;
            public Primitive_SelectionPoint Point1;
            public Primitive_SelectionPoint Point2;
            public readonly List<Primitive_Line> FibonacciLines = new List<Primitive_Line>();
            public ChannelMover Mover;
        }

        /// <summary>
        /// Drags the tool relative to the positions it had at the press. Each Move works from those
        /// starting values and the pointer's total offset, not from the previous Move, so repeated
        /// calls do not pile up rounding.
        /// </summary>
        public class ChannelMover
        {
            private readonly DrawingTool_FibonacciRetracement Channel;
            private readonly Point StartingPoint;
            private readonly DateTime StartingDateTime1;
            private readonly double StartingPrice1;
            private readonly DateTime StartingDateTime2;
            private readonly double StartingPrice2;
            private readonly Primitive_Line.HitTestResults Mode;

            public ChannelMover(DrawingTool_FibonacciRetracement channel, Point point, Primitive_Line.HitTestResults mode)
            {
                this.Channel = channel;
                this.StartingPoint = point;
                this.StartingDateTime1 = channel.DateTime1;
                this.StartingPrice1 = channel.Price1;
                this.StartingDateTime2 = channel.DateTime2;
                this.StartingPrice2 = channel.Price2;
                this.Mode = mode;
            }

            public Cursor Move(Chart chart, Point point)
            {
                switch (this.Mode)
                {
                    // Dragging an end moves only that anchor, to the pointer's time and magnet
                    // price.
                    case Primitive_Line.HitTestResults.Point1:

                        DateTime? dateTime1 = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                        if (!dateTime1.HasValue)
                            return null;

                        this.Channel.DateTime1 = dateTime1.Value;
                        this.Channel.Price1 = chart.MagnetPrice(point);
                        return Cursors.Cross;

                    case Primitive_Line.HitTestResults.Point2:

                        DateTime? dateTime2 = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                        if (!dateTime2.HasValue)
                            return null;

                        this.Channel.DateTime2 = dateTime2.Value;
                        this.Channel.Price2 = chart.MagnetPrice(point);
                        return Cursors.Cross;

                    case Primitive_Line.HitTestResults.Middle:

                        // Vertical shift in price units from the pointer's Y change since the
                        // press, using the snapped screen Y when MagnetPrice differs from the raw
                        // price. For example, a drag 30 px down with ValueAspectRatio 10 gives
                        // deltaValue 3, so both prices drop by 3.
                        double deltaValue = ((chart.MagnetPrice(point) != chart.YToValue(chart.ScreenToY(point.Y)) ? chart.YToScreen(chart.ValueToY(chart.MagnetPrice(point))) : point.Y) - this.StartingPoint.Y) / chart.ValueAspectRatio;
                        this.Channel.Price1 = this.StartingPrice1 - deltaValue;
                        this.Channel.Price2 = this.StartingPrice2 - deltaValue;

                        // On bar charts both prices are rounded to the chart's precision.
                        if (chart.Type is ChartType_Bars)
                        {
                            this.Channel.Price1 = EvlaLia.Data.Quotes.Price.Round(this.Channel.Price1, chart.Precision);
                            this.Channel.Price2 = EvlaLia.Data.Quotes.Price.Round(this.Channel.Price2, chart.Precision);
                        }

                        // The horizontal shift is applied in pixels to each starting anchor and
                        // converted back to times. If either time cannot be found, the No cursor
                        // is returned and the times stay as they were.
                        int deltaX = point.X - this.StartingPoint.X;
                        int x1 = chart.MultiChart.DateTimeToX(this.StartingDateTime1) + deltaX;
                        int x2 = chart.MultiChart.DateTimeToX(this.StartingDateTime2) + deltaX;
                        DateTime? newDateTime1 = chart.MultiChart.XToDateTime(x1);
                        DateTime? newDateTime2 = chart.MultiChart.XToDateTime(x2);
                        if (!newDateTime1.HasValue || !newDateTime2.HasValue)
                            return Cursors.No;

                        this.Channel.DateTime1 = newDateTime1.Value;
                        this.Channel.DateTime2 = newDateTime2.Value;

                        return Cursors.SizeAll;
                    default:
                        return null;
                }
            }
        }
    }
}
