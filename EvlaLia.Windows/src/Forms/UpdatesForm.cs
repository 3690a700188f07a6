/*
 * A modal prompt that reports the user's choice through its DialogResult: Download gives OK, while
 * Later or Esc gives Cancel. The caller puts the change list into Value before showing it. The
 * layout is built in code for 96 DPI. The text box grows with the form and the buttons stay at the
 * bottom right. Outside a running program the constructor returns before setting the owner or
 * translating anything.
 */
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Forms;

namespace EvlaLia.Windows.Forms
{
    /// <summary>
    /// Tells of a newer version and lists its changes. OK means the user wants to download it.
    /// </summary>
    public class UpdatesForm : MetroForm
    {
        private readonly Label textLabel;
        private readonly TextBox changesTextBox;
        private readonly Button okButton;
        private readonly Button cancelButton;

        public UpdatesForm()
        {
            textLabel = new Label { Location = new Point(20, 60), Size = new Size(520, 20), Text = "A new version is available. Changes:" };
            changesTextBox = new TextBox
            {
                Location = new Point(20, 84),
                Size = new Size(520, 260),
                Multiline = true,
                ReadOnly = true,
                BackColor = Color.White,
                ScrollBars = ScrollBars.Vertical,
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom,
            };
            // The two buttons sit side by side with a 6-pixel gap (314 + 110 = 424, then 430 + 110
            // = 540), so Later ends at the 20-pixel right margin of the 560-pixel client width.
            okButton = new Button { Location = new Point(314, 356), Size = new Size(110, 28), Text = "Download", Tag = "Button.Download", DialogResult = DialogResult.OK, FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            cancelButton = new Button { Location = new Point(430, 356), Size = new Size(110, 28), Text = "Later", Tag = "Button.Later", DialogResult = DialogResult.Cancel, FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(560, 404);
            MinimumSize = new Size(400, 300);
            // Before the controls: Mono moves the anchored buttons by a padding set after them.
            Padding = new Padding(20, 60, 20, 20);
            Controls.AddRange(new Control[] { textLabel, changesTextBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ShadowType = MetroFormShadowType.None;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Updates";

            if (!Program.IsRunning)
                return;

            Owner = MainForm.Current;
            Text = Text.Translate();
            textLabel.Text = textLabel.Text.Translate();
            Extentions.Translate(this);
        }

        /// <summary>
        /// The changes, one per line ("\n" or "\r\n").
        /// </summary>
        public string Value
        {
            get => changesTextBox.Text;
            // Null becomes empty text. Every "\r\n" is first reduced to "\n", then every "\n" is
            // widened to "\r\n", so mixed input such as "a\r\nb\nc" becomes "a\r\nb\r\nc". Without
            // the first step, an existing "\r\n" would turn into "\r\r\n". A multiline TextBox
            // breaks lines only at "\r\n".
            set => changesTextBox.Text = (value ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
        }
    }
}
