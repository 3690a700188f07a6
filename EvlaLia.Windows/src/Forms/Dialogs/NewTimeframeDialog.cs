/*
 * Asks for a time frame name in an editable combo box that lists
 * Program.Settings.RecentTimeframes. The name is checked only when the dialog closes with OK.
 * OnFormClosing runs Timeframe.Check on the trimmed, upper-cased Value. Any message it returns is
 * shown in the error label, and the close is cancelled so the user can correct the name. Any edit
 * of the text clears that message. A name that passes is added to the recent names.
 */
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Forms;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Windows.Common;

namespace EvlaLia.Windows.Forms.Dialogs
{
    /// <summary>
    /// Asks for a time frame name such as "M2", "T100" or "RENKO20". OK is refused while
    /// Timeframe.Check rejects the name. Accepted names join the recent list offered in the box.
    /// </summary>
    public class NewTimeframeDialog : MetroForm
    {
        private readonly Label hintLabel;
        private readonly ComboBox comboBox;
        private readonly Label errorLabel;
        private readonly LinkLabel learnMoreLabel;
        private readonly Button okButton;
        private readonly Button cancelButton;

        public NewTimeframeDialog()
        {
            hintLabel = new Label { Location = new Point(20, 60), Size = new Size(360, 20), Text = "Time frame, e.g. M2, H3, T100, RANGE50, RENKO20" };
            comboBox = new ComboBox { Location = new Point(20, 84), Size = new Size(360, 23), DropDownStyle = ComboBoxStyle.DropDown };
            // AutoEllipsis cuts a message that is too long for the single line.
            errorLabel = new Label { Location = new Point(20, 112), Size = new Size(360, 20), ForeColor = Color.OrangeRed, AutoEllipsis = true };
            learnMoreLabel = new LinkLabel { Location = new Point(20, 146), Size = new Size(140, 20), Text = "Learn more..." };
            okButton = new Button { Location = new Point(174, 140), Size = new Size(100, 28), Text = "OK", Tag = "Button.OK", DialogResult = DialogResult.OK, FlatStyle = FlatStyle.Flat };
            cancelButton = new Button { Location = new Point(280, 140), Size = new Size(100, 28), Text = "Cancel", Tag = "Button.Cancel", DialogResult = DialogResult.Cancel, FlatStyle = FlatStyle.Flat };

            // An edit clears an old error, so the message never outlives the text it was about.
            comboBox.TextChanged += (sender, args) => errorLabel.Text = "";
            // Opens the help page whose address comes from Program.Settings.
            learnMoreLabel.LinkClicked += (sender, args) => Win.OpenBrowser(Program.Settings.Help.HelpTimeframesUrl);

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(400, 188);
            Controls.AddRange(new Control[] { hintLabel, comboBox, errorLabel, learnMoreLabel, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Padding = new Padding(20, 60, 20, 20);
            ShadowType = MetroFormShadowType.None;
            Resizable = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // Set in English first; it is replaced by the translation only when the program is
            // running.
            Text = "New Time Frame";
            FormClosing += OnFormClosing;
            Shown += (sender, args) => comboBox.Focus();

            if (!Program.IsRunning)
                return;

            Owner = MainForm.Current;
            Text = "New Time Frame".Translate();
            hintLabel.Text = hintLabel.Text.Translate();
            learnMoreLabel.Text = learnMoreLabel.Text.Translate();
            // Recent names are offered only in a running program.
            foreach (var name in Program.Settings.RecentTimeframes)
                comboBox.Items.Add(name);
            Extentions.Translate(this);
        }

        /// <summary>
        /// The entered name, trimmed and upper-cased.
        /// </summary>
        public string Value
        {
            // The value is normalized on each read, so " m2 " gives "M2". This is also the text
            // that Check sees and that is stored.
            get => comboBox.Text.Trim().ToUpperInvariant();
            // Null is shown as an empty box.
            set => comboBox.Text = value ?? "";
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                return;

            // An empty name is let through: the caller treats it as nothing to add.
            if (!Value.HasValue())
                return;

            // Check returns null for a valid name; otherwise it returns the message shown to the
            // user.
            var error = Timeframe.Check(Value);
            if (error != null)
            {
                errorLabel.Text = error;
                e.Cancel = true;
                // The close is cancelled and DialogResult is cleared, which keeps the dialog open
                // for another try with the focus back in the box.
                DialogResult = DialogResult.None;
                comboBox.Focus();
                return;
            }

            // Reached only for a name that is not empty and that passed Check.
            if (Program.IsRunning)
                Program.Settings.RecentTimeframes.Add(Value);
        }
    }
}
