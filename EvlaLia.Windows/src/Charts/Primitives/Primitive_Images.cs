using System.Collections.Generic;
using System.Drawing;
using System.Linq;
namespace EvlaLia.Windows.Charts.Primitives
{
    /// <summary>
    /// It adds images to the chart
    /// </summary>
    public class Primitive_Images : Primitive
    {
        /// <summary>
        /// It contains all the images inside a primitive
        /// </summary>
        public readonly Primitive_Image[] Images;

        /// <summary>
        /// It creates a primitive containing images and drawing procedures
        /// </summary>
        /// <param name="chart">Related chart</param>
        /// <param name="images">Image to add to the chart</param>
        public Primitive_Images(Chart chart, IEnumerable<Primitive_Image> images)
            : base(chart)
        {
            // Each image sets its own Clipped flag; this one is not passed on to them.
            Clipped = true;
            // The sequence is copied to an array once, so later changes to it do not alter this
            // group. A null sequence throws here.
            Images = images.ToArray();
        }

        /// <summary>
        /// The primitive's drawing procedure
        /// </summary>
        /// <param name="gdi">GDI object</param>
        public override void Draw(GDI gdi)
        {
            foreach (Primitive_Image imageSet in Images)
                imageSet.Draw(gdi);
        }

        /// <summary>
        /// The primitive's hit test procedure that uses the mouse
        /// </summary>
        /// <param name="point">Mouse cursor position for the hit test</param>
        /// <returns>Returns true if the mouse cursor hits the primitive</returns>
        public override bool HitTest(Point point)
        {
            // Each image tests against the bounds it was last drawn at. An empty group never hits.
            foreach (Primitive_Image image in Images)
            {
                if (image.HitTest(point))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The hit test procedure that uses the mouse
        /// </summary>
        /// <param name="rectangle">Rectangle for the hit test</param>
        /// <returns>Returns true if the rectangle hits at least one line of the primitive</returns>
        public override bool HitTest(Rectangle rectangle)
        {
            foreach (Primitive_Image image in Images)
            {
                if (image.HitTest(rectangle))
                    return true;
            }

            return false;
        }
    }
}
