// A stand-in for the outside library DockPanelSuite.ThemeVS2013 (the VS2013 theme package of
// DockPanelSuite), written from the program's calls: MyDarkTheme derives from this theme.
namespace WeifenLuo.WinFormsUI.Docking
{
    using WeifenLuo.WinFormsUI.Docking.ThemeVS2013;
    using WeifenLuo.WinFormsUI.ThemeVS2012;

    /// <summary>
    /// Dark docking theme: dark grey panes, blue active tabs and captions, light text.
    /// </summary>
    public class VS2013DarkTheme : ThemeBase
    {
        /// <summary>
        /// Creates the theme with its palette, glyphs and the parts the dock panel builds.
        /// </summary>
        public VS2013DarkTheme()
        {
            ColorPalette = new DockPanelColorPalette(new VS2013PaletteFactory(true));
            ImageService = new ImageService(this);
            VS2013Factories.Install(Extender);
        }
    }
}
