/*
 * Shows a text message in red Courier 10 at the top-left corner of the chart pane, clipped to the
 * pane, and records the measured text box so HitTest can tell when the pointer is over it.
 */
using System.Drawing;

namespace EvlaLia.Windows.Charts.Primitives
{
	public class Primitive_Error : Primitive
	{
		public readonly string Text;
		Rectangle? TextRectangle;

		public Primitive_Error(Chart chart, string text)
			: base(chart)
		{
			Text = text;
			Clipped = true;
		}

		public override void Draw(GDI gdi)
		{
			var size = gdi.MeasureString(Text, GDI.Font("Courier", 10), false);
			TextRectangle = new Rectangle(Chart.Rect.Left, Chart.Rect.Top, size.Width, size.Height);

			var pen = gdi.Pen(Color.Red, System.Drawing.Drawing2D.DashStyle.Solid, 1);
			using (Clipping(gdi))
			{
				Chart.DrawText(gdi, GDI.Font("Courier", 10), Highlight(gdi, pen.Color), 0, 0, Text);
			}
		}

		public override bool HitTest(Point point)
		{
			if (!Chart.HitTest(point))
				return false;
			// Stays false until the first Draw sets TextRectangle.
			return TextRectangle?.Contains(point) ?? false;
		}
	}
}
