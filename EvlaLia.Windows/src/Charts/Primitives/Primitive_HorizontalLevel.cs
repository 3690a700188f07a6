/*
 * Draws a horizontal price level as a line across the chart, a filled price label just right of
 * the chart area, and an optional comment above the line at the left edge. The line is built once
 * in the constructor as a Primitive_Line in screen coordinates, and line drawing and hit testing
 * both defer to it, so the line's screen position is fixed when the level is created.
 */
using System.Drawing;

namespace EvlaLia.Windows.Charts.Primitives
{
    public class Primitive_HorizontalLevel : Primitive
    {
        public readonly double Price;
        public readonly Color TextColor;

        private readonly Primitive_Line Line;
        public string Comment;

        public bool DrawLine = true;

        public Primitive_HorizontalLevel(Chart chart, Pen pen, double price, Color textColor, string comment = null)
            : base(chart)
        {
            // If converting the price to a Y position throws, a zero-length line at the origin is
            // used instead so that construction still succeeds.
            try
            {
                Line = new Primitive_Line(chart, pen, new Point(1, chart.ValueToY(price)), new Point(chart.Rect.Right + 4, chart.ValueToY(price)));
            }
            catch
            {
                Line = new Primitive_Line(chart, pen, new Point(0, 0), new Point(0, 0));
            }

            Price = price;
            TextColor = textColor;
            Comment = comment;
        }

        public override void Draw(GDI gdi)
        {
            var y = Chart.ValueToY(Price);

            // A level whose price falls above or below the chart area draws nothing, including its
            // label and comment.
            if (y < 0 || y > Chart.Rect.Height)
                return;

            // The inner line has its own drawing flags, so they are copied before each draw to
            // follow this level's current state.
            Line.Clipped = Clipped;
            Line.AntiAlias = AntiAlias;
            Line.Highlighted = Highlighted;

            if (DrawLine)
                Line.Draw(gdi);

            var str = Chart.ValueToString(Price);
            var size = gdi.MeasureString(str, MultiChart.Settings.ChartFont, false);
            var size2 = gdi.MeasureString(str, MultiChart.Settings.ChartFont, true);
            var fc = gdi.SolidBrush(Line.Pen.Color);

            using (gdi.Surface.BeginLayer())
            {
                // The label box starts 5 pixels right of the chart area and is vertically centred
                // on the line's screen Y, which is converted back through ScreenToY. Its width
                // comes from the second measurement.
                MultiChart.FillRectangle(gdi, Highlight(gdi, fc), Chart.Rect.Right + 5, MultiChart.ScreenToY(Line.Point1.Y - size.Height / 2), Chart.Rect.Right + 5 + size2.Width, MultiChart.ScreenToY(Line.Point1.Y + size.Height / 2));
                MultiChart.DrawText(gdi, Chart.Settings.ChartFont, HighlightText(gdi, TextColor), Chart.Rect.Right + 5, MultiChart.ScreenToY(Line.Point1.Y - size.Height / 2), str);

                if (Comment.HasValue())
                {
                    var sizeComment = gdi.MeasureString(Comment, Chart.Settings.ChartFont, false);

                    MultiChart.DrawText(gdi, Chart.Settings.ChartFont, Highlight(gdi, Line.Pen.Color), Chart.Rect.Left + 1, MultiChart.ScreenToY(Line.Point1.Y - sizeComment.Height - 1), Comment);
                }

            }
        }

        public override bool HitTest(Point point)
        {
            return Line.HitTest(point);
        }

        public override bool HitTest(Rectangle rectangle)
        {
            return Line.HitTest(rectangle);
        }
    }
}
