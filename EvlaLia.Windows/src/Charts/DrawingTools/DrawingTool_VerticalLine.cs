/*
 * Draws a vertical line at a bar time on the first chart of a multi-chart and lets the user place,
 * select and drag it. Placing records the first chart's name in ChartName. After that, drawing,
 * hit tests and every mouse step outside Drawing do nothing when the first chart's name differs,
 * so the line shows only while that chart is first. The line follows the mouse while drawing, and
 * a click saves it. Clicking the saved line selects it, clicking the selected line starts a move,
 * and mouse up returns to selected. Hit tests use the primitive that Draw last stored in the
 * context.
 */
#region Using

using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;

#endregion

namespace EvlaLia.Windows.Charts.DrawingTools
{
    [DrawingTool("Vertical Line")]
    public class DrawingTool_VerticalLine : DrawingTool<DrawingTool_VerticalLine.CurrentContext>
    {
        [DateTimeProperty("DateTime", "Date/time")]
        public System.DateTime DateTime = System.DateTime.MinValue;

        [EnumProperty("Style", "Style")] public LineStyles Style;

        [IntProperty("Width", "Width", MinValue = 1)]
        public int Width = 2;

        private Color? _color;

        [ColorProperty("Color", "Color")]
        public Color Color
        {
            // The first read with no color set stores DefaultColor, so the color stays fixed from
            // then on.
            get => _color ?? (_color = DefaultColor).Value;
            set => _color = value;
        }

        #region Overrides of DrawingTool

        protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
        {
            if (DateTime == System.DateTime.MinValue)
                yield break;
            if(multiChart.FirstChart.Name != ChartName) yield break;
            var pen = gdi.Pen(Color, GDI.StyleToDash(Style), Width);
            yield return context.VerticalLine = new Primitive_VerticalLine(multiChart.FirstChart, pen, DateTime);
        }

        protected override bool HitTest(MultiChart multiChart, CurrentContext context)
        {
            if (multiChart.FirstChart.Name != ChartName) return false;
            return context.VerticalLine != null && context.VerticalLine.HitTest(multiChart.MousePoint);
        }

        protected override bool RectangleHitTest(MultiChart multiChart, CurrentContext context, Rectangle rectangle)
        {
            if (multiChart.FirstChart.Name != ChartName) return false;
            return context.VerticalLine != null && context.VerticalLine.HitTest(rectangle);
        }

        protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
        {
            switch (context.Mode)
            {
                case Modes.Drawing:
                    // While drawing, positions outside the client area are ignored, and a null
                    // time leaves the last position in place.
                    if (!multiChart.ClientHitTest(multiChart.MousePoint))
                        return null;

                    var dt = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (dt != null)
                        DateTime = dt.Value;

                    break;
                case Modes.Saved:
                    if (multiChart.FirstChart.Name != ChartName)
                        return null;
                    if (context.VerticalLine != null && context.VerticalLine.HitTest(multiChart.MousePoint))
                        return Cursors.Hand;
                    break;
                case Modes.Selected:
                    if (multiChart.FirstChart.Name != ChartName)
                        return null;
                    if (context.VerticalLine != null && context.VerticalLine.HitTest(multiChart.MousePoint))
                        return Cursors.VSplit;
                    break;
                case Modes.Moving:
                    if (multiChart.FirstChart.Name != ChartName)
                        return null;
                    var dt2 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (dt2 != null)
                        DateTime = dt2.Value;
                    return Cursors.VSplit;
            }
            return null;
        }

        protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
        {
            switch (context.Mode)
            {
                case Modes.Drawing:
                    if (!multiChart.ClientHitTest(multiChart.MousePoint))
                        return null;
                    var dt = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                    if (dt == null)
                        return null;
                    // ChartName always takes the first chart's name, binding the line to whichever
                    // chart is first when it is placed.
                    ChartName = multiChart.FirstChart.Name;
                    DateTime = dt.Value;
                    multiChart.AddDrawingTool(this);
                    context.Mode = Modes.Saved;
                    break;
                case Modes.Saved:
                    if (multiChart.FirstChart.Name != ChartName)
                        return null;
                    if (context.VerticalLine != null && context.VerticalLine.HitTest(multiChart.MousePoint))
                    {
                        context.Mode = Modes.Selected;
                        return Cursors.VSplit;
                    }
                    break;
                case Modes.Selected:
                    if (multiChart.FirstChart.Name != ChartName)
                        return null;
                    if (context.VerticalLine != null && context.VerticalLine.HitTest(multiChart.MousePoint))
                    {
                        context.Mode = Modes.Moving;
                        return Cursors.VSplit;
                    }
                    // Clicking away from the selected line drops the selection.
                    context.Mode = Modes.Saved;
                    return null;
                case Modes.Moving:
                    if (multiChart.FirstChart.Name != ChartName)
                        return null;
                    return Cursors.VSplit;
            }
            return null;
        }

        protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
        {
            if (multiChart.FirstChart.Name != ChartName)
                return null;
            // Only a move ends here, and other modes are left as they are.
            if (context.Mode == Modes.Moving)
                context.Mode = Modes.Selected;
            return null;
        }

        #endregion

        /// <summary>
        /// Copies timeframes and appearance but not DateTime or ChartName. The cast throws for any
        /// other tool type.
        /// </summary>
        public override void Clone(DrawingTool tool)
        {
            var obj = (DrawingTool_VerticalLine)tool;
            obj.Timeframes = Timeframes;
            obj.Color = Color;
            obj.Style = Style;
            obj.Width = Width;
        }

        #region Overrides of DrawingTool

        public override string Name => "Vertical Line".Translate();

        #endregion

        public class CurrentContext : Context
        {
            public Primitive_VerticalLine VerticalLine;
        }
    }
}
