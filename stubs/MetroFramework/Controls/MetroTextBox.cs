// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A text box coloured by its theme, showing a watermark while it is empty and unfocused,
    /// with an optional custom button and an optional button that clears it. With WithError
    /// its text turns red.
    /// </summary>
    public partial class MetroTextBox : TextBox
    {
        private readonly Label waterMarkLabel;
        private readonly Button clearButton;
        private MetroThemeStyle theme = MetroThemeStyle.Light;
        private MetroTextBoxSize fontSize = MetroTextBoxSize.Small;
        private bool useCustomBackColor;
        private bool useCustomForeColor;
        private bool showClearButton;
        private bool withError;
        private Color foreBeforeError;

        /// <summary>
        /// Creates a light, empty text box.
        /// </summary>
        public MetroTextBox()
        {
            CustomButton = new MetroTextButton { Dock = DockStyle.Right, Visible = false, Width = 21 };
            clearButton = new Button { Dock = DockStyle.Right, Visible = false, Width = 18, Text = "\u00D7", FlatStyle = FlatStyle.Flat, TabStop = false, Cursor = Cursors.Default };
            clearButton.FlatAppearance.BorderSize = 0;
            clearButton.Click += (sender, e) => { Clear(); Focus(); };
            waterMarkLabel = new Label { Dock = DockStyle.Fill, AutoSize = false, Cursor = Cursors.IBeam, TextAlign = ContentAlignment.MiddleLeft };
            waterMarkLabel.Click += (sender, e) => Focus();
            Controls.Add(waterMarkLabel);
            Controls.Add(clearButton);
            Controls.Add(CustomButton);
            ApplyTheme();
        }

        /// <summary>
        /// The button at the right end of the box, shown with ShowButton. Its Parent is the box.
        /// </summary>
        public MetroTextButton CustomButton { get; }

        /// <summary>
        /// Shows or hides the custom button.
        /// </summary>
        public bool ShowButton
        {
            get { return CustomButton.Visible; }
            set { CustomButton.Visible = value; }
        }

        /// <summary>
        /// Shows a button that clears the box while it holds text.
        /// </summary>
        public bool ShowClearButton
        {
            get { return showClearButton; }
            set { showClearButton = value; UpdateChildren(); }
        }

        /// <summary>
        /// Light or dark: sets the box's colours unless custom colours are in use.
        /// </summary>
        public MetroThemeStyle Theme
        {
            get { return theme; }
            set { theme = value; ApplyTheme(); }
        }

        /// <summary>
        /// Accent colour of the box (its buttons take their own).
        /// </summary>
        public MetroColorStyle Style { get; set; } = MetroColorStyle.Blue;

        /// <summary>
        /// Keeps BackColor as set instead of the theme's background.
        /// </summary>
        public bool UseCustomBackColor
        {
            get { return useCustomBackColor; }
            set { useCustomBackColor = value; ApplyTheme(); }
        }

        /// <summary>
        /// Keeps ForeColor as set instead of the theme's text colour.
        /// </summary>
        public bool UseCustomForeColor
        {
            get { return useCustomForeColor; }
            set { useCustomForeColor = value; ApplyTheme(); }
        }

        /// <summary>
        /// Whether the box takes the focus.
        /// </summary>
        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }

        /// <summary>
        /// Text shown while the box is empty and unfocused.
        /// </summary>
        public string WaterMark
        {
            get { return waterMarkLabel.Text; }
            set { waterMarkLabel.Text = value; }
        }

        public Color WaterMarkColor
        {
            get { return waterMarkLabel.ForeColor; }
            set { waterMarkLabel.ForeColor = value; }
        }

        public Font WaterMarkFont
        {
            get { return waterMarkLabel.Font; }
            set { waterMarkLabel.Font = value; }
        }

        /// <summary>
        /// Size of the box's font: 12 pixels for Small, 14 for Medium.
        /// </summary>
        public MetroTextBoxSize FontSize
        {
            get { return fontSize; }
            set
            {
                fontSize = value;
                Font = new Font(Font.FontFamily, value == MetroTextBoxSize.Medium ? 14f : 12f, GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// Marks the value as wrong: the text turns red until it is cleared.
        /// </summary>
        public bool WithError
        {
            get { return withError; }
            set
            {
                if (withError == value)
                    return;
                withError = value;
                if (value)
                {
                    foreBeforeError = ForeColor;
                    ForeColor = Color.Red;
                }
                else
                {
                    ForeColor = foreBeforeError;
                }
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            UpdateChildren();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            UpdateChildren();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            UpdateChildren();
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            // The base constructor sets colours before this box has made its children.
            if (waterMarkLabel == null)
                return;
            waterMarkLabel.BackColor = BackColor;
            clearButton.BackColor = BackColor;
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            if (clearButton != null)
                clearButton.ForeColor = ForeColor;
        }

        protected override void OnTextAlignChanged(EventArgs e)
        {
            base.OnTextAlignChanged(e);
            if (waterMarkLabel != null)
                waterMarkLabel.TextAlign = TextAlign == HorizontalAlignment.Center ? ContentAlignment.MiddleCenter : TextAlign == HorizontalAlignment.Right ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
        }

        private void UpdateChildren()
        {
            if (waterMarkLabel == null)
                return;
            waterMarkLabel.Visible = TextLength == 0 && !Focused;
            clearButton.Visible = showClearButton && TextLength > 0;
        }

        private void ApplyTheme()
        {
            if (!useCustomBackColor)
                BackColor = MetroColors.Back(theme);
            if (!useCustomForeColor && !withError)
                ForeColor = MetroColors.Fore(theme);
            waterMarkLabel.ForeColor = MetroColors.Border(theme);
        }
    }
}
