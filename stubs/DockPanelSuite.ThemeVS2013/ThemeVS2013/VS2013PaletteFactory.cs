// A stand-in for the outside library DockPanelSuite.ThemeVS2013, written from the program's calls:
// the colours of the light and dark VS2013 themes.
namespace WeifenLuo.WinFormsUI.Docking.ThemeVS2013
{
    using System.Drawing;

    /// <summary>
    /// Fills a dock panel palette with the light or the dark VS2013 colours.
    /// </summary>
    public class VS2013PaletteFactory : IPaletteFactory
    {
        private readonly bool dark;

        /// <summary>
        /// Creates the factory for the dark colours when dark is true, else for the light ones.
        /// </summary>
        public VS2013PaletteFactory(bool dark)
        {
            this.dark = dark;
        }

        /// <summary>
        /// Sets every colour the theme's strips, captions, splitters and indicators read.
        /// </summary>
        public void Initialize(DockPanelColorPalette palette)
        {
            var accent = Color.FromArgb(0x00, 0x7A, 0xCC);
            var hover = Color.FromArgb(0x1C, 0x97, 0xEA);
            var back = dark ? Color.FromArgb(0x2D, 0x2D, 0x30) : Color.FromArgb(0xEE, 0xEE, 0xF2);
            var raised = dark ? Color.FromArgb(0x3F, 0x3F, 0x46) : Color.FromArgb(0xCC, 0xCE, 0xDB);
            var text = dark ? Color.FromArgb(0xF1, 0xF1, 0xF1) : Color.FromArgb(0x1E, 0x1E, 0x1E);
            var dim = dark ? Color.FromArgb(0xD0, 0xD0, 0xD0) : Color.FromArgb(0x44, 0x44, 0x44);

            palette.MainWindowActive.Background = back;

            palette.TabSelectedActive.Background = accent;
            palette.TabSelectedActive.Text = Color.White;
            palette.TabSelectedActive.Button = Color.White;
            palette.TabSelectedInactive.Background = raised;
            palette.TabSelectedInactive.Text = text;
            palette.TabSelectedInactive.Button = text;
            palette.TabUnselected.Background = back;
            palette.TabUnselected.Text = dim;
            palette.TabUnselectedHovered.Background = hover;
            palette.TabUnselectedHovered.Text = Color.White;
            palette.TabUnselectedHovered.Button = Color.White;

            palette.ToolWindowCaptionActive.Background = accent;
            palette.ToolWindowCaptionActive.Text = Color.White;
            palette.ToolWindowCaptionActive.Button = Color.White;
            palette.ToolWindowCaptionActive.Grip = hover;
            palette.ToolWindowCaptionInactive.Background = back;
            palette.ToolWindowCaptionInactive.Text = dim;
            palette.ToolWindowCaptionInactive.Button = dim;
            palette.ToolWindowCaptionInactive.Grip = raised;

            palette.ToolWindowTabSelectedActive.Background = dark ? Color.FromArgb(0x25, 0x25, 0x26) : Color.White;
            palette.ToolWindowTabSelectedActive.Text = accent;
            palette.ToolWindowTabSelectedInactive.Background = dark ? Color.FromArgb(0x25, 0x25, 0x26) : Color.White;
            palette.ToolWindowTabSelectedInactive.Text = text;
            palette.ToolWindowTabUnselected.Background = back;
            palette.ToolWindowTabUnselected.Text = dim;
            palette.ToolWindowTabUnselectedHovered.Background = raised;
            palette.ToolWindowTabUnselectedHovered.Text = text;
            palette.ToolWindowBorder = raised;
            palette.ToolWindowSeparator = raised;

            palette.AutoHideStripDefault.Background = back;
            palette.AutoHideStripDefault.Border = raised;
            palette.AutoHideStripDefault.Text = dim;
            palette.AutoHideStripHovered.Background = back;
            palette.AutoHideStripHovered.Border = accent;
            palette.AutoHideStripHovered.Text = accent;

            palette.DockTarget.Background = back;
            palette.DockTarget.Border = raised;
            palette.DockTarget.ButtonBackground = dark ? Color.FromArgb(0x25, 0x25, 0x26) : Color.White;
            palette.DockTarget.ButtonBorder = raised;
            palette.DockTarget.GlyphBackground = accent;
            palette.DockTarget.GlyphArrow = accent;
            palette.DockTarget.GlyphBorder = dim;
        }
    }
}
