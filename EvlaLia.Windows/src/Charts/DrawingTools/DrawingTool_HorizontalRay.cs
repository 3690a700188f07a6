/*
 * Draws a horizontal line from an anchor time and price, with each side able to extend as a ray,
 * plus a selection point at the anchor. Draw stores both primitives in the context. The line's
 * detailed hit test tells whether the mouse is over the anchor point or over the middle of the
 * line. A press on the selected line creates a LineMover that remembers the anchor and the press
 * position. Each later mouse move recomputes the anchor from those starting values until mouse up
 * returns the tool to Selected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Data.Quotes;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.DrawingTools
{
    [DrawingTool("Horizontal Ray")]
    public class DrawingTool_HorizontalRay : DrawingTool<DrawingTool_HorizontalRay.CurrentContext>
    {
        /// <summary>
        /// Primitives from the latest Draw, and the mover for the current or last drag; Mover is
        /// set only by a press in Selected mode.
        /// </summary>
        public class CurrentContext : Context
        {
            public Primitive_HorizontalRay Line;
            public Primitive_SelectionPoint Point;
            public LineMover Mover;
        }

        /// <summary>
        /// Applies a drag to a tool. Positions are computed from the values captured at the press,
        /// not from the previous move, so offsets do not build up across moves.
        /// </summary>
        public class LineMover
        {
            private readonly DrawingTool_HorizontalRay Line;
            private readonly Point StartingPoint;
            private readonly DateTime StartingDateTime;
            private readonly double StartingPrice;

            /// <summary>
            /// The part grabbed at the press; it decides how every later Move behaves.
            /// </summary>
            private readonly Primitive_HorizontalRay.HitTestResults Mode;

            public LineMover(DrawingTool_HorizontalRay line, Point point, Primitive_HorizontalRay.HitTestResults mode)
            {
                Line = line;
                StartingPoint = point;
                StartingDateTime = line.DateTime;
                StartingPrice = line.Price;
                Mode = mode;
            }

            public Cursor Move(Chart chart, Point point)
            {
                switch (Mode)
                {
                    // Dragging the anchor puts it straight under the mouse. If the x position maps
                    // to no time, Cursors.No is returned and the tool is left unchanged.
                    case Primitive_HorizontalRay.HitTestResults.Point:
                        {
                            var dateTime = chart.MultiChart.XToDateTime(chart.MultiChart.ScreenToX(point.X));
                            if (dateTime == null) return Cursors.No;
                            Line.DateTime = dateTime.Value;
                            Line.Price = chart.MagnetPrice(point);
                            return Cursors.Cross;
                        }
                    case Primitive_HorizontalRay.HitTestResults.Middle:
                        // Dragging the middle shifts the price by the vertical offset converted
                        // through the chart's value aspect ratio. The offset is subtracted because
                        // screen y grows downward, so dragging up raises the price.
                        var pd = (point.Y - StartingPoint.Y) / chart.ValueAspectRatio;
                        Line.Price = StartingPrice - pd;
                        // On bar charts the price is rounded to the chart's precision.
                        if (chart.Type is ChartType_Bars)
                        {
                            Line.Price = EvlaLia.Data.Quotes.Price.Round(Line.Price, chart.Precision);
                            Line.Price = EvlaLia.Data.Quotes.Price.Round(Line.Price, chart.Precision);
                        }
                        {
                            // The time moves by the same horizontal offset. If the line was
                            // grabbed at x 300 with the anchor at x 250, dragging to x 340 puts
                            // the anchor at x 290 and takes the time found there.
                            var cd = point.X - StartingPoint.X;
                            var t = chart.MultiChart.DateTimeToX(StartingDateTime) + cd;
                            var dateTime = chart.MultiChart.XToDateTime(t);
                            // If that position has no time, the price change stays, the time does
                            // not change, and Cursors.No is returned.
                            if (dateTime == null) return Cursors.No;
                            Line.DateTime = dateTime.Value;
                        }
                        return Cursors.SizeAll;
                    // None, or any other result, moves nothing and gives no cursor.
                    default:
                        return null;
                }
            }
        }
        #region Properties

        [EnumProperty("LeftEnd", "Left End")]
        public LineEnds LeftEnd = LineEnds.Segment;

        [EnumProperty("RightEnd", "Right End")]
        public LineEnds RightEnd = LineEnds.Ray;

        private Color? _color;

        [ColorProperty("Color", "Color")]
        public Color Color
        {
            get => _color ?? (_color = DefaultColor).Value;
            set => _color = value;
        }
        
        [DoubleProperty("Price", "Price")]
        public double Price = double.MinValue;

        [DateTimeProperty("DateTime", "Date/time")]
        public DateTime DateTime = DateTime.MinValue;

        [EnumProperty("Style", "Style")] 
        public LineStyles Style = LineStyles.Solid;

        [IntProperty("Width", "Width", true, MinValue = 1)]
        public int Width = 2;

        #endregion Properties

        protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
        {
            var chart = multiChart.GetChart(ChartName);

            // Nothing is drawn without a chart or with a zero price; the time is not checked here.
            if ((chart == null) || (Price == 0)) yield break;
            
            var pen = gdi.Pen(Color, GDI.StyleToDash(Style), Width);

            // Only LineEnds.Ray turns on the ray flag for its side; any other value turns it off.
            yield return context.Line = new Primitive_HorizontalRay(chart, pen, DateTime, Price) { LeftRay = LeftEnd == LineEnds.Ray, RightRay = RightEnd == LineEnds.Ray };
            yield return context.Point = new Primitive_SelectionPoint(chart, DateTime, Price, multiChart.Settings.Colors.DrawingToolColor);
        }

        protected override bool HitTest(MultiChart multiChart, CurrentContext context)
        {
            return (context.Line != null) && context.Line.HitTest(multiChart.MousePoint);
        }
        protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
        {
            return (context.Line != null) && context.Line.HitTest(rectangle);
        }

        protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
        {
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null) return null;

            switch (context.Mode)
            {
                case Modes.Drawing:
                    ChartName = chart.Name;
                    Price = chart.MagnetPrice(multiChart.MousePoint);
                    {
                        var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        // While drawing, the anchor follows the mouse; an x position without a
                        // time keeps the previous time.
                        if (dateTime != null) DateTime = dateTime.Value;
                    }
                    break;
                case Modes.Saved:
                    if ((context.Line != null) && context.Line.HitTest(multiChart.MousePoint))
                    {
                        return Cursors.Hand;
                    }
                    break;
                case Modes.Selected:
                    // Selection feedback and moving react only over the tool's own chart.
                    if (ChartName != chart.Name) return null;

                    if (context.Line != null) switch (context.Line.DetailedHitTest(multiChart.MousePoint))
                    {
                        case Primitive_HorizontalRay.HitTestResults.Point:
                            return Cursors.Cross;
                        case Primitive_HorizontalRay.HitTestResults.Middle:
                            return Cursors.HSplit;
                    }
                    break;
                case Modes.Moving:
                    if (ChartName != chart.Name) return null;
                    // The mover sets the new price and time and returns the cursor to show.
                    return context.Mover.Move(chart, multiChart.MousePoint);
            }
            
            return null;
        }
        protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
        {
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null) return null;
            
            switch (context.Mode)
            {
                case Modes.Drawing:
                    ChartName = chart.Name;
                    // Only the price is taken from the press; the time stays as the last mouse
                    // move set it.
                    Price = chart.MagnetPrice(multiChart.MousePoint);

                    multiChart.AddDrawingTool(this);
                    context.Mode = Modes.Saved;
                    break;
                case Modes.Saved:
                    if ((context.Line != null) && context.Line.HitTest(multiChart.MousePoint))
                    {
                        context.Mode = Modes.Selected;
                        return Cursors.HSplit;
                    }
                    break;
                case Modes.Selected:
                    if (context.Line != null) switch (context.Line.DetailedHitTest(multiChart.MousePoint))
                    {
                        case Primitive_HorizontalRay.HitTestResults.Point:
                        case Primitive_HorizontalRay.HitTestResults.Middle:
                            // The hit test is run again to fix the grabbed part, and Move is
                            // applied at once at the press position. For the anchor this snaps it
                            // under the mouse. For the middle the offset is zero, so only the
                            // bar-chart rounding can change the price.
                            context.Mover = new LineMover(this, multiChart.MousePoint, context.Line.DetailedHitTest(multiChart.MousePoint));
                            context.Mode = Modes.Moving;
                            return context.Mover.Move(chart, multiChart.MousePoint);

                        // A press away from the line drops the selection.
                        case Primitive_HorizontalRay.HitTestResults.None:
                            context.Mode = Modes.Saved;
                            return null;
                    }
                    // With no drawn line, or for any other hit result, the mode is left as it is.
                    return null;

                case Modes.Moving:
                    return Cursors.HSplit;
            }
            return null;
        }
        protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
        {
            if (context.Mode == Modes.Moving)
            {
                // The mover stays in the context until the next press replaces it.
                context.Mode = Modes.Selected;
            }

            return null;
        }

        public override void Clone(DrawingTool tool)
        {
            // The target must be a DrawingTool_HorizontalRay or the cast throws. Ray ends, price,
            // time and chart are not copied.
            var t = (DrawingTool_HorizontalRay)tool;
            t.Timeframes = Timeframes;
            t.Color = Color;
            t.Style = Style;
            t.Width = Width;
        }

        #region DrawingTool Members

        public override string Name => EvlaLia.Extentions.Translate("Horizontal Ray");

        #endregion
    }
}
