/*
 * Draws a cross made of a horizontal price level and a vertical time line on one chart, with a
 * selection point where the two meet. Draw yields the three primitives and keeps them in the
 * context. The hit tests and mouse handlers then check them in a fixed order, point first, then
 * horizontal, then vertical, so the point wins where the lines cross. Mouse handlers move the tool
 * through Drawing, Saved, Selected and Moving. A press on a part while selected records that part
 * in MovingMode, and later mouse moves change the price, the time or both according to it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.DrawingTools
{
    [DrawingTool("Cross Line")]
    public class DrawingTool_CrossLine : DrawingTool<DrawingTool_CrossLine.CurrentContext>
    {
        /// <summary>
        /// Primitives from the latest Draw; each stays null until drawn, and every check tests for
        /// that.
        /// </summary>
        public class CurrentContext : Context
        {
            public Primitive_SelectionPoint SelectionPoint;
            public Primitive_HorizontalLevel HorizontalLine;
            public Primitive_VerticalLine VerticalLine;
        }

        /// <summary>
        /// Which part a drag moves: the point moves both price and time, the horizontal line moves
        /// only the price, and the vertical line moves only the time.
        /// </summary>
        private enum MovingModes { SelectionPoint, VerticalLine, HorizontalLine}

        #region Properties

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

            // Nothing is drawn until both a price and a time have been set; DateTime.MinValue here
            // means no time has been chosen yet.
            if ((chart == null) || (Price == 0) || (DateTime == DateTime.MinValue)) yield break;

            var pen = gdi.Pen(Color, GDI.StyleToDash(Style), Width);

            yield return context.HorizontalLine = new Primitive_HorizontalLevel(chart, pen, Price, chart.Settings.Colors.DrawingToolTextColor);
            yield return context.VerticalLine = new Primitive_VerticalLine(chart, pen, DateTime);
            // The selection point sits at the crossing of the two lines, at DateTime and Price.
            yield return context.SelectionPoint = new Primitive_SelectionPoint(chart, DateTime, Price, multiChart.Settings.Colors.DrawingToolColor);
        }

        protected override bool HitTest(MultiChart multiChart, CurrentContext context)
        {
            if ((context.SelectionPoint != null) && context.SelectionPoint.HitTest(multiChart.MousePoint)) return true;
            if ((context.HorizontalLine != null) && context.HorizontalLine.HitTest(multiChart.MousePoint)) return true;
            if ((context.VerticalLine != null) && context.VerticalLine.HitTest(multiChart.MousePoint)) return true;

            return false;
        }
        protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
        {
            // The tool counts as hit when any one of its parts meets the rectangle.
            if ((context.SelectionPoint != null) && context.SelectionPoint.HitTest(rectangle)) return true;
            if ((context.HorizontalLine != null) && context.HorizontalLine.HitTest(rectangle)) return true;
            if ((context.VerticalLine != null) && context.VerticalLine.HitTest(rectangle)) return true;

            return false;
        }

        /// <summary>
        /// Set by OnMouseDown when a move begins, and read by both mouse handlers during Moving. It
        /// is kept on the tool rather than in the context.
        /// </summary>
        private MovingModes MovingMode;

        protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
        {
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null) return null;

            switch (context.Mode)
            {
                case Modes.Drawing:
                    // While drawing, whichever chart is under the mouse becomes the tool's chart.
                    ChartName = chart.Name;
                    // The price follows the mouse even outside the client area; only the time
                    // waits for the mouse to be inside it.
                    Price = chart.MagnetPrice(multiChart.MousePoint);
                    if (!multiChart.ClientHitTest(multiChart.MousePoint)) return null;
                    {
                        var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        // If the x position maps to no time, the previous time is kept.
                        if (dateTime != null) DateTime = dateTime.Value;
                    }
                    break;
                case Modes.Saved:
                    if ((context.SelectionPoint != null) && context.SelectionPoint.HitTest(multiChart.MousePoint))
                    {
                        return Cursors.Hand;
                    }
                    if ((context.HorizontalLine != null) && context.HorizontalLine.HitTest(multiChart.MousePoint))
                    {
                        return Cursors.Hand;
                    }
                    if ((context.VerticalLine != null) && context.VerticalLine.HitTest(multiChart.MousePoint))
                    {
                        return Cursors.Hand;
                    }
                    break;
                // The cursor shows which part a press would move: Cross for the point, HSplit for
                // the horizontal line, VSplit for the vertical line.
                case Modes.Selected:
                    if ((context.SelectionPoint != null) && context.SelectionPoint.HitTest(multiChart.MousePoint))
                    {
                        return Cursors.Cross;
                    }
                    if ((context.HorizontalLine != null) && context.HorizontalLine.HitTest(multiChart.MousePoint))
                    {
                        return Cursors.HSplit;
                    }
                    if ((context.VerticalLine != null) && context.VerticalLine.HitTest(multiChart.MousePoint))
                    {
                        return Cursors.VSplit;
                    }
                    break;
                case Modes.Moving:
                    {
                        switch (MovingMode)
                        {
                            case MovingModes.SelectionPoint:
                                // The price changes only over the tool's own chart, while the time
                                // is taken from the MultiChart's x position over any chart.
                                if (ChartName == chart.Name)
                                {
                                    Price = chart.MagnetPrice(multiChart.MousePoint);
                                }
                                {
                                    var time = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                                    if (time != null)DateTime = time.Value;
                                }
                                return Cursors.Cross;

                            case MovingModes.HorizontalLine:
                                if (ChartName == chart.Name)
                                {
                                    Price = chart.MagnetPrice(multiChart.MousePoint);
                                }

                                return Cursors.HSplit;

                            // Time conversion goes through the MultiChart, so this case does not
                            // check the chart name.
                            case MovingModes.VerticalLine:
                                {
                                    var time = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                                    if (time != null) DateTime = time.Value;
                                }

                                return Cursors.VSplit;
                        }
                    }
                    break;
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
                    Price = chart.MagnetPrice(multiChart.MousePoint);
                    // Outside the client area, or where no time matches the x position, the press
                    // returns without adding the tool, so it stays in Drawing. The chart name and
                    // price set here are kept for the next try.
                    if (!multiChart.ClientHitTest(multiChart.MousePoint)) return null;
                    {
                        var dateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        if (dateTime == null) return null;
                        DateTime = dateTime.Value;
                    }

                    multiChart.AddDrawingTool(this);
                    context.Mode = Modes.Saved;
                    break;
                case Modes.Saved:
                    // A press on any part selects the tool and returns the cursor for that part.
                    if ((context.SelectionPoint != null) && context.SelectionPoint.HitTest(multiChart.MousePoint))
                    {
                        context.Mode = Modes.Selected;
                        return Cursors.Cross;
                    }
                    if ((context.HorizontalLine != null) && context.HorizontalLine.HitTest(multiChart.MousePoint))
                    {
                        context.Mode = Modes.Selected;
                        return Cursors.HSplit;
                    }
                    if ((context.VerticalLine != null) && context.VerticalLine.HitTest(multiChart.MousePoint))
                    {
                        context.Mode = Modes.Selected;
                        return Cursors.VSplit;
                    }
                    break;
                case Modes.Selected:
                    if ((context.SelectionPoint != null) && context.SelectionPoint.HitTest(multiChart.MousePoint))
                    {
                        // Records which part was pressed, so that OnMouseMove knows what to move.
                        MovingMode = MovingModes.SelectionPoint;
                        context.Mode = Modes.Moving;
                        return Cursors.Cross;
                    }
                    if ((context.HorizontalLine != null) && context.HorizontalLine.HitTest(multiChart.MousePoint))
                    {
                        MovingMode = MovingModes.HorizontalLine;
                        context.Mode = Modes.Moving;
                        return Cursors.HSplit;
                    }

                    if ((context.VerticalLine != null) && context.VerticalLine.HitTest(multiChart.MousePoint))
                    {
                        MovingMode = MovingModes.VerticalLine;
                        context.Mode = Modes.Moving;
                        return Cursors.VSplit;
                    }

                    // A press away from every part drops the selection.
                    context.Mode = Modes.Saved;
                    return null;

                case Modes.Moving:
                    // Another press during a move only repeats the cursor for the part being
                    // moved.
                    switch (MovingMode)
                    {
                        case MovingModes.SelectionPoint:
                            return Cursors.Cross;
                        case MovingModes.HorizontalLine:
                            return Cursors.HSplit;
                        case MovingModes.VerticalLine:
                            return Cursors.VSplit;

                        default:
                            return Cursors.Cross;
                    }
            }
            return null;
        }
        protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
        {
            if (context.Mode == Modes.Moving)
            {
                // Releasing the button ends the move and leaves the tool selected; MovingMode
                // keeps its last value until the next press sets it.
                context.Mode = Modes.Selected;
            }

            return null;
        }

        public override void Clone(DrawingTool tool)
        {
            // The target must be a DrawingTool_CrossLine or the cast throws. Only timeframes,
            // color, style and width are copied, not price, time or chart.
            var t = (DrawingTool_CrossLine)tool;
            t.Timeframes = Timeframes;
            t.Color = Color;
            t.Style = Style;
            t.Width = Width;
        }

        #region DrawingTool Members

        public override string Name => EvlaLia.Extentions.Translate("Cross Line");

        #endregion
    }
}
