/*
 * Changes horizontal zoom by dragging in the strip below the last chart, between its left and
 * right edges. Mouse down there records the point and the current zoom. Each move sets the zoom
 * from those start values, and mouse up clears the point. A double click in the strip restores the
 * default zoom. An empty HitPoint means no drag is in progress, and IsActive reports that.
 */
using EvlaLia.Windows.Charts.Primitives;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EvlaLia.Windows.Charts.Helpers
{
    public class Helper_HorizontalZoom : Helper
    {
        /// <summary>
        /// Mouse position at the start of the drag; the default Point means no drag.
        /// </summary>
        private Point HitPoint;
        /// <summary>
        /// Zoom at mouse down. Every move adds to this value, not to the latest zoom.
        /// </summary>
        private double HitValue = 1;
        public override IEnumerable<Primitive> Primitives(MultiChart multiChart, GDI gdi)
        {
            yield break;
        }

        public override bool IsActive
        {
            get
            {
                return HitPoint != new Point();
            }
        }
        public override bool HitTest(MultiChart multiChart)
        {
            Chart chart = multiChart.LastChart;

            if (chart == null)
            {
                return false;
            }

            // True only strictly below the last chart's bottom and strictly between its left and
            // right edges.
            return multiChart.MousePoint.Y > chart.Rect.Bottom && multiChart.MousePoint.X > chart.Rect.Left && multiChart.MousePoint.X < chart.Rect.Right;
        }
        public override Cursor OnMouseDown(MultiChart multiChart)
        {
            if (HitTest(multiChart))
            {
                HitPoint = multiChart.MousePoint;
                HitValue = multiChart.Settings.HorizontalZoom;
            }
            else
            {
                HitPoint = new Point();
            }
            return base.OnMouseDown(multiChart);
        }
        public override Cursor OnMouseMove(MultiChart multiChart)
        {
            if (HitPoint != new Point())
            {
                // Drag distance as a share of half the first chart's width, clamped to -1..1. For
                // example, width 800 and a 200 px drag to the right gives 200*2/800 = 0.5.
                double deltaX = System.Math.Min(System.Math.Max((multiChart.MousePoint.X - HitPoint.X) * 2.0 / (multiChart.FirstChart.Rect.Width), -1), 1);
                // New zoom is the start zoom plus Max times that share, clamped to Min..Max and
                // cut to an int. For example, start 10, Max 40 and share 0.5 give 30.
                multiChart.Settings.HorizontalZoom = (int)System.Math.Min(Program.Settings.MaxHorizontalZoom, System.Math.Max(Program.Settings.MinHorizontalZoom, HitValue + Program.Settings.MaxHorizontalZoom * deltaX));
                multiChart.OnUpdated();

                return Cursors.SizeWE;
            }

            // Hovering over the strip shows the resize cursor even without a drag.
            if (HitTest(multiChart))
            {
                return Cursors.SizeWE;
            }

            return base.OnMouseMove(multiChart);
        }
        public override Cursor OnMouseUp(MultiChart multiChart)
        {
            HitPoint = new Point();
            return base.OnMouseUp(multiChart);
        }
        public override Cursor OnMouseDoubleClick(MultiChart multiChart)
        {
            if (HitTest(multiChart))
            {
                // The reset happens only when the double click is inside the strip. The returned
                // cursor is null either way.
                multiChart.Settings.HorizontalZoom = Program.Settings.DefaultHorizontalZoom;
            }
            return null;
        }
    }
}
