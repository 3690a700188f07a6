// A stand-in for the outside library DockPanelSuite.ThemeVS2013, written from the program's calls:
// the strips along the dock panel's edges that hold auto-hidden windows.
namespace WeifenLuo.WinFormsUI.Docking.ThemeVS2013
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// One text tab per auto-hidden window along the edge it hides at; the tabs of the left and
    /// right edges read from top to bottom.
    /// </summary>
    public class VS2013AutoHideStrip : AutoHideStripBase
    {
        private const int TextPadding = 8;
        private const int PaneGap = 8;
        private static readonly DockState[] States = { DockState.DockTopAutoHide, DockState.DockBottomAutoHide, DockState.DockLeftAutoHide, DockState.DockRightAutoHide };

        /// <summary>
        /// Creates the strip of a dock panel.
        /// </summary>
        public VS2013AutoHideStrip(DockPanel panel) : base(panel)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// The strip spans the whole panel and relies on its region to leave the dock windows
        /// uncovered. Where regions do not clip child windows (Mono), it would hide them, so it
        /// stays behind them; the dock windows never reach into the strip's edges.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Parent != null && Parent.Controls.GetChildIndex(this) != Parent.Controls.Count - 1)
                SendToBack();
        }

        protected override int MeasureHeight()
        {
            return Font.Height + 8;
        }

        protected override IDockContent HitTest(Point point)
        {
            foreach (var tab in GetTabs())
                if (tab.Value.Contains(point))
                    return tab.Key.Content;
            return null;
        }

        protected override Rectangle GetTabBounds(Tab tab)
        {
            foreach (var item in GetTabs())
                if (item.Key == tab)
                    return item.Value;
            return Rectangle.Empty;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var palette = DockPanel.Theme.ColorPalette.AutoHideStripDefault;
            var g = e.Graphics;
            using (var back = new SolidBrush(palette.Background))
                g.FillRectangle(back, ClientRectangle);
            using (var border = new Pen(palette.Border, 4))
            {
                foreach (var tab in GetTabs())
                {
                    var r = tab.Value;
                    var state = tab.Key.Content.DockHandler.DockState;
                    bool vertical = state == DockState.DockLeftAutoHide || state == DockState.DockRightAutoHide;
                    // A bar on the side facing the panel's centre marks each tab.
                    if (state == DockState.DockTopAutoHide) g.DrawLine(border, r.Left + 1, r.Top + 2, r.Right - 1, r.Top + 2);
                    if (state == DockState.DockBottomAutoHide) g.DrawLine(border, r.Left + 1, r.Bottom - 2, r.Right - 1, r.Bottom - 2);
                    if (state == DockState.DockLeftAutoHide) g.DrawLine(border, r.Left + 2, r.Top + 1, r.Left + 2, r.Bottom - 1);
                    if (state == DockState.DockRightAutoHide) g.DrawLine(border, r.Right - 2, r.Top + 1, r.Right - 2, r.Bottom - 1);
                    var text = tab.Key.Content.DockHandler.TabText;
                    if (!vertical)
                    {
                        TextRenderer.DrawText(g, text, Font, r, palette.Text, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
                        continue;
                    }
                    var state2 = g.Save();
                    g.TranslateTransform(r.Right, r.Top);
                    g.RotateTransform(90);
                    TextRenderer.DrawText(g, text, Font, new Rectangle(0, 0, r.Height, r.Width), palette.Text, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
                    g.Restore(state2);
                }
            }
        }

        /// <summary>
        /// Every auto-hide tab with its rectangle: laid end to end along its edge's strip, with a
        /// gap between the windows of different panes.
        /// </summary>
        private List<KeyValuePair<Tab, Rectangle>> GetTabs()
        {
            var tabs = new List<KeyValuePair<Tab, Rectangle>>();
            foreach (var state in States)
            {
                var strip = GetTabStripRectangle(state);
                bool vertical = state == DockState.DockLeftAutoHide || state == DockState.DockRightAutoHide;
                int offset = vertical ? strip.Top : strip.Left;
                foreach (var pane in GetPanes(state))
                {
                    foreach (var tab in pane.AutoHideTabs)
                    {
                        int length = TextRenderer.MeasureText(tab.Content.DockHandler.TabText ?? "", Font).Width + 2 * TextPadding;
                        var r = vertical ? new Rectangle(strip.Left, offset, strip.Width, length) : new Rectangle(offset, strip.Top, length, strip.Height);
                        tabs.Add(new KeyValuePair<Tab, Rectangle>(tab, r));
                        offset += length;
                    }
                    offset += PaneGap;
                }
            }
            return tabs;
        }
    }
}
