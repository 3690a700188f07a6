/*
 * Draws a string placed relative to an anchor point (centred, above, below, left, right or
 * right-below), optionally on a filled background, with clipping and anti-aliasing. Draw
 * recomputes the text box from a fresh measurement, shifts it by XOffset and YOffset and stores
 * it; the hit tests use that stored box, so they fail before the first Draw or while the box is
 * culled as off-screen. Primitive_Arrows builds its markers from this class.
 */
using System;
using System.Drawing;

namespace EvlaLia.Windows.Charts.Primitives
{
	public class Primitive_Text : Primitive
	{
		public readonly int X;
		public readonly int Y;
		public readonly string Text;
		public readonly Locations Location;
		public readonly Font Font;
		public Color Color;
		public Color? BackColor;
		Rectangle? TextRectangle;
		public int XOffset;
		public int YOffset;

		public Primitive_Text(Chart chart, int x, int y, string text, Locations location, Font font, Color color)
			: base(chart)
		{
			Clipped = true;
			X = x;
			// X is kept as given, while Y goes through chart.YToScreen.
			Y = chart.YToScreen(y);
			// Null text becomes empty, and each literal backslash-n pair becomes a line break.
			Text = (text ?? "").Replace("\\n", "\n");
			Location = location;
			Font = font;
			Color = color;
		}

		public Primitive_Text(Chart chart, DateTime dateTime, double price, string text, Locations location, Font font, Color color)
			: this(chart, chart.MultiChart.DateTimeToX(dateTime), chart.ValueToY(price), text, location, font, color)
		{
			Clipped = true;
		}

		public override void Draw(GDI gdi)
		{
			TextRectangle = GetTextRectangle(gdi);
			// A culled box leaves TextRectangle null, so the hit tests also fail until the text is
			// back on screen.
			if (!TextRectangle.HasValue)
				return;
			var rectangle = TextRectangle.Value;
			rectangle = new Rectangle(rectangle.X + XOffset, rectangle.Y + YOffset, rectangle.Width, rectangle.Height);
			TextRectangle = rectangle;

			using (AntiAliasing(gdi, true))
			using (Clipping(gdi))
			{
				if (BackColor != null)
					MultiChart.FillRectangle(gdi, gdi.SolidBrush(BackColor.Value), rectangle.X, rectangle.Y, rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height);
				MultiChart.DrawText(gdi, Font, Highlight(gdi, Color), rectangle.X, rectangle.Y, Text);
			}
		}
		public override bool HitTest(Point point)
		{
			return TextRectangle?.Contains(point) ?? false;
		}
		public override bool HitTest(Rectangle outerRectangle)
		{
			return TextRectangle?.IntersectsWith(outerRectangle) ?? false;
		}
		Rectangle? GetTextRectangle(GDI gdi)
		{
			int x = X;
			int y = Y;
			var size = gdi.MeasureString(Text, Font, false);
			// Every box gets four extra pixels of height.
			size = new Size(size.Width, size.Height + 4);

			switch (Location)
			{
				// Example: text measuring 40×12 becomes 40×16, so x moves left by 24 and y moves
				// up by 5 (16/2 - 3).
				case Locations.Middle:
					x -= size.Width / 2 + 4;
					// Centred, above and below boxes are culled once x lies more than one text
					// width outside the client width; the left and right placements allow two
					// widths.
					if (x < -size.Width || x > MultiChart.ClientRect.Width + size.Width)
						return null;
					y -= size.Height / 2 - 3;
					return new Rectangle(x, y, size.Width, size.Height);
				case Locations.Above:
					x -= size.Width / 2;
					if (x < -size.Width || x > MultiChart.ClientRect.Width + size.Width)
						return null;
					y -= size.Height + 3;
					return new Rectangle(x, y, size.Width, size.Height);
				case Locations.Below:
					x -= size.Width / 2;
					if (x < -size.Width || x > MultiChart.ClientRect.Width + size.Width)
						return null;
					y += 3;
					return new Rectangle(x, y, size.Width, size.Height);
				case Locations.Left:
					x -= size.Width + 3;
					if (x < -size.Width * 2 || x > MultiChart.ClientRect.Width + size.Width * 2)
						return null;
					y -= size.Height / 2;
					return new Rectangle(x, y, size.Width, size.Height);
				case Locations.Right:
					x += 3;
					if (x < -size.Width * 2 || x > MultiChart.ClientRect.Width + size.Width * 2)
						return null;
					y -= size.Height / 2;
					return new Rectangle(x, y, size.Width, size.Height);
				case Locations.RightBelow:
					x += 3;
					if (x < -size.Width * 2 || x > MultiChart.ClientRect.Width + size.Width * 2)
						return null;
					y += 3;
					return new Rectangle(x, y, size.Width, size.Height);
				default:
					throw new NotSupportedException("Invalid location: " + Location.ToString());
			}
		}
	}
}
