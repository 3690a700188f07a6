/*
 * Lets the user drag a dashed rectangle on one chart and marks the drawing tools it meets as
 * selected. The first mouse down records a corner and copies it into the second corner. Mouse
 * moves then stretch the second corner, and on each move every tool whose timeframes include the
 * current one is tested against the rectangle in pixels. Mouse up ends the drag by setting the
 * mode to Saved. Draw renders the frame and its two corner points from the four public fields and
 * keeps those primitives in the context.
 */
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EvlaLia.Windows.Charts.DrawingTools
{
    [DrawingToolAttribute("Selection")]
    public class DrawingTool_Selection : DrawingTool<DrawingTool_Selection.CurrentContext>
    {
        [DateTimeProperty("DateTime1", "Date/time 1")]
        public DateTime DateTime1 = DateTime.MinValue;

        [DoubleProperty("Price1", "Price 1")]
        public double Price1 = double.MinValue;

        [DateTimeProperty("DateTime2", "Date/time 2")]
        public DateTime DateTime2 = DateTime.MinValue;

        [DoubleProperty("Price2", "Price 2")]
        public double Price2 = double.MinValue;

        protected override IEnumerable<Primitive> Draw(MultiChart multiChart, GDI gdi, CurrentContext context)
        {
            // Nothing is drawn until both corners have a date, because DateTime.MinValue marks a
            // corner that is not set.
            if (DateTime1 == DateTime.MinValue || DateTime2 == DateTime.MinValue)
                yield break;

            var chart = multiChart.GetChart(ChartName);
            if (chart == null)
                yield break;

            // The assignment keeps the primitive in the context while yielding it, so the context
            // always holds the shapes from the last render.
            yield return context.Rectangle = new Primitive_Rectangle(chart, chart.Settings.Colors.GridTextColor, DateTime1, Price1, DateTime2, Price2)
            {
                Clipped = true,
                Filled = false,
                Style = LineStyles.Dash,
            };

            yield return context.Point1 = new Primitive_SelectionPoint(chart, DateTime1, Price1, multiChart.Settings.Colors.DrawingToolColor);
            yield return context.Point2 = new Primitive_SelectionPoint(chart, DateTime2, Price2, multiChart.Settings.Colors.DrawingToolColor);
        }

        /// <summary>
        /// The selection frame itself never reports a hit, so the pointer can never grab or select
        /// it.
        /// </summary>
        protected override bool HitTest(MultiChart multiChart, CurrentContext context) => false;

        protected override Cursor OnMouseMove(MultiChart multiChart, CurrentContext context)
        {
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null)
                return null;

            switch (context.Mode)
            {
                case Modes.Drawing:
                    // While Price2 equals NA no corner is anchored yet, so the first corner
                    // follows the pointer and takes the name of the chart under it.
                    if (Price2 == NA)
                    {
                        var dateTime1 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        if (!dateTime1.HasValue)
                            return null;
                        DateTime1 = dateTime1.Value;

                        ChartName = chart.Name;
                        Price1 = chart.MagnetPrice(multiChart.MousePoint);
                    }
                    else
                    {
                        // check in same chart
                        if (ChartName != chart.Name)
                            return Cursors.No;

                        var dateTime2 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        if (!dateTime2.HasValue)
                            return Cursors.No;
                        DateTime2 = dateTime2.Value;

                        Price2 = chart.MagnetPrice(multiChart.MousePoint);

                        var p1 = new Point(chart.MultiChart.DateTimeToX(DateTime1), chart.ValueToY(Price1));
                        var p2 = new Point(chart.MultiChart.DateTimeToX(DateTime2), chart.ValueToY(Price2));
                        // The rectangle is built from both corners in pixel space, so tools are
                        // matched against what is on screen rather than in date and price units.
                        var rectangle = Extentions.Rectangle(p1, p2).Normalize();

                        // Only tools shown in the current timeframe are tested. Each one becomes
                        // Selected if it meets the rectangle and Saved otherwise, so shrinking the
                        // frame deselects tools again.
                        foreach (var tool in multiChart.DrawingTools.Where(x => TimeframeSet.Contains(x.Timeframes, multiChart.Timeframe)))
                        {
                            var intersect = tool.RectangleHitTest(multiChart, rectangle);
                            tool.GetContext(multiChart).Mode = intersect ? Modes.Selected : Modes.Saved;
                        }
                    }
                    return Cursors.Cross;

                case Modes.Saved:
                    return null;

                case Modes.Selected:
                    return null;

                case Modes.Moving:
                    return null;
            }

            return null;
        }

		protected override Cursor OnMouseDown(MultiChart multiChart, CurrentContext context)
        {
            var chart = multiChart.FirstOrDefault(x => x.HitTest(multiChart.MousePoint));
            if (chart == null)
                return null;

            switch (context.Mode)
            {
                case Modes.Drawing:
                    // Only a press made before any corner is anchored does anything; later presses
                    // in Drawing mode change nothing.
                    if (Price2 == NA)
                    {
                        var dateTime1 = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                        if (!dateTime1.HasValue)
                            return null;
                        DateTime1 = dateTime1.Value;

                        ChartName = chart.Name;
                        Price1 = chart.MagnetPrice(multiChart.MousePoint);

                        // Copying the first corner into the second makes Price2 differ from NA,
                        // unless Price1 equals NA. That switches OnMouseMove to stretching the
                        // second corner, and Draw can show a frame of zero size at once.
                        Price2 = Price1;
                        DateTime2 = DateTime1;
                    }
                    break;

                case Modes.Saved:
                    return null;

                case Modes.Selected:
                    return null;

                case Modes.Moving:
                    // A press while Moving drops the tool back to Selected.
                    context.Mode = Modes.Selected;
                    return null;
            }

            return null;
        }

        protected override Cursor OnMouseUp(MultiChart multiChart, CurrentContext context)
        {
            // Release ends the drag only after a corner was anchored; a release before any press
            // keeps the Drawing mode.
            if (Price2 != NA)
                context.Mode = Modes.Saved;
            return null;
        }

        public override void Clone(DrawingTool tool)
        {
        }

        /// <summary>
        /// Holds the frame and the corner primitives from the last Draw.
        /// </summary>
        public class CurrentContext : Context
        {
            public Primitive_Rectangle Rectangle;
            public Primitive_SelectionPoint Point1;
            public Primitive_SelectionPoint Point2;
        }

        public override string Name => "Selection".Translate();
    }
}
