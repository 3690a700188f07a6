/*
 * Paints tool strips and menus with the professional renderer and a nested color table. In that
 * table the menu strip gradient fades from opaque to transparent white and the docking container
 * is fully transparent. The overrides skip background and border for strips hosted in a
 * ToolStripPanel and pick item text colors by a fixed precedence. They also draw dropdown arrows
 * as filled triangles sized from Program.Icons.Scale, and draw check images, using a greyed copy
 * for disabled items.
 */
namespace EvlaLia.Windows.Controls
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Metro renderer
    /// </summary>
    public class MetroMenuRenderer : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// Create metro
        /// </summary>
        public MetroMenuRenderer()
            : base(new LightColorTheme())
        {
        }

        #region Menu

        /// <summary>
        /// On render tool strip background
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            // Strips whose parent is a ToolStripPanel get no background painted here; all other
            // strips use the base drawing.
            if (!(e.ToolStrip.Parent is ToolStripPanel))
            {
                base.OnRenderToolStripBackground(e);
            }
        }

        /// <summary>
        /// On render tool strip border
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // The same parent test suppresses the border, so panel-hosted strips get neither
            // background nor border from this renderer.
            if (!(e.ToolStrip.Parent is ToolStripPanel))
            {
                base.OnRenderToolStripBorder(e);
            }
        }

        /// <summary>
        /// On render item text
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Later checks override earlier ones. Text on a black strip turns white, and a
            // selected or pressed item turns black. A red ForeColor stays red above both, so a
            // pressed red item on a black strip is drawn red.
            if (e.Item.Owner.BackColor == Color.Black)
            {
                e.TextColor = Color.White;
            }

            if (e.Item.Selected || e.Item.Pressed)
            {
                e.TextColor = Color.Black;
            }

            if (e.Item.ForeColor == Color.Red)
            {
                e.TextColor = Color.Red;
            }

            base.OnRenderItemText(e);
        }

        /// <summary>
        /// On menu item arrow
        /// </summary> 
        /// <param name="e">Event args</param>
        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle r = e.ArrowRectangle;
            using (Brush brush = new SolidBrush(e.ArrowColor))
            {
                Point point = new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
                Point[] pts;
                // The integer part of the scale sets the triangle's half-size: Scale 1.0 or 1.5
                // gives 2, and Scale 2.0 gives 3. Shift adds one extra pixel, only to the downward
                // arrow, when Scale exceeds 1.
                var scale = 1 + (int)Program.Icons.Scale;
                var shift = Program.Icons.Scale > 1 ? 1 : 0;
                switch (e.Direction)
                {
                    case ArrowDirection.Up:
                        // With scale 2 around center (10,10), the upward triangle is (8,11),
                        // (13,11), (10,8): a base one pixel below center and the tip scale pixels
                        // above.
                        pts = new[]
                        {
                            new Point(point.X - scale, point.Y + 1), new Point(point.X + scale + 1, point.Y + 1), new Point(point.X, point.Y - scale)
                        };
                        break;
                    case ArrowDirection.Left:
                        // Left and right arrows are tall and narrow. The base spans 4×scale pixels
                        // vertically, and the tip sits 2×scale pixels to the side, so at scale 2
                        // the left arrow is (12,6), (12,14), (8,10).
                        pts = new[]
                        {
                            new Point(point.X + (1 * scale), point.Y - 2 * scale), new Point(point.X + (1 * scale), point.Y + 2 * scale), new Point(point.X - (1 * scale), point.Y)
                        };
                        break;
                    case ArrowDirection.Right:
                        pts = new[]
                        {
                            new Point(point.X - (1 * scale), point.Y - 2 * scale), new Point(point.X - (1 * scale), point.Y + 2 * scale), new Point(point.X + (1 * scale), point.Y)
                        };
                        break;
                    default:
                        // Every direction not handled above, including Down, gets the downward
                        // triangle. With scale 2 and shift 0 around (10,10) it is (8,9), (13,9),
                        // (10,12).
                        pts = new[]
                        {
                            new Point(point.X - 1 * scale - shift, point.Y - 1 - shift), new Point(point.X + 1 * scale + 1 + shift, point.Y - 1 - shift), new Point(point.X, point.Y + 1 * scale)
                        };
                        break;
                }

                g.FillPolygon(brush, pts);
            }
        }

        /// <summary>
        /// Checked menu item render override
        /// </summary> 
        /// <param name="e">Event args</param>
        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            Rectangle imageRectangle = e.ImageRectangle;
            Image imageBitmap = e.Image;
            // Nothing is drawn when there is no image or no rectangle for it.
            if (imageRectangle == Rectangle.Empty || imageBitmap == null)
            {
                return;
            }

            var isDisabled = false;

            if (!e.Item.Enabled)
            {
                // CreateDisabledImage returns a new greyed image, which is disposed at the end
                // because this call created it. The caller's image is left alone.
                imageBitmap = CreateDisabledImage(imageBitmap);
                isDisabled = true;
            }

            // The base receives a copy of the arguments with a null image. The item's image is
            // then drawn here, scaled from its full pixel size into ImageRectangle.
            base.OnRenderItemCheck(new ToolStripItemImageRenderEventArgs(e.Graphics, e.Item, null, e.ImageRectangle));
            e.Graphics.DrawImage(imageBitmap, imageRectangle, new Rectangle(Point.Empty, imageBitmap.Size), GraphicsUnit.Pixel);

            if (isDisabled)
            {
                imageBitmap.Dispose();
            }
        }

        /// <summary>
        /// Light tab
        /// </summary>
        private class LightColorTheme : ProfessionalColorTable
        {
            /// <summary>
            /// Menu strip gradient begin
            /// </summary>
            public override Color MenuStripGradientBegin => Color.FromArgb(255, Color.White);

            /// <summary>
            /// Menu strip gradient end
            /// </summary>
            public override Color MenuStripGradientEnd => Color.FromArgb(0, Color.White);

            /// <summary>
            /// Toolbar docked gradient begin
            /// </summary>
            public override Color RaftingContainerGradientBegin => Color.FromArgb(0, Color.White);

            /// <summary>
            /// Toolbar docked gradient end
            /// </summary>
            public override Color RaftingContainerGradientEnd => Color.FromArgb(0, Color.White);
        }
        #endregion
    }
}
