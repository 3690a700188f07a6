namespace EvlaLia.Windows.Controls
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Metro toolbar renderer: the menu renderer's items on a flat strip in the strip's own back
    /// colour, without a border
    /// </summary>
    public class MetroToolbarRenderer : MetroMenuRenderer
    {
        /// <summary>
        /// On render tool strip background
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            using (var brush = new SolidBrush(e.ToolStrip.BackColor))
            {
                e.Graphics.FillRectangle(brush, e.AffectedBounds);
            }
        }

        /// <summary>
        /// On render tool strip border
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
    }
}
