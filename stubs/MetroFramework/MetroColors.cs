// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework
{
    using System.Drawing;

    /// <summary>
    /// The accent colours of the Metro styles and the colours of the light and dark themes.
    /// </summary>
    public static class MetroColors
    {
        public static Color Black => Color.FromArgb(0, 0, 0);

        public static Color Blue => Color.FromArgb(0, 174, 219);

        public static Color Purple => Color.FromArgb(124, 65, 153);

        /// <summary>
        /// The accent colour of a style.
        /// </summary>
        public static Color Of(MetroColorStyle style)
        {
            return style == MetroColorStyle.Black ? Black : style == MetroColorStyle.Purple ? Purple : Blue;
        }

        /// <summary>
        /// Background of a theme: white for Light, near black for Dark.
        /// </summary>
        public static Color Back(MetroThemeStyle theme)
        {
            return theme == MetroThemeStyle.Dark ? Color.FromArgb(17, 17, 17) : Color.White;
        }

        /// <summary>
        /// Text colour of a theme: near black for Light, light grey for Dark.
        /// </summary>
        public static Color Fore(MetroThemeStyle theme)
        {
            return theme == MetroThemeStyle.Dark ? Color.FromArgb(209, 209, 209) : Color.FromArgb(17, 17, 17);
        }

        /// <summary>
        /// Colour of borders and faint text (watermarks, prompts, tracks) of a theme.
        /// </summary>
        public static Color Border(MetroThemeStyle theme)
        {
            return theme == MetroThemeStyle.Dark ? Color.FromArgb(85, 85, 85) : Color.FromArgb(190, 190, 190);
        }
    }
}
