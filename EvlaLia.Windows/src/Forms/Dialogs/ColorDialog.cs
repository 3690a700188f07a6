using System;
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Forms;
using Cyotek.Windows.Forms;

namespace EvlaLia.Windows.Forms.Dialogs
{
    /// <summary>
    /// Picks a colour from a palette grid or by its hex code. "More..." opens the system colour
    /// dialog for any other colour.
    /// </summary>
    public class ColorDialog : MetroForm
    {
        private readonly ColorGrid colorGrid;
        private readonly Panel previewPanel;
        private readonly TextBox hexTextBox;
        private readonly Button moreButton;
        private readonly Button okButton;
        private readonly Button cancelButton;
        private Color color = Color.Black;
        private bool updating;

        public ColorDialog()
        {
            colorGrid = new ColorGrid { Location = new Point(20, 60) };
            previewPanel = new Panel { Size = new Size(40, 23), BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle, Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
            hexTextBox = new TextBox { Size = new Size(80, 23), MaxLength = 7, CharacterCasing = CharacterCasing.Upper, Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
            moreButton = new Button { Size = new Size(80, 28), Text = "More...", Tag = "Button.More", FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
            okButton = new Button { Size = new Size(80, 28), Text = "OK", Tag = "Button.OK", DialogResult = DialogResult.OK, FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            cancelButton = new Button { Size = new Size(80, 28), Text = "Cancel", Tag = "Button.Cancel", DialogResult = DialogResult.Cancel, FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };

            colorGrid.ColorChanged += (sender, args) => SetColor(colorGrid.Color, colorGrid);
            hexTextBox.TextChanged += OnHexChanged;
            moreButton.Click += OnMore;

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.AddRange(new Control[] { colorGrid, previewPanel, hexTextBox, moreButton, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Padding = new Padding(20, 60, 20, 20);
            ShadowType = MetroFormShadowType.None;
            Resizable = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Load += (sender, args) => LayoutControls();

            if (Program.IsRunning)
            {
                Owner = MainForm.Current;
                // Grid cells follow the icon size, so the grid scales with the display.
                colorGrid.SetDPI();
                Extentions.Translate(this);
            }

            LayoutControls();
            SetColor(color, null);
        }

        public string Title
        {
            get => Text;
            set => Text = value;
        }

        /// <summary>
        /// The chosen colour. A colour set here comes back unchanged, alpha included, unless the
        /// user picks another one.
        /// </summary>
        public Color Color
        {
            get => color;
            set => SetColor(value, null);
        }

        /// <summary>
        /// The grid shows its colours eight to a row at its cell size and decides the width; the
        /// colour controls and buttons sit in a row under it.
        /// </summary>
        private void LayoutControls()
        {
            var cell = colorGrid.CellSize;
            colorGrid.Size = new Size(8 * (cell.Width + 4), (colorGrid.Colors.Count + 7) / 8 * (cell.Height + 4));

            var top = colorGrid.Bottom + 12;
            var width = Math.Max(colorGrid.Right, 20 + 3 * 86 + 126) + 20;

            previewPanel.Location = new Point(20, top + 2);
            hexTextBox.Location = new Point(66, top + 2);
            moreButton.Location = new Point(152, top);
            cancelButton.Location = new Point(width - 20 - 80, top);
            okButton.Location = new Point(cancelButton.Left - 86, top);
            ClientSize = new Size(width, top + 28 + 20);
        }

        /// <summary>
        /// Shows the colour everywhere except in the control it came from.
        /// </summary>
        private void SetColor(Color value, object source)
        {
            if (updating)
                return;

            updating = true;
            try
            {
                color = value;
                previewPanel.BackColor = Color.FromArgb(255, value);
                if (source != hexTextBox)
                    hexTextBox.Text = "#" + value.ToHex();
                if (source != colorGrid)
                    colorGrid.Color = value;
            }
            finally
            {
                updating = false;
            }
        }

        private void OnHexChanged(object sender, EventArgs e)
        {
            // Only complete codes are taken; a partly typed one leaves the colour as it was.
            var text = hexTextBox.Text.TrimStart('#');
            if (text.Length != 6)
                return;

            int rgb;
            if (!int.TryParse(text, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out rgb))
                return;

            SetColor(Color.FromArgb(255, Color.FromArgb(rgb)), hexTextBox);
        }

        private void OnMore(object sender, EventArgs e)
        {
            using (var dialog = new System.Windows.Forms.ColorDialog { Color = color, FullOpen = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    SetColor(dialog.Color, dialog);
            }
        }
    }
}
