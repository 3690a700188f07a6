/*
 * Builds an icon picker in code and fills a large-icon list from Program.FontIcons when the form
 * loads and whenever the filter text changes. Names yields the recent icons that still exist ahead
 * of all the others. UpdateList keeps only those containing the filter text, rendering each glyph
 * once into imageList under its name and reusing it on later refills. Selecting a row enables OK,
 * activating a row closes the form with OK, and Value reads the selected row's Tag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using MetroFramework.Forms;

namespace EvlaLia.Windows.Forms.Charts
{
    /// <summary>
    /// Picks an icon of Program.FontIcons. Recently used icons come first; the filter box narrows
    /// the list by name. Value is the chosen icon's name, or null when none is chosen.
    /// </summary>
    public class IconDialog : MetroForm
    {
        /// <summary>
        /// Side of each list image in pixels; the glyph is drawn at 0.6 of it, a font size of 19.2.
        /// </summary>
        private const int IconSize = 32;

        private readonly TextBox filterTextBox;
        private readonly ListView listView;
        private readonly ImageList imageList;
        private readonly Button okButton;
        private readonly Button cancelButton;

        public IconDialog()
        {
            filterTextBox = new TextBox { Location = new Point(20, 60), Size = new Size(520, 23), Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
            imageList = new ImageList { ImageSize = new Size(IconSize, IconSize), ColorDepth = ColorDepth.Depth32Bit };
            listView = new ListView
            {
                Location = new Point(20, 90),
                Size = new Size(520, 380),
                View = View.LargeIcon,
                LargeImageList = imageList,
                MultiSelect = false,
                HideSelection = false,
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom,
            };
            okButton = new Button { Location = new Point(334, 482), Size = new Size(100, 28), Text = "OK", Tag = "Button.OK", DialogResult = DialogResult.OK, FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            cancelButton = new Button { Location = new Point(440, 482), Size = new Size(100, 28), Text = "Cancel", Tag = "Button.Cancel", DialogResult = DialogResult.Cancel, FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };

            // Each keystroke rebuilds the whole list.
            filterTextBox.TextChanged += (sender, args) => UpdateList();
            // OK stays disabled until a row is selected, so Value is not null after OK.
            listView.SelectedIndexChanged += (sender, args) => okButton.Enabled = listView.SelectedItems.Count > 0;
            // Activating a row (double-click or Enter) closes with OK without pressing the button.
            listView.ItemActivate += (sender, args) =>
            {
                DialogResult = DialogResult.OK;
                Close();
            };

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(560, 530);
            MinimumSize = new Size(360, 300);
            Controls.AddRange(new Control[] { filterTextBox, listView, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Padding = new Padding(20, 60, 20, 20);
            ShadowType = MetroFormShadowType.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Load += (sender, args) => UpdateList();
            Shown += (sender, args) => filterTextBox.Focus();

            // Outside a running program there is no owner and no translation.
            if (!Program.IsRunning)
                return;

            Owner = MainForm.Current;
            Extentions.Translate(this);
        }

        public string Title
        {
            get => Text;
            set => Text = value;
        }

        public string Value
        {
            // The Tag holds the icon name, which is also the row text and the image key. This
            // reads the selection whether or not the dialog closed with OK.
            get => listView.SelectedItems.Count > 0 ? (string)listView.SelectedItems[0].Tag : null;
        }

        /// <summary>
        /// Recent icons that still exist, then every other icon in font order, each name once.
        /// </summary>
        private IEnumerable<string> Names
        {
            get
            {
                // Without font icons the list stays empty, and OK can never be enabled.
                if (Program.FontIcons == null)
                    return Enumerable.Empty<string>();

                // Distinct keeps the first occurrence. With recent [b] and names [a, b, c], the
                // result is b, a, c, so a recent icon appears once, at the front.
                return Program.Settings.RecentIcons
                    .Where(Program.FontIcons.Contains)
                    .Concat(Program.FontIcons.Names)
                    .Distinct();
            }
        }

        private void UpdateList()
        {
            // An empty filter matches every name, because IndexOf with an empty string returns 0.
            var filter = filterTextBox.Text.Trim();

            listView.BeginUpdate();
            listView.Items.Clear();
            foreach (var name in Names.Where(x => x.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0))
            {
                // Images are cached by name, so refills only draw icons not seen before. The image
                // list keeps every icon ever shown.
                if (!imageList.Images.ContainsKey(name))
                    imageList.Images.Add(name, Draw(name));

                listView.Items.Add(new ListViewItem(name, name) { Tag = name });
            }
            listView.EndUpdate();

            // A refill drops any selection, so OK is worked out again here.
            okButton.Enabled = listView.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Renders the icon's glyph centred on a transparent square.
        /// </summary>
        private Image Draw(string name)
        {
            var bitmap = new Bitmap(IconSize, IconSize);
            // A null result, for a name the font lacks, leaves a blank transparent image.
            var icon = Program.FontIcons.GetFontAndIcon(name, IconSize * 0.6f);
            if (icon == null)
                return bitmap;

            using (var graphics = Graphics.FromImage(bitmap))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                // Key is the font to draw with and Value is the glyph text.
                graphics.DrawString(icon.Value.Value, icon.Value.Key, Brushes.Black, new RectangleF(0, 0, IconSize, IconSize), format);
            }

            return bitmap;
        }

        protected override void Dispose(bool disposing)
        {
            // imageList is not one of the Controls, so it is disposed here along with the form.
            if (disposing)
                imageList.Dispose();

            base.Dispose(disposing);
        }
    }
}
