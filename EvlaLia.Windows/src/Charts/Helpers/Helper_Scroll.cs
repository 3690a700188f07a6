/*
 * Pans the charts by dragging inside any of them. Mouse down, when CanScroll allows it, records
 * the point, the chart under the mouse, the horizontal scroll, that chart's vertical scroll and
 * Shift. Each move applies the drag relative to these saved values, and mouse up clears them. The
 * program's DragChartsHorizontally and DragChartsVertically settings choose which directions move.
 * Scrolling is refused while the chart is drawing, while another helper is active, or while a
 * drawing tool on this timeframe is not Saved.
 */
using EvlaLia.Windows.Charts.Primitives;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EvlaLia.Windows.Charts.Helpers
{
    public class Helper_Scroll : Helper
    {
        private Point HitPoint;
        /// <summary>
        /// Width holds the horizontal scroll and Height the vertical scroll at mouse down.
        /// </summary>
        private Size HitScroll;
        private int HitShift;
        /// <summary>
        /// Chart under the mouse at mouse down. Non-null marks an active drag for IsActive.
        /// </summary>
        private Chart ScrollingChart;
        public override IEnumerable<Primitive> Primitives(MultiChart multiChart, GDI gdi)
        {
            yield break;
        }

        public override bool IsActive
        {
            get
            {
                return ScrollingChart != null;
            }
        }

        public override bool HitTest(MultiChart multiChart)
        {
            foreach (Chart chart in multiChart.Charts)
            {
                if (chart.HitTest(multiChart.MousePoint))
                    return true;
            }
            return false;
        }
        public override Cursor OnMouseDown(MultiChart multiChart)
        {
            if (HitTest(multiChart) && CanScroll(multiChart))
            {
                HitPoint = multiChart.MousePoint;
                ScrollingChart = multiChart.GetChart(multiChart.MousePoint);
                HitScroll = new Size(multiChart.HorizontalScroll, ScrollingChart != null ? ScrollingChart.VerticalScroll : 0);
                HitShift = multiChart.Settings.Shift;
            }
            else
            {
                HitPoint = new Point();
                HitScroll = new Size();
                ScrollingChart = null;
            }
            return base.OnMouseDown(multiChart);
        }
        public override Cursor OnMouseMove(MultiChart multiChart)
        {
            if (HitPoint != new Point() && CanScroll(multiChart))
            {
                // The horizontal drag is counted in whole bars, cut toward zero, and is positive
                // when dragging left. For example, start x 500, now 470, spacing 2 plus width 5
                // gives 30/7 = 4. deltaY is in pixels and positive when dragging up.
                int deltaX = (HitPoint.X - multiChart.MousePoint.X) / (multiChart.Settings.BarSpacing + multiChart.Settings.BarWidth);
                int deltaY = (HitPoint.Y - multiChart.MousePoint.Y);

                if (Program.Settings.DragChartsHorizontally)
                {
                    // If Shift is already above 0, or the new scroll would drop below 0, the drag
                    // goes into Shift and the scroll is pinned at 0. For example, scroll 3, shift
                    // 0 and deltaX 5 give 3-5 = -2, so Shift becomes 5-3 = 2, clamped to
                    // 0..PointCount-1.
                    if (multiChart.Settings.Shift > 0 || (HitScroll.Width - deltaX) - HitShift < 0)
                    {
                        multiChart.Settings.Shift = System.Math.Min(multiChart.PointCount - 1, System.Math.Max(0, HitShift + deltaX - HitScroll.Width));
                        multiChart.OnScroll(0);
                    }
                    else
                    {
                        // Otherwise the scroll is the start scroll minus the bars dragged minus
                        // the start Shift.
                        multiChart.OnScroll(HitScroll.Width - deltaX - HitShift);
                    }
                }

                if (Program.Settings.DragChartsVertically && ScrollingChart != null)
                {
                    // Vertical scroll changes by one unit per pixel, the opposite way to deltaY.
                    ScrollingChart.VerticalScroll = HitScroll.Height - deltaY;
                }

                // Redraws and returns the hand cursor only when at least one drag direction is
                // enabled.
                if (Program.Settings.DragChartsHorizontally || Program.Settings.DragChartsVertically)
                {
                    multiChart.OnUpdated();
                    return Cursors.Hand;
                }
            }

            return base.OnMouseMove(multiChart);
        }

        private bool CanScroll(MultiChart multiChart)
        {
            if (multiChart.IsDrawing)
            {
                return false;
            }

            if (multiChart.Helpers.Where(x => x != this).Any(x => x.IsActive))
            {
                return false;
            }

            if (multiChart.DrawingTools != null)
            {
                // Any tool whose context mode is not Saved and whose timeframes include the
                // current one blocks panning.
                if (multiChart.DrawingTools.Where(x => x != null).Any(x => x.GetContext(multiChart).Mode != Charts.DrawingTools.DrawingTool.Modes.Saved && EvlaLia.Data.Quotes.Timeframes.TimeframeSet.Contains(x.Timeframes, multiChart.Timeframe)))
                {
                    return false;
                }
            }

            return true;
        }
        public override Cursor OnMouseUp(MultiChart multiChart)
        {
            HitPoint = new Point();
            HitScroll = new Size();
            ScrollingChart = null;
            return base.OnMouseUp(multiChart);
        }
    }
}
