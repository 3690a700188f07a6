using System;
using System.Drawing;
namespace EvlaLia.Windows.Charts.Primitives
{
    /// <summary>
    /// It represents one image that can be added to the chart
    /// </summary>
    public class Primitive_Image : Primitive
    {
        /// <summary>
        /// The timestamp location for the image
        /// </summary>
        public readonly DateTime DateTime;
        /// <summary>
        /// The price location for the image
        /// </summary>
        public readonly double Price;
        /// <summary>
        /// A reference to an image that will be drawn
        /// </summary>
        public readonly Image Image;
        /// <summary>
        /// Empty until the first Draw, so a point hit test fails until then. After that it holds
        /// the last drawn bounds.
        /// </summary>
        private Rectangle Rectangle; // Updated when drawing

        /// <summary>
        /// Creates an image primitive used to draw an image on the chart
        /// </summary>
        /// <param name="chart">The chart to draw the image on</param>
        /// <param name="dateTime">The timestamp associated with the point that the image is drawn</param>
        /// <param name="price">The price associated with the point that the image is drawn</param>
        /// <param name="image">A reference to the image</param>
        public Primitive_Image(Chart chart, DateTime dateTime, double price, Image image)
            : base(chart)
        {
            Clipped = true;
            DateTime = dateTime;
            Price = price;
            Image = image;
        }

        /// <summary>
        /// The primitive's drawing procedure
        /// </summary>
        /// <param name="gdi">GDI object</param>
        public override void Draw(GDI gdi)
        {
            // Locking on the Image keeps this drawing from overlapping other code that locks the
            // same instance.
            lock (Image)
            {
                // Shifting by half the width centres the image on its time. Example: time x 200
                // and width 32 give chart x 184 before the screen conversion.
                int x = MultiChart.XToScreen(MultiChart.DateTimeToX(DateTime) - Image.Width / 2);
                // The image is skipped once more than half of it lies left of screen x 0.
                if (x < -Image.Width / 2)
                    return;
                int y = MultiChart.YToScreen(Chart.ValueToY(Price) - Image.Height / 2);

                using (Clipping(gdi))
                {
                    // Saved for the hit tests, which reuse these bounds until the next draw.
                    Rectangle = new Rectangle(x, y, Image.Width, Image.Height);
                    gdi.Surface.DrawImage(Image, Rectangle, new Rectangle(0, 0, Image.Width, Image.Height), GraphicsUnit.Pixel);
                    if (Highlighted)
                        gdi.Surface.DrawRectangle(gdi.DrawingToolPen, Rectangle);
                }
            }
        }

        /// <summary>
        /// The primitive's hit test procedure that uses the mouse
        /// </summary>
        /// <param name="point">Mouse cursor position for the hit test</param>
        /// <returns>Returns true if the mouse cursor hits the primitive</returns>
        public override bool HitTest(Point point)
        {
            // A point outside the chart never hits.
            if (!Chart.HitTest(point))
                return false;
            return Rectangle.Contains(point);
        }

        /// <summary>
        /// The hit test procedure that uses the mouse
        /// </summary>
        /// <param name="rectangle">Rectangle for the hit test</param>
        /// <returns>Returns true if the rectangle hits at least one line of the primitive</returns>
        public override bool HitTest(Rectangle rectangle)
        {
            return Rectangle.IntersectsWith(rectangle);
        }
    }
}
