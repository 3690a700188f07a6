// A stand-in for the outside library DockPanelSuite.ThemeVS2013 (the VS2013 theme package of
// DockPanelSuite), written from the program's calls: MyLightTheme derives from this theme.
namespace WeifenLuo.WinFormsUI.Docking
{
    using WeifenLuo.WinFormsUI.Docking.ThemeVS2013;
    using WeifenLuo.WinFormsUI.ThemeVS2012;

    /// <summary>
    /// Light docking theme: light grey panes, blue active tabs and captions, dark text.
    /// </summary>
    public class VS2013LightTheme : ThemeBase
    {
        /// <summary>
        /// Creates the theme with its palette, glyphs and the parts the dock panel builds.
        /// </summary>
        public VS2013LightTheme()
        {
            ColorPalette = new DockPanelColorPalette(new VS2013PaletteFactory(false));
            ImageService = new ImageService(this);
            VS2013Factories.Install(Extender);
        }
    }
}
