/*
 * Implements a chart drawing tool for a price channel: a trend line through two anchor points,
 * plus a parallel line shifted in price to the level of a third point. Mouse handlers drive a mode
 * machine held in the context (Drawing, Saved, Selected, Moving). Two clicks place the anchors;
 * later clicks select the tool, drag it or resize it. Draw rebuilds the line and selection-point
 * primitives and stores them in the context, where the hit tests and mouse handlers read them.
 * ChannelMover and ChannelResizer write straight into the tool's public anchor fields, so the next
 * Draw picks up their changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.DrawingTools;

/// <summary>
/// Anchors start unset (DateTime.MinValue and NA). Draw produces nothing until all three points
/// have values, and Price2 leaving NA is what tells the handlers that the first click has happened.
/// </summary>
[DrawingTool("Channel")]
public class DrawingTool_Channel : DrawingTool<DrawingTool_Channel.CurrentContext>
{
    #region Constants

    /// <summary>
    /// Offset for the provisional third point while drawing. It is divided by the chart's
    /// ValueAspectRatio, so it is in chart Y units, and because it is negative it puts Price3 above
    /// the price midpoint of points 1 and 2. Example: a ratio of 10000 adds 70/10000 = 0.007 to the
    /// midpoint.
    /// </summary>
    private const int DefaultDistance_pips = -70;

    #endregion

    #region Private Fields

    /// <summary>
    /// Null until Color is first read; the getter then caches DefaultColor, so a later change to
    /// DefaultColor does not reach a tool whose color has already been read.
    /// </summary>
    private Color? _color;

    #endregion

    #region Public Fields

    [DateTimeProperty("DateTime1", "Date/time 1")]
    public DateTime DateTime1 = DateTime.MinValue;

    [DoubleProperty("Price1", "Price 1")] public double Price1 = NA;

    /// <summary>
    /// Both ends default to Ray here. The same end settings apply to the trend line and to the
    /// channel line.
    /// </summary>
    [EnumProperty("LeftEnd", "Left End")] public LineEnds LeftEnd = LineEnds.Ray;
    [DateTimeProperty("DateTime2", "Date/time 2")]
    public DateTime DateTime2 = DateTime.MinValue;

    [DoubleProperty("Price2", "Price 2")] public double Price2 = NA;

    [EnumProperty("RightEnd", "Right End")]
    public LineEnds RightEnd = LineEnds.Ray;
    [DateTimeProperty("DateTime3", "Date/time 3")]
    public DateTime DateTime3 = DateTime.MinValue;

    [DoubleProperty("Price3", "Price 3")] public double Price3 = NA;

    [EnumProperty("Style", "Style")] public LineStyles Style;

    /// <summary>
    /// The attribute declares a minimum of 1; nothing in this class clamps the value.
    /// </summary>
    [IntProperty("Width", "Width", true, MinValue = 1)]
    public int Width = 2;

    #endregion

    #region Public Properties

    [ColorProperty("Color", "Color")]
    public Color Color
    {
        get => _color ??= DefaultColor;
        set => _color = value;
    }

    public override string Name => "Channel".Translate();

    #endregion

    #region Private Methods

    /// <summary>
    /// Returns the price offset from the trend line to point 3, measured at point 3's X in chart
    /// X/Y units. m and n are the slope and intercept of the line through points 1 and 2, and y3 -
    /// (m*x3 + n) is how far point 3 lies off that line. Dividing by ValueAspectRatio turns that
    /// distance into price, and the sign is then flipped. Example: points (0,100) and (100,200)
    /// give m = 1 and n = 100; point 3 at (50,130) lies 130 - 150 = -20 off the line, and a ratio
    /// of 1000 gives +0.02.
    /// </summary>
    private double ChannelWidth(MultiChart multiChart)
    {
        var chart = multiChart.GetChart(ChartName);

        if (chart == null) return 0;
        double x1 = multiChart.DateTimeToX(DateTime1);
        double x2 = multiChart.DateTimeToX(DateTime2);
        double x3 = multiChart.DateTimeToX(DateTime3);

        double y1 = chart.ValueToY(Price1);
        double y2 = chart.ValueToY(Price2);
        double y3 = chart.ValueToY(Price3);

        // The int cast truncates, so any X gap strictly between -1 and 1 counts as zero. The
        // result is then no offset rather than a division by a near-zero gap.
        if ((int)(x2 - x1) == 0) return 0;
        var m = (y2 - y1) / (x2 - x1);
        var n = y1 - m * x1;
        // A zero ratio also yields no offset instead of a division by zero.
        if (chart.ValueAspectRatio == 0) return 0;
        return -((y3 - m * x3 - n) / chart.ValueAspectRatio);
    }

    #endregion

    #region Protected Methods

    protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
    {
        // With any anchor missing, no primitives are produced and none of the context fields are
        // assigned.
        if (DateTime1 == DateTime.MinValue || DateTime2 == DateTime.MinValue || DateTime3 == DateTime.MinValue || Price1 == NA || Price2 == NA || Price3 == NA) yield break;

        var chart = multiChart.GetChart(ChartName);
        if (chart == null) yield break;

        // One pen serves both lines, so they always share color, dash style and width.
        var pen = gdi.Pen(Color, GDI.StyleToDash(Style), Width);
        // Each primitive is stored in the context as it is yielded. The hit tests and mouse
        // handlers read these fields, so they see only as much of the sequence as the caller has
        // enumerated.
        yield return context.TrendLine = new Primitive_TrendLine(chart, pen, DateTime1, Price1, DateTime2, Price2)
        {
            LeftRay = LeftEnd == LineEnds.Ray,
            RightRay = RightEnd == LineEnds.Ray
        };

        // The channel line is the trend line shifted by ChannelWidth at both anchors, so it stays
        // parallel and passes the level of point 3. ChannelWidth is evaluated separately for each
        // end.
        yield return context.ChannelLine = new Primitive_TrendLine(chart, pen, DateTime1, Price1 + ChannelWidth(multiChart), DateTime2, Price2 + ChannelWidth(multiChart))
        {
            LeftRay = LeftEnd == LineEnds.Ray,
            RightRay = RightEnd == LineEnds.Ray
        };

        // Markers are drawn for all three anchors. The hit tests consult only the two lines, and
        // only Point3 is checked directly by the mouse handlers.
        yield return context.Point1 = new Primitive_SelectionPoint(chart, DateTime1, Price1, multiChart.Settings.Colors.DrawingToolColor);
        yield return context.Point2 = new Primitive_SelectionPoint(chart, DateTime2, Price2, multiChart.Settings.Colors.DrawingToolColor);
        yield return context.Point3 = new Primitive_SelectionPoint(chart, DateTime3, Price3, multiChart.Settings.Colors.DrawingToolColor);
    }

    /// <summary>
    /// A hit on either line counts; the selection points are not tested here.
    /// </summary>
    protected override bool HitTest(MultiChart multiChart, CurrentContext context)
    {
        if (context.TrendLine != null && context.TrendLine.HitTest(multiChart.MousePoint)) return true;
        if (context.ChannelLine != null && context.ChannelLine.HitTest(multiChart.MousePoint)) return true;

        return false;
    }

    protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
    {
        if (context.TrendLine != null && context.TrendLine.HitTest(rectangle)) return true;
        if (context.ChannelLine != null && context.ChannelLine.HitTest(rectangle)) return true;

        return false;
    }

    /// <summary>
    /// Returns the cursor to show, or null for none. If the pointer is over no chart, nothing
    /// changes.
    /// </summary>
    protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
    {
        var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
        if (chart == null) return null;

        switch (context.Mode)
        {
            // While drawing, the tool follows whichever chart is under the pointer. Before the
            // first click Price2 is still NA, and only the cross cursor is returned. After it,
            // point 2 follows the magnetized pointer, and point 3 is placed at the time midpoint
            // between the anchors, offset from their price midpoint.
            case Modes.Drawing:
                {
                    ChartName = chart.Name;
                    if (Price2 != NA)
                    {
                        Price2 = chart.MagnetPrice(multiChart.MousePoint);
                        // Uses the Price2 just read from the pointer. Example: Price1 1.1000,
                        // Price2 1.1020 and ratio 10000 give 1.1010 + 0.007 = 1.1080.
                        Price3 = (Price1 + Price2) / 2 - DefaultDistance_pips / chart.ValueAspectRatio;
                        var dateTime2 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        // DateTime2 is assigned only after this line, so the midpoint uses
                        // DateTime2 from the previous move or click. Price2 and Price3 are already
                        // updated even if either conversion fails.
                        var dateTime3 = multiChart.XToDateTime((multiChart.DateTimeToX(DateTime1) + multiChart.DateTimeToX(DateTime2)) / 2);
                        if (!dateTime2.HasValue || !dateTime3.HasValue) return null;
                        DateTime2 = dateTime2.Value;
                        DateTime3 = dateTime3.Value;
                    }

                    return Cursors.Cross;
                }


            case Modes.Saved:
                {
                    // Both lines must exist. Hovering either one gives the hand cursor, and a
                    // click there selects the tool in OnMouseDown.
                    if (context.TrendLine != null && context.ChannelLine != null)
                        if (context.TrendLine.HitTest(multiChart.MousePoint) || context.ChannelLine.HitTest(multiChart.MousePoint))
                            return Cursors.Hand;
                    break;
                }


            case Modes.Selected:
                {
                    if (ChartName != chart.Name) return null;

                    // Point3 is checked before the trend line, so its marker wins where the two
                    // overlap. Only the trend line, not the channel line, produces the move
                    // cursors.
                    if (context.Point3 != null && context.Point3.HitTest(multiChart.MousePoint))
                        return Cursors.Cross;

                    if (context.TrendLine != null)
                        switch (context.TrendLine.DetailedHitTest(multiChart.MousePoint))
                        {
                            case Primitive_TrendLine.HitTestResults.Point1 or Primitive_TrendLine.HitTestResults.Point2:
                                return Cursors.Cross;


                            case Primitive_TrendLine.HitTestResults.Middle:
                                return Cursors.SizeAll;
                        }

                    break;
                }


            case Modes.Moving:
                {
                    if (ChartName != chart.Name) return null;
                    // The resizer takes precedence. OnMouseDown sets it only for a grab on point 3
                    // and clears it otherwise, while Mover may still hold an earlier drag.
                    if (context.Resizer != null)
                        return context.Resizer.Move(chart, multiChart.MousePoint);
                    if (context.Mover != null)
                        return context.Mover.Move(chart, multiChart.MousePoint);
                    break;
                }
        }

        return null;
    }

    /// <summary>
    /// Advances the mode machine on a button press. In Drawing, the first click fixes point 1; the
    /// second fixes point 2, registers the tool and switches to Saved. From Saved, a click on
    /// either line selects the tool. From Selected, a click grabs point 3, an anchor or the line
    /// body, and a miss deselects. A press while Moving returns to Selected.
    /// </summary>
    protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
    {
        var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
        if (chart == null) return null;

        switch (context.Mode)
        {
            case Modes.Drawing:
                {
                    if (Price2 == NA)
                    {
                        var dateTime1 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        if (!dateTime1.HasValue) return null;
                        DateTime1 = dateTime1.Value;
                        ChartName = chart.Name;
                        Price1 = chart.MagnetPrice(multiChart.MousePoint);
                        // Copying point 1 into point 2 takes Price2 off NA, which moves both
                        // handlers into the second phase. Draw still shows nothing until a mouse
                        // move sets point 3.
                        Price2 = Price1;
                        DateTime2 = DateTime1;
                    }
                    else
                    {
                        var dateTime2 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        // As in OnMouseMove, the midpoint time is taken from DateTime2 before this
                        // click's value is assigned.
                        var dateTime3 = multiChart.XToDateTime((multiChart.DateTimeToX(DateTime1) + multiChart.DateTimeToX(DateTime2)) / 2);
                        if (!dateTime2.HasValue || !dateTime3.HasValue) return null;
                        DateTime2 = dateTime2.Value;
                        DateTime3 = dateTime3.Value;
                        Price2 = chart.MagnetPrice(multiChart.MousePoint);
                        Price3 = (Price1 + Price2) / 2 - DefaultDistance_pips / chart.ValueAspectRatio;
                        // The tool is registered before the switch to Saved. A failed time
                        // conversion returns earlier and leaves the tool in Drawing.
                        multiChart.AddDrawingTool(this);
                        context.Mode = Modes.Saved;
                    }

                    break;
                }


            case Modes.Saved:
                {
                    // && binds tighter than ||, so this reads as (trend line hit) or (channel line
                    // hit), each guarded for null.
                    if (context.TrendLine != null && context.TrendLine.HitTest(multiChart.MousePoint) || context.ChannelLine != null && context.ChannelLine.HitTest(multiChart.MousePoint))
                    {
                        context.Mode = Modes.Selected;
                        return null;
                    }

                    break;
                }


            case Modes.Selected:
                {
                    // A grab on point 3 starts a resize, and Moving then routes pointer moves to
                    // the resizer.
                    if (context.Point3 != null && context.Point3.HitTest(multiChart.MousePoint))
                    {
                        context.Resizer = new ChannelResizer(this);
                        context.Mode = Modes.Moving;
                        return Cursors.Cross;
                    }

                    // Cleared so that a later trend-line drag reaches the mover in Moving mode.
                    context.Resizer = null;
                    if (context.TrendLine != null)
                        switch (context.TrendLine.DetailedHitTest(multiChart.MousePoint))
                        {
                            case Primitive_TrendLine.HitTestResults.None:
                                context.Mode = Modes.Saved;
                                return null;


                            case Primitive_TrendLine.HitTestResults.Point1 or Primitive_TrendLine.HitTestResults.Point2 or Primitive_TrendLine.HitTestResults.Middle:
                                // The hit test is run again and passed to the mover, which
                                // snapshots the current anchors. Calling Move at once applies the
                                // press position as the first frame.
                                context.Mover = new ChannelMover(this, multiChart.MousePoint, context.TrendLine.DetailedHitTest(multiChart.MousePoint));
                                context.Mode = Modes.Moving;
                                return context.Mover.Move(chart, multiChart.MousePoint);
                        }

                    // A missing trend line, or any other hit result, leaves the tool Selected.
                    return null;
                }


            case Modes.Moving:
                context.Mode = Modes.Selected;
                return null;
        }

        return null;
    }

    /// <summary>
    /// Releasing the button ends a drag. The mover and resizer stay in the context until the next
    /// press replaces or clears them.
    /// </summary>
    protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
    {
        if (context.Mode == Modes.Moving)
            context.Mode = Modes.Selected;
        return null;
    }


    /// <summary>
    /// Copies only Timeframes and the appearance settings; the anchors and chart name are not
    /// copied. The target must be a DrawingTool_Channel, or the cast throws.
    /// </summary>
    public override void Clone(DrawingTool tool)
    {
        var drawingTool = (DrawingTool_Channel)tool;
        drawingTool.Timeframes = Timeframes;

        drawingTool.Color = Color;
        drawingTool.Style = Style;
        drawingTool.Width = Width;

        drawingTool.LeftEnd = LeftEnd;
        drawingTool.RightEnd = RightEnd;
    }

    #endregion

    #region Public Classes

    /// <summary>
    /// State shared by Draw, the hit tests and the mouse handlers: the last drawn primitives and
    /// the active drag helper.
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
    }


    /// <summary>
    /// Drags one anchor or the whole trend line. It records the pointer and both anchors at the
    /// press, and Move always works from that snapshot, not from values it has already changed.
    /// Point 3 is not moved, so the next ChannelWidth measures from the moved line to the unchanged
    /// point 3.
    /// </summary>
    public class ChannelMover
    {
        private readonly DrawingTool_Channel Channel;
        private readonly Point StartingPoint;
        private readonly DateTime StartingDateTime1;
        private readonly double StartingPrice1;
        private readonly DateTime StartingDateTime2;
        private readonly double StartingPrice2;
        private readonly Primitive_TrendLine.HitTestResults Mode;

        public ChannelMover(DrawingTool_Channel channel, Point point, Primitive_TrendLine.HitTestResults mode)
        {
            Channel = channel;
            StartingPoint = point;
            StartingDateTime1 = channel.DateTime1;
            StartingPrice1 = channel.Price1;
            StartingDateTime2 = channel.DateTime2;
            StartingPrice2 = channel.Price2;
            Mode = mode;
        }

        #region Public Methods

        public Cursor Move(Chart chart, Point point)
        {
            switch (Mode)
            {
                case Primitive_TrendLine.HitTestResults.Point1:
                    {
                        // Point 1 must stay strictly earlier than point 2; otherwise the No cursor
                        // refuses the move. A failed conversion compares false here and is then
                        // rejected by the HasValue check.
                        if (chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X)) >= Channel.DateTime2) return Cursors.No;
                        var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                        if (!dateTime.HasValue) return Cursors.No;
                        Channel.DateTime1 = dateTime.Value;
                        Channel.Price1 = chart.MagnetPrice(point);
                        return Cursors.Cross;
                    }


                case Primitive_TrendLine.HitTestResults.Point2:
                    {
                        // Mirror rule: point 2 must stay strictly later than point 1.
                        if (chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X)) <= Channel.DateTime1) return Cursors.No;
                        var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                        if (!dateTime.HasValue) return Cursors.No;
                        Channel.DateTime2 = dateTime.Value;
                        Channel.Price2 = chart.MagnetPrice(point);
                        return Cursors.Cross;
                    }


                case Primitive_TrendLine.HitTestResults.Middle:
                    {
                        // If magnetizing moved the price off the raw pointer value, the screen Y
                        // of the magnetized price is used instead of the pointer Y, so the drag
                        // snaps vertically.
                        var yy = chart.MagnetPrice(point) != chart.YToValue(chart.ScreenToY(point.Y)) ? chart.YToScreen(chart.ValueToY(chart.MagnetPrice(point))) : point.Y;

                        // The vertical distance from the press is turned into price by
                        // ValueAspectRatio. Subtracting it means a larger screen Y lowers both
                        // prices equally. Example: 20 units at ratio 10000 lowers both prices by
                        // 0.002.
                        var dy = (yy - StartingPoint.Y) / chart.ValueAspectRatio;
                        Channel.Price1 = StartingPrice1 - dy;
                        Channel.Price2 = StartingPrice2 - dy;

                        // The screen X delta is added to each anchor's chart X at the press. The
                        // prices are already written when a failed time conversion returns No.
                        var dx = point.X - StartingPoint.X;
                        var xx1 = chart.MultiChart.DateTimeToX(StartingDateTime1) + dx;
                        var xx2 = chart.MultiChart.DateTimeToX(StartingDateTime2) + dx;
                        var dateTime1 = chart.MultiChart.XToDateTime(xx1);
                        var dateTime2 = chart.MultiChart.XToDateTime(xx2);
                        if (!dateTime1.HasValue || !dateTime2.HasValue) return Cursors.No;
                        Channel.DateTime1 = dateTime1.Value;
                        Channel.DateTime2 = dateTime2.Value;
                        return Cursors.SizeAll;
                    }
            }

            return null;
        }

        #endregion
    }


    /// <summary>
    /// Moves point 3 with the pointer, with no ordering rule against the other anchors. The channel
    /// width follows from point 3 on the next Draw.
    /// </summary>
    public class ChannelResizer(DrawingTool_Channel channel)
    {
        private readonly DrawingTool_Channel Channel = channel;

        #region Public Methods

        public Cursor Move(Chart chart, Point point)
        {
            var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
            if (!dateTime.HasValue) return Cursors.No;
            Channel.DateTime3 = dateTime.Value;
            Channel.Price3 = chart.MagnetPrice(point);
            return Cursors.SizeAll;
        }

        #endregion
    }

    #endregion
}
