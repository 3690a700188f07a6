// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework.Controls
{
    using System.Windows.Forms;

    public partial class MetroTextBox
    {
        /// <summary>
        /// The custom button of a Metro text box: a flat button coloured by its theme, or by its
        /// accent colour with UseStyleColors.
        /// </summary>
        public class MetroTextButton : Button
        {
            private MetroThemeStyle theme = MetroThemeStyle.Light;
            private MetroColorStyle style = MetroColorStyle.Blue;
            private bool useStyleColors;
            private bool useCustomBackColor;
            private bool useCustomForeColor;

            /// <summary>
            /// Creates a flat light button.
            /// </summary>
            public MetroTextButton()
            {
                FlatStyle = FlatStyle.Flat;
                FlatAppearance.BorderSize = 0;
                Cursor = Cursors.Default;
                ApplyTheme();
            }

            public MetroThemeStyle Theme
            {
                get { return theme; }
                set { theme = value; ApplyTheme(); }
            }

            public MetroColorStyle Style
            {
                get { return style; }
                set { style = value; ApplyTheme(); }
            }

            /// <summary>
            /// Fills the button with its accent colour.
            /// </summary>
            public bool UseStyleColors
            {
                get { return useStyleColors; }
                set { useStyleColors = value; ApplyTheme(); }
            }

            public bool UseCustomBackColor
            {
                get { return useCustomBackColor; }
                set { useCustomBackColor = value; ApplyTheme(); }
            }

            public bool UseCustomForeColor
            {
                get { return useCustomForeColor; }
                set { useCustomForeColor = value; ApplyTheme(); }
            }

            /// <summary>
            /// Whether the button takes the focus.
            /// </summary>
            public bool UseSelectable
            {
                get { return GetStyle(ControlStyles.Selectable); }
                set { SetStyle(ControlStyles.Selectable, value); }
            }

            private void ApplyTheme()
            {
                if (!useCustomBackColor)
                    BackColor = useStyleColors ? MetroColors.Of(style) : MetroColors.Back(theme);
                if (!useCustomForeColor)
                    ForeColor = MetroColors.Fore(theme);
            }
        }
    }
}
