/*
 * A resizable editor for multi-line text: the caller sets Title and Value, shows the dialog and
 * reads Value back after OK. The box fills the window through its four anchors, and the dialog
 * sets no AcceptButton, so Enter inserts a line break; Escape still closes through CancelButton.
 * When shown, the box gets focus and either selects everything or puts the caret at the end, so
 * MoveCaretToTheEnd has to be set before the dialog is shown.
 */
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Forms;

namespace EvlaLia.Windows.Forms.Dialogs
{
    /// <summary>
    /// Edits multi-line text. Enter starts a new line, so only the OK button accepts.
    /// </summary>
    public class TextDialog : MetroForm
    {
        /// <summary>
        /// When set, the caret starts after the last character instead of the whole text being
        /// selected.
        /// </summary>
        public bool MoveCaretToTheEnd;

        private readonly TextBox textBox;
        private readonly Button okButton;
        private readonly Button cancelButton;

        public TextDialog()
        {
            // With WordWrap off and both scroll bars, each line stays on one row, and the
            // monospace font keeps characters in even columns; AcceptsTab makes Tab insert a tab
            // character instead of moving focus.
            textBox = new TextBox
            {
                Location = new Point(20, 60),
                Size = new Size(560, 300),
                Multiline = true,
                AcceptsReturn = true,
                AcceptsTab = true,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                Font = new Font(FontFamily.GenericMonospace, 9.75F),
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom,
            };
            // Anchored right and bottom, both buttons stay in the lower-right corner as the window
            // is resized.
            okButton = new Button { Location = new Point(374, 372), Size = new Size(100, 28), Text = "OK", Tag = "Button.OK", DialogResult = DialogResult.OK, FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            cancelButton = new Button { Location = new Point(480, 372), Size = new Size(100, 28), Text = "Cancel", Tag = "Button.Cancel", DialogResult = DialogResult.Cancel, FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(600, 420);
            MinimumSize = new Size(300, 200);
            Controls.AddRange(new Control[] { textBox, okButton, cancelButton });
            CancelButton = cancelButton;
            Padding = new Padding(20, 60, 20, 20);
            ShadowType = MetroFormShadowType.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Shown += (sender, args) =>
            {
                textBox.Focus();
                if (MoveCaretToTheEnd)
                {
                    // The caret goes after the last character with nothing selected, and
                    // ScrollToCaret brings the end of long text into view.
                    textBox.SelectionStart = textBox.TextLength;
                    textBox.SelectionLength = 0;
                    textBox.ScrollToCaret();
                }
                else
                    textBox.SelectAll();
            };

            // Without a running program, the owner and translation steps are skipped, since they
            // read MainForm.Current and program state.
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

        /// <summary>
        /// The text is passed through unchanged; callers that store "\n" breaks convert them.
        /// </summary>
        public string Value
        {
            get => textBox.Text;
            set => textBox.Text = value ?? "";
        }
    }
}
