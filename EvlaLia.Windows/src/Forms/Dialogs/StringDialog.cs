using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Forms;
using EvlaLia.Windows.Editors.Validators;

namespace EvlaLia.Windows.Forms.Dialogs
{
    /// <summary>
    /// Asks for one line of text. With a Validator set, OK is refused while the validator returns
    /// a message, and the message is shown under the box.
    /// </summary>
    public class StringDialog : MetroForm
    {
        /// <summary>
        /// Checks the text on OK. Null accepts any text.
        /// </summary>
        public StringValidator Validator;

        private readonly Label hintLabel;
        private readonly TextBox textBox;
        private readonly Label errorLabel;
        private readonly Button okButton;
        private readonly Button cancelButton;

        public StringDialog()
        {
            hintLabel = new Label { Location = new Point(20, 60), Size = new Size(360, 20), AutoEllipsis = true, Visible = false };
            textBox = new TextBox { Location = new Point(20, 84), Size = new Size(360, 23), Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
            errorLabel = new Label { Location = new Point(20, 112), Size = new Size(360, 20), ForeColor = Color.OrangeRed, AutoEllipsis = true };
            okButton = new Button { Location = new Point(174, 140), Size = new Size(100, 28), Text = "OK", Tag = "Button.OK", DialogResult = DialogResult.OK, FlatStyle = FlatStyle.Flat };
            cancelButton = new Button { Location = new Point(280, 140), Size = new Size(100, 28), Text = "Cancel", Tag = "Button.Cancel", DialogResult = DialogResult.Cancel, FlatStyle = FlatStyle.Flat };

            // A new edit hides the last validation message.
            textBox.TextChanged += (sender, args) => errorLabel.Text = "";

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(400, 188);
            Controls.AddRange(new Control[] { hintLabel, textBox, errorLabel, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Padding = new Padding(20, 60, 20, 20);
            ShadowType = MetroFormShadowType.None;
            Resizable = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            FormClosing += OnFormClosing;
            Shown += (sender, args) =>
            {
                textBox.Focus();
                textBox.SelectAll();
            };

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
            get => textBox.Text;
            set => textBox.Text = value ?? "";
        }

        /// <summary>
        /// Shown above the box; an empty hint hides the line.
        /// </summary>
        public string Hint
        {
            get => hintLabel.Text;
            set
            {
                hintLabel.Text = value;
                hintLabel.Visible = value.HasValue();
            }
        }

        public bool IsPassword
        {
            get => textBox.UseSystemPasswordChar;
            set => textBox.UseSystemPasswordChar = value;
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Only an OK close is checked; Cancel and the close box always leave.
            if (DialogResult != DialogResult.OK || Validator == null)
                return;

            var error = Validator.Validate(Value);
            if (error == null)
                return;

            errorLabel.Text = error.Translate();
            e.Cancel = true;
            DialogResult = DialogResult.None;
            textBox.Focus();
        }
    }
}
