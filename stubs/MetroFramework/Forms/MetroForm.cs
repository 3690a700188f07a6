// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework.Forms
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A form coloured by its theme, with its title drawn large in the header (the top of its
    /// padding) and, when asked, a thin border in its accent colour.
    /// </summary>
    public class MetroForm : Form
    {
        private MetroThemeStyle theme = MetroThemeStyle.Light;
        private MetroColorStyle style = MetroColorStyle.Blue;
        private MetroFormBorderStyle borderStyle = MetroFormBorderStyle.None;
        private bool displayHeader = true;
        private bool resizable = true;

        /// <summary>
        /// Creates a light form.
        /// </summary>
        public MetroForm()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            BackColor = MetroColors.Back(theme);
            ForeColor = MetroColors.Fore(theme);
        }

        /// <summary>
        /// Light or dark: sets the form's background and text colours.
        /// </summary>
        public MetroThemeStyle Theme
        {
            get { return theme; }
            set
            {
                theme = value;
                BackColor = MetroColors.Back(value);
                ForeColor = MetroColors.Fore(value);
                Invalidate();
            }
        }

        /// <summary>
        /// Accent colour of the border.
        /// </summary>
        public MetroColorStyle Style
        {
            get { return style; }
            set { style = value; Invalidate(); }
        }

        /// <summary>
        /// The stand-in draws no shadow, which is the only kind the program asks for.
        /// </summary>
        public MetroFormShadowType ShadowType { get; set; } = MetroFormShadowType.None;

        /// <summary>
        /// Whether the user may resize the form by its edges (and maximize it).
        /// </summary>
        public bool Resizable
        {
            get { return resizable; }
            set
            {
                resizable = value;
                FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
                MaximizeBox = value;
            }
        }

        /// <summary>
        /// Whether the title is drawn in the header.
        /// </summary>
        public bool DisplayHeader
        {
            get { return displayHeader; }
            set { displayHeader = value; Invalidate(); }
        }

        /// <summary>
        /// While the header is displayed, the top of the padding keeps the 60 pixels the title is
        /// drawn in, so content never covers it.
        /// </summary>
        public new Padding Padding
        {
            get { return base.Padding; }
            set { base.Padding = displayHeader && value.Top < 60 ? new Padding(value.Left, 60, value.Right, value.Bottom) : value; }
        }

        /// <summary>
        /// Largest size, in pixels, a background image is drawn at.
        /// </summary>
        public int BackMaxSize { get; set; } = 50;

        /// <summary>
        /// None, or FixedSingle for a one pixel border in the accent colour.
        /// </summary>
        public MetroFormBorderStyle BorderStyle
        {
            get { return borderStyle; }
            set { borderStyle = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (displayHeader)
            {
                using (var font = new Font(Font.FontFamily, 24f, FontStyle.Regular, GraphicsUnit.Pixel))
                {
                    var header = new Rectangle(Padding.Left, 0, ClientSize.Width - Padding.Horizontal, 60);
                    TextRenderer.DrawText(e.Graphics, Text, font, header, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
                }
            }
            if (borderStyle == MetroFormBorderStyle.FixedSingle)
                using (var pen = new Pen(MetroColors.Of(style)))
                    e.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }
    }
}
