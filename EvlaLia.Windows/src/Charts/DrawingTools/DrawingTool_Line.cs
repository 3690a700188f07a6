/*
 * Implements a two-point line drawing tool on a chart. Mouse handlers step a mode machine stored
 * in the context. While drawing, point 1 and then point 2 follow the pointer, and two clicks fix
 * them; later a click selects the line, and dragging an endpoint or the body goes through
 * TrendLineMover. Draw rebuilds the line and its two selection points and stores them in the
 * context, which the hit tests and handlers read. The mover writes straight into the tool's public
 * anchor fields.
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

namespace EvlaLia.Windows.Charts.DrawingTools;

[DrawingTool("Line")]
public class DrawingTool_Line : DrawingTool<DrawingTool_Line.CurrentContext>
{
    #region Private Fields

    /// <summary>
    /// Null until Color is first read; the getter then caches DefaultColor, so later changes to
    /// DefaultColor do not reach this tool.
    /// </summary>
    private Color? _color;

    #endregion

    #region Public Fields

    [DateTimeProperty("DateTime1", "Date/time 1")]
    public DateTime DateTime1 = DateTime.MinValue;

    [DoubleProperty("Price1", "Price 1")] public double Price1 = NA;

    /// <summary>
    /// With no initializer, LeftEnd and RightEnd start at the enum's default value.
    /// </summary>
    [EnumProperty("LeftEnd", "Left End")] public LineEnds LeftEnd;
    [DateTimeProperty("DateTime2", "Date/time 2")]
    public DateTime DateTime2 = DateTime.MinValue;

    [DoubleProperty("Price2", "Price 2")] public double Price2 = NA;

    [EnumProperty("RightEnd", "Right End")]
    public LineEnds RightEnd;

    [EnumProperty("Style", "Style")] public LineStyles Style;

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

    public override string Name => "Line".Translate();

    #endregion

    #region Protected Methods

    protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
    {
        // Only the times are checked. Before the first click DateTime2 is still MinValue, so
        // nothing is drawn while point 1 merely follows the pointer.
        if (DateTime1 == DateTime.MinValue || DateTime2 == DateTime.MinValue) yield break;

        var chart = multiChart.GetChart(ChartName);
        if (chart == null) yield break;

        var pen = gdi.Pen(Color, GDI.StyleToDash(Style), Width);
        // The line is anti-aliased and clipped, and its rays follow the end settings. The
        // primitive is kept in the context for the hit tests and mouse handlers.
        yield return context.Line = new Primitive_TrendLine(chart, pen, DateTime1, Price1, DateTime2, Price2)
        {
            AntiAlias = true,
            LeftRay = LeftEnd == LineEnds.Ray,
            RightRay = RightEnd == LineEnds.Ray,
            Clipped = true
        };

        yield return context.Point1 = new Primitive_SelectionPoint(chart, DateTime1, Price1, multiChart.Settings.Colors.DrawingToolColor);
        yield return context.Point2 = new Primitive_SelectionPoint(chart, DateTime2, Price2, multiChart.Settings.Colors.DrawingToolColor);
    }

    /// <summary>
    /// Only the line itself counts for a pointer hit. The rectangle test below also accepts either
    /// selection point.
    /// </summary>
    protected override bool HitTest(MultiChart multiChart, CurrentContext context)
    {
        return context.Line != null && context.Line.HitTest(multiChart.MousePoint);
    }

    protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
    {
        if (context.Point1 != null && context.Point1.HitTest(rectangle)) return true;
        if (context.Point2 != null && context.Point2.HitTest(rectangle)) return true;
        if (context.Line != null && context.Line.HitTest(rectangle)) return true;

        return false;
    }

    /// <summary>
    /// Returns the cursor to show, or null when the pointer is over no chart.
    /// </summary>
    protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
    {
        var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
        if (chart == null) return null;

        switch (context.Mode)
        {
            case Modes.Drawing:
                {
                    // A failed time conversion leaves both anchors unchanged.
                    var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (!dateTime.HasValue) return null;

                    // Price2 stays NA until the first click, so in this phase point 1 follows the
                    // pointer as a preview. After the click, point 2 follows instead, but only on
                    // the chart where point 1 was placed.
                    if (Price2 == NA)
                    {
                        ChartName = chart.Name;
                        Price1 = chart.MagnetPrice(multiChart.MousePoint);
                        DateTime1 = dateTime.Value;
                    }
                    else
                    {
                        if (ChartName != chart.Name) return Cursors.No;

                        Price2 = chart.MagnetPrice(multiChart.MousePoint);
                        DateTime2 = dateTime.Value;
                    }

                    return Cursors.Cross;
                }


            case Modes.Saved:
                {
                    if (context.Line != null && context.Line.HitTest(multiChart.MousePoint))
                        return Cursors.Hand;
                    break;
                }


            case Modes.Selected:
                {
                    // Other charts get no cursor. The line's detailed hit test decides between the
                    // endpoint cursor and the body cursor.
                    if (ChartName != chart.Name) return null;

                    if (context.Line != null)
                        switch (context.Line.DetailedHitTest(multiChart.MousePoint))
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
                    // Drag updates come only from the chart the line belongs to.
                    if (ChartName != chart.Name) return null;
                    if (context.Mover != null)
                        return context.Mover.Move(chart, multiChart.MousePoint);
                    break;
                }
        }

        return null;
    }

    /// <summary>
    /// Advances the mode machine on a button press. In Drawing, two clicks fix the endpoints and
    /// the second registers the tool and switches to Saved. A click on the line selects it. From
    /// Selected, a grab starts a drag and a miss deselects. A press while Moving returns to
    /// Selected.
    /// </summary>
    protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
    {
        var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
        if (chart == null) return null;

        switch (context.Mode)
        {
            case Modes.Drawing:
                {
                    var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (!dateTime.HasValue) return null;

                    if (Price2 == NA)
                    {
                        DateTime1 = dateTime.Value;
                        ChartName = chart.Name;
                        Price1 = chart.MagnetPrice(multiChart.MousePoint);
                        // Copying point 1 into point 2 takes Price2 off NA, which switches both
                        // handlers to the second phase. Draw then shows a zero-length line until
                        // the pointer moves.
                        Price2 = Price1;
                        DateTime2 = DateTime1;
                    }
                    else
                    {
                        // The second click must land on the chart of the first; otherwise the No
                        // cursor is returned and drawing continues.
                        if (ChartName != chart.Name) return Cursors.No;
                        DateTime2 = dateTime.Value;
                        Price2 = chart.MagnetPrice(multiChart.MousePoint);
                        // The tool is registered before the switch to Saved, so it is already on
                        // the chart when it leaves Drawing.
                        multiChart.AddDrawingTool(this);
                        context.Mode = Modes.Saved;
                    }

                    break;
                }


            case Modes.Saved:
                {
                    if (context.Line != null && context.Line.HitTest(multiChart.MousePoint))
                    {
                        context.Mode = Modes.Selected;
                        return null;
                    }

                    break;
                }


            case Modes.Selected:
                {
                    // The line's detailed hit test decides the outcome: a miss returns to Saved,
                    // and an endpoint or body grab starts a drag.
                    if (context.Line != null)
                        switch (context.Line.DetailedHitTest(multiChart.MousePoint))
                        {
                            case Primitive_TrendLine.HitTestResults.None:
                                context.Mode = Modes.Saved;
                                return null;


                            case Primitive_TrendLine.HitTestResults.Point1 or Primitive_TrendLine.HitTestResults.Point2 or Primitive_TrendLine.HitTestResults.Middle:
                                // The mover snapshots the anchors at the press. Calling Move with
                                // the press point at once applies the first frame.
                                context.Mover = new TrendLineMover(this, multiChart.MousePoint, context.Line.DetailedHitTest(multiChart.MousePoint));
                                context.Mode = Modes.Moving;
                                return context.Mover.Move(chart, multiChart.MousePoint);
                        }

                    // With no line primitive, the tool stays Selected.
                    return null;
                }


            // A press while Moving ends the drag.
            case Modes.Moving:
                context.Mode = Modes.Selected;
                return null;
        }

        return null;
    }

    /// <summary>
    /// Releasing the button ends a drag. The mover stays in the context until the next grab
    /// replaces it.
    /// </summary>
    protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
    {
        if (context.Mode == Modes.Moving)
            context.Mode = Modes.Selected;
        return null;
    }


    /// <summary>
    /// Copies only Timeframes and the appearance settings; the anchors and chart name are not
    /// copied. The target must be a DrawingTool_Line, or the cast throws.
    /// </summary>
    public override void Clone(DrawingTool tool)
    {
        var drawingTool = (DrawingTool_Line)tool;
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
    /// the active mover.
    /// </summary>
    public class CurrentContext : Context
    {
        public Primitive_TrendLine Line;
        public Primitive_SelectionPoint Point1;
        public Primitive_SelectionPoint Point2;
        public TrendLineMover Mover;
    }


    /// <summary>
    /// Drags an endpoint or the whole line, always working from the pointer and anchors captured at
    /// the press. Endpoints have no ordering rule here, so they may cross each other in time.
    /// </summary>
    public class TrendLineMover(DrawingTool_Line line, Point point, Primitive_TrendLine.HitTestResults mode)
    {
        private readonly DrawingTool_Line Line = line;
        private readonly Point StartingPoint = point;
        private readonly DateTime StartingDateTime1 = line.DateTime1;
        private readonly double StartingPrice1 = line.Price1;
        private readonly DateTime StartingDateTime2 = line.DateTime2;
        private readonly double StartingPrice2 = line.Price2;
        private readonly Primitive_TrendLine.HitTestResults Mode = mode;

        #region Public Methods

        public Cursor Move(Chart chart, Point point)
        {
            switch (Mode)
            {
                case Primitive_TrendLine.HitTestResults.Point1:
                    {
                        var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                        if (!dateTime.HasValue) return Cursors.No;
                        Line.DateTime1 = dateTime.Value;
                        Line.Price1 = chart.MagnetPrice(point);
                        return Cursors.Cross;
                    }


                case Primitive_TrendLine.HitTestResults.Point2:
                    {
                        var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                        if (!dateTime.HasValue) return Cursors.No;
                        Line.DateTime2 = dateTime.Value;
                        Line.Price2 = chart.MagnetPrice(point);
                        return Cursors.Cross;
                    }


                case Primitive_TrendLine.HitTestResults.Middle:
                    {
                        // If magnetizing moved the price off the raw pointer value, the screen Y
                        // of the magnetized price replaces the pointer Y, so the body snaps
                        // vertically.
                        var yy = chart.MagnetPrice(point) != chart.YToValue(chart.ScreenToY(point.Y)) ? chart.YToScreen(chart.ValueToY(chart.MagnetPrice(point))) : point.Y;

                        // The vertical distance from the press is turned into price by
                        // ValueAspectRatio and subtracted, so a larger screen Y lowers both ends
                        // equally. Example: 30 units at ratio 10000 lowers both prices by 0.003.
                        var dy = (yy - StartingPoint.Y) / chart.ValueAspectRatio;
                        Line.Price1 = StartingPrice1 - dy;
                        Line.Price2 = StartingPrice2 - dy;

                        // On bar charts the shifted prices are rounded to the chart's precision,
                        // so a body drag keeps both anchors on exact price steps.
                        if (chart.Type is ChartType_Bars)
                        {
                            Line.Price1 = Price.Round(Line.Price1, chart.Precision);
                            Line.Price2 = Price.Round(Line.Price2, chart.Precision);
                        }

                        // The screen X delta is added to each anchor's chart X at the press. The
                        // prices are already written when a failed time conversion returns No.
                        var dx = point.X - StartingPoint.X;
                        var xx1 = chart.MultiChart.DateTimeToX(StartingDateTime1) + dx;
                        var xx2 = chart.MultiChart.DateTimeToX(StartingDateTime2) + dx;
                        var dateTime1 = chart.MultiChart.XToDateTime(xx1);
                        var dateTime2 = chart.MultiChart.XToDateTime(xx2);
                        if (!dateTime1.HasValue || !dateTime2.HasValue) return Cursors.No;
                        Line.DateTime1 = dateTime1.Value;
                        Line.DateTime2 = dateTime2.Value;
                        return Cursors.SizeAll;
                    }
            }

            return null;
        }

        #endregion
    }

    #endregion
}
