/*
 * Draws a text label at the top-left of its chart and keeps the text's rectangle for hit testing.
 * TextRectangle stays null until the first Draw, so both HitTest overloads return false before
 * then.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvlaLia.Windows.Charts.Primitives
{
  public class Primitive_Legend : Primitive
  {
    public readonly string Text;
    public readonly Font Font;
    public Color Color;
    private Rectangle? TextRectangle;

    public Primitive_Legend(Chart chart, string text, Font font, Color color) 
      : base(chart)
    {
      Clipped = true;
      Text = text;
      Font = font;
      Color = color;
    }

    public override void Draw(GDI gdi)
    {
      // The offsets of -2 and -4 place the text slightly left of and above the corner of
      // Chart.Rect.
      var x = Chart.Rect.Left - 2;
      var y = Chart.Rect.Top - 4;
      var size = gdi.MeasureString(Text, Font);
      TextRectangle = new Rectangle(x, y, size.Width, size.Height);
      var screenRect = TextRectangle;
      if (screenRect == null)
        return;

      // Only the drawn copy goes through RectangleToScreen. TextRectangle keeps the unconverted
      // coordinates that the hit tests compare against.
      screenRect = MultiChart.RectangleToScreen(screenRect.Value);
      using (Clipping(gdi))
        MultiChart.DrawText(gdi, Font, Highlight(gdi, Color), screenRect.Value.X, screenRect.Value.Y, Text);
    }

    public override bool HitTest(Point point)
    {
      var p = TextRectangle;
      if (p == null)
        return false;

      return p.Value.Contains(point);
    }

    public override bool HitTest(Rectangle outerRectangle)
    {
      var p = TextRectangle;
      if (p == null)
        return false;

      return p.Value.IntersectsWith(outerRectangle);
    }
  }
}
