// A stand-in for the outside library DockPanelSuite.ThemeVS2013, written from the program's calls:
// the caption bar of a tool window pane.
namespace WeifenLuo.WinFormsUI.Docking.ThemeVS2013
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A bar with the pane's caption text and a close button, in the active colour while the
    /// pane has the focus.
    /// </summary>
    public class VS2013DockPaneCaption : DockPaneCaptionBase
    {
        private readonly VS2013Button closeButton;

        /// <summary>
        /// Creates the caption of a pane.
        /// </summary>
        public VS2013DockPaneCaption(DockPane pane) : base(pane)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // This stub's caption holds only a close button; the library's VS2013 caption also
            // shows auto-hide and option buttons.
            closeButton = new VS2013Button(
                () => DockPane.IsActivated ? Theme.ImageService.DockPaneActive_Close : Theme.ImageService.DockPane_Close,
                () => DockPane.IsActivated ? Theme.ImageService.DockPaneActiveHover_Close : Theme.ImageService.DockPaneHover_Close,
                () => Theme.ImageService.DockPanePress_Close);
            closeButton.Click += (sender, e) =>
            {
                if (DockPane.ActiveContent != null && DockPane.ActiveContent.DockHandler.CloseButton)
                    DockPane.CloseActiveContent();
            };
            Controls.Add(closeButton);
        }

        private ThemeBase Theme => DockPane.DockPanel.Theme;

        protected override int MeasureHeight()
        {
            return Font.Height + 8;
        }

        protected override void OnRefreshChanges()
        {
            PerformLayout();
            Invalidate();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            var content = DockPane.ActiveContent;
            closeButton.Visible = content != null && content.DockHandler.CloseButtonVisible;
            int size = Math.Max(Height - 6, 0);
            closeButton.Bounds = new Rectangle(Width - size - 3, 3, size, size);
            base.OnLayout(levent);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var palette = DockPane.IsActivated ? Theme.ColorPalette.ToolWindowCaptionActive : Theme.ColorPalette.ToolWindowCaptionInactive;
            using (var brush = new SolidBrush(palette.Background))
                e.Graphics.FillRectangle(brush, ClientRectangle);
            var text = new Rectangle(4, 0, Math.Max(Width - Height - 8, 0), Height);
            TextRenderer.DrawText(e.Graphics, DockPane.CaptionText, Font, text, palette.Text,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
        }
    }
}
