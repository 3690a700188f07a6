using System;
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Forms;

namespace EvlaLia.Windows.Forms.Dialogs
{
    /// <summary>
    /// Picks one of the Options. Value is the chosen text; Selected is told of every change of
    /// choice, e.g. to play a sound.
    /// </summary>
    public class ComboBoxDialog : MetroForm
    {
        /// <summary>
        /// Called with the newly chosen option each time the choice changes.
        /// </summary>
        public Action<string> Selected;

        private readonly ComboBox comboBox;
        private readonly Button okButton;
        private readonly Button cancelButton;
        private string[] options = new string[0];
        private string value;

        public ComboBoxDialog()
        {
            comboBox = new ComboBox { Location = new Point(20, 70), Size = new Size(360, 23), DropDownStyle = ComboBoxStyle.DropDownList, MaxDropDownItems = 20, Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
            okButton = new Button { Location = new Point(174, 120), Size = new Size(100, 28), Text = "OK", Tag = "Button.OK", DialogResult = DialogResult.OK, FlatStyle = FlatStyle.Flat };
            cancelButton = new Button { Location = new Point(280, 120), Size = new Size(100, 28), Text = "Cancel", Tag = "Button.Cancel", DialogResult = DialogResult.Cancel, FlatStyle = FlatStyle.Flat };

            comboBox.SelectedIndexChanged += (sender, args) =>
            {
                if (comboBox.SelectedIndex < 0)
                    return;

                value = options[comboBox.SelectedIndex];
                Selected?.Invoke(value);
            };

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(400, 168);
            Controls.AddRange(new Control[] { comboBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Padding = new Padding(20, 60, 20, 20);
            ShadowType = MetroFormShadowType.None;
            Resizable = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Shown += (sender, args) => comboBox.Focus();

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
        /// The texts offered. The current Value stays chosen if it is among them.
        /// </summary>
        public string[] Options
        {
            get => options;
            set
            {
                options = value ?? new string[0];
                comboBox.Items.Clear();
                foreach (var option in options)
                    // The empty option gets a visible blank line in the list.
                    comboBox.Items.Add(option.HasValue() ? option : " ");
                SelectValue();
            }
        }

        /// <summary>
        /// The chosen option. A value missing from Options is returned unchanged until another
        /// option is chosen.
        /// </summary>
        public string Value
        {
            get => value;
            set
            {
                this.value = value;
                SelectValue();
            }
        }

        private void SelectValue()
        {
            comboBox.SelectedIndex = Array.IndexOf(options, value);
        }
    }
}
