/*
 * Zooms one chart vertically by dragging in the area right of its rectangle, between its top and
 * bottom. Mouse down there records the point and the current zoom. Each move inside the area sets
 * the zoom from those start values, and mouse up clears the point. A double click in the area
 * resets the zoom to 1 and the vertical scroll to 0. Chart must be set before any mouse handler
 * runs, since HitTest reads its Rect.
 */
using EvlaLia.Windows.Charts.Primitives;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EvlaLia.Windows.Charts.Helpers
{
    public class Helper_VerticalZoom : Helper
    {
        private Point HitPoint;
        /// <summary>
        /// Chart's VerticalZoom at mouse down. Every move scales this value, not the latest zoom.
        /// </summary>
        private double HitZoom;
        /// <summary>
        /// The chart this helper zooms. Every hit test and zoom change uses it.
        /// </summary>
        public Chart Chart;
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
            return multiChart.MousePoint.Y > Chart.Rect.Top && multiChart.MousePoint.Y < Chart.Rect.Bottom && multiChart.MousePoint.X > Chart.Rect.Right;
        }
        public override Cursor OnMouseDown(MultiChart multiChart)
        {
            // A press outside the area leaves HitPoint unchanged; only OnMouseUp clears it.
            if (HitTest(multiChart))
            {
                HitPoint = multiChart.MousePoint;
                HitZoom = Chart.VerticalZoom;
            }
            return base.OnMouseDown(multiChart);
        }
        public override Cursor OnMouseMove(MultiChart multiChart)
        {

            // Zoom changes only while the cursor is inside the area. Leaving it pauses the drag,
            // but the start values are kept for when it returns.
            if (HitTest(multiChart))
            {
                if (HitPoint != new Point())
                {
                    // Factor is 1 minus the drag as a share of chart height, applied to the
                    // zoom at mouse down on each move. For example, dragging down a quarter of the
                    // height gives 0.75. The result is clamped to Min..Max.
                    Chart.VerticalZoom = System.Math.Min(System.Math.Max((1 - (double)(multiChart.MousePoint.Y - HitPoint.Y) / Chart.Rect.Height) * HitZoom, Program.Settings.MinVerticalZoom), Program.Settings.MaxVerticalZoom);
                }

                return Cursors.SizeNS;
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
                // Both zoom and scroll are reset, so the chart goes back to its unzoomed,
                // unscrolled view.
                Chart.VerticalZoom = 1;
                Chart.VerticalScroll = 0;
              
                return Cursors.SizeNS;
                
            }
            return base.OnMouseDoubleClick(multiChart);
        }
    }
}
