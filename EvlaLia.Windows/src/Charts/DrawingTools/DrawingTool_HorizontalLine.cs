/*
 * Draws a horizontal price level on one chart of a multi-chart and lets the user place, select and
 * drag it with the mouse. The mouse handlers drive a mode sequence. In Drawing the level follows
 * the cursor's magnet price, and a click registers the tool and saves it. A click on the saved
 * line selects it, a second click on it starts moving, and mouse up returns to selected. Draw
 * stores the primitive it yields in the context and the hit tests read it, so they find nothing
 * until Draw has been enumerated.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;

#endregion

namespace EvlaLia.Windows.Charts.DrawingTools
{
    [DrawingTool("Horizontal Line")]
    public class DrawingTool_HorizontalLine : DrawingTool<DrawingTool_HorizontalLine.CurrentContext>
    {
        #region Variables

        /// <summary>
        /// MinValue marks an unplaced level. Draw itself skips only a zero price or an unknown
        /// chart.
        /// </summary>
        [DoubleProperty("Price", "Price")] public double Price = Double.MinValue;

        [EnumProperty("Style", "Style")] public LineStyles Style;

        [IntProperty("Width", "Width", MinValue = 1)]
        public int Width = 2;

        private Color? _color;

        #endregion

        [ColorProperty("Color", "Color")]
        public Color Color
        {
            // The first read with no color set stores DefaultColor, so later reads keep that color
            // even if the default changes afterwards.
            get => _color ?? (_color = DefaultColor).Value;
            set => _color = value;
        }

        #region Overrides of DrawingTool

        protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
        {
            var chart = multiChart.GetChart(ChartName);
            if (chart == null || Price == 0)
                yield break;

            var pen = gdi.Pen(Color, GDI.StyleToDash(Style), Width);
            // Kept in the context so the hit tests and mouse handlers can test against what was
            // last drawn.
            yield return context.Line = new Primitive_HorizontalLevel(chart, pen, Price,
                chart.Settings.Colors.DrawingToolTextColor, null);
        }

        protected override bool HitTest(MultiChart multiChart, CurrentContext context)
        {
            return context.Line != null && context.Line.HitTest(multiChart.MousePoint);
        }

        protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
        {
            return context.Line != null && context.Line.HitTest(rectangle);
        }

        protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
        {
            // The chart under the cursor decides which pane the handler acts on. Outside every
            // chart nothing changes and no cursor is returned.
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null)
                return null;
            switch (context.Mode)
            {
                case Modes.Drawing:
                    ChartName = chart.Name;
                    Price = chart.MagnetPrice(multiChart.MousePoint);
                    break;
                case Modes.Saved:
                    if (context.Line != null && context.Line.HitTest(multiChart.MousePoint))
                        return Cursors.Hand;
                    break;
                case Modes.Selected:
                    if (context.Line != null && context.Line.HitTest(multiChart.MousePoint))
                        return Cursors.HSplit;
                    break;
                case Modes.Moving:
                    // While moving, only the pane the line belongs to can change the price, but
                    // the split cursor is returned over any pane.
                    if (ChartName == chart.Name)
                        Price = chart.MagnetPrice(multiChart.MousePoint);
                    return Cursors.HSplit;
            }
            return null;
        }

        protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
        {
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if(chart == null) return null;
            switch (context.Mode)
            {
                case Modes.Drawing:
                    ChartName = chart.Name;
                    Price = chart.MagnetPrice(multiChart.MousePoint);
                    multiChart.AddDrawingTool(this);
                    context.Mode = Modes.Saved;
                    break;
                case Modes.Saved:
                    if (context.Line != null && context.Line.HitTest(multiChart.MousePoint))
                    {
                        context.Mode = Modes.Selected;
                        return Cursors.HSplit;
                    }
                    break;
                case Modes.Selected:
                    if (context.Line != null)
                        context.Mode = context.Line.HitTest(multiChart.MousePoint) ? Modes.Moving : Modes.Saved;
                    return context.Mode == Modes.Moving ? Cursors.HSplit : null;
                case Modes.Moving:
                    return Cursors.HSplit;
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

        /// <summary>
        /// Copies only timeframes and appearance onto the given tool, leaving its price and chart
        /// name alone. The cast throws if the tool is another type.
        /// </summary>
        public override void Clone(DrawingTool tool)
        {
            var obj = (DrawingTool_HorizontalLine)tool;
            obj.Timeframes = Timeframes;
            obj.Color = Color;
            obj.Style = Style;
            obj.Width = Width;
        }

        #region Overrides of DrawingTool

        public override string Name => "Horizontal Line".Translate();

        #endregion

        public class CurrentContext : Context
        {
            public Primitive_HorizontalLevel Line;
        }
    }
}
