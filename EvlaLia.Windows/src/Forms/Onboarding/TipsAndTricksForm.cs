/*
 * Shows tips from the dialog. The constructor lists the .txt files of Settings.TipsFolder in
 * natural order, enables the arrow buttons when there are two or more and shows a random one.
 * ShowTip wraps any index into range, reads the file, trims and translates it, and turns its line
 * breaks into CRLF for the TextBox. The check box writes the negated DontShowTipsOnStartup setting
 * on each change. With no files the text stays empty and both arrows are disabled.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MetroFramework.Forms;

namespace EvlaLia.Windows.Forms.Onboarding
{
    /// <summary>
    /// Shows one tip at a time from the .txt files of Settings.TipsFolder, starting at a random
    /// one. Each file is one tip; a translation is looked up under the key "Tips." plus the file
    /// name.
    /// </summary>
    public class TipsAndTricksForm : MetroForm
    {
        private readonly TextBox tipTextBox;
        private readonly CheckBox showOnStartupCheckBox;
        private readonly Button previousButton;
        private readonly Button nextButton;
        private readonly Button closeButton;
        /// <summary>
        /// Starts empty so the form works without a folder; it is replaced only when the folder
        /// exists.
        /// </summary>
        private readonly string[] files = new string[0];
        private int index;

        public TipsAndTricksForm()
        {
            tipTextBox = new TextBox
            {
                Location = new Point(20, 60),
                Size = new Size(460, 180),
                Multiline = true,
                ReadOnly = true,
                BorderStyle = System.Windows.Forms.BorderStyle.None,
                BackColor = Color.White,
                ScrollBars = ScrollBars.Vertical,
                Font = new Font("Segoe UI", 11F),
                TabStop = false,
            };
            showOnStartupCheckBox = new CheckBox { Location = new Point(20, 254), Size = new Size(220, 24), Text = "Show tips on startup" };
            previousButton = new Button { Location = new Point(246, 252), Size = new Size(74, 28), Text = "<", FlatStyle = FlatStyle.Flat };
            nextButton = new Button { Location = new Point(326, 252), Size = new Size(74, 28), Text = ">", FlatStyle = FlatStyle.Flat };
            closeButton = new Button { Location = new Point(406, 252), Size = new Size(74, 28), Text = "Close", Tag = "Button.Close", FlatStyle = FlatStyle.Flat };

            previousButton.Click += (sender, args) => ShowTip(index - 1);
            nextButton.Click += (sender, args) => ShowTip(index + 1);
            closeButton.Click += (sender, args) => Close();
            // The check box shows the opposite of the stored setting, so the value is negated in
            // both directions.
            showOnStartupCheckBox.CheckedChanged += (sender, args) => Program.Settings.DontShowTipsOnStartup = !showOnStartupCheckBox.Checked;

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(500, 300);
            Controls.AddRange(new Control[] { tipTextBox, showOnStartupCheckBox, previousButton, nextButton, closeButton });
            // Enter moves to the next tip and Escape closes the form.
            AcceptButton = nextButton;
            CancelButton = closeButton;
            Padding = new Padding(20, 60, 20, 20);
            ShadowType = MetroFormShadowType.None;
            Resizable = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Tips and Tricks";

            if (!Program.IsRunning)
                return;

            Owner = MainForm.Current;
            Text = Text.Translate();
            showOnStartupCheckBox.Text = showOnStartupCheckBox.Text.Translate();
            // Setting Checked here can fire CheckedChanged, which writes back the same value it
            // just read.
            showOnStartupCheckBox.Checked = !Program.Settings.DontShowTipsOnStartup;
            Extentions.Translate(this);

            if (Directory.Exists(Program.Settings.TipsFolder))
                files = Directory.GetFiles(Program.Settings.TipsFolder, "*.txt").OrderByNatural(x => x).ToArray();

            previousButton.Enabled = nextButton.Enabled = files.Length > 1;
            // Random.Next(n) returns 0 to n-1; with no files, 0 is passed and ShowTip returns at
            // once.
            ShowTip(files.Length > 0 ? new Random().Next(files.Length) : 0);
        }

        /// <summary>
        /// Wraps around at both ends.
        /// </summary>
        private void ShowTip(int value)
        {
            if (files.Length == 0)
                return;

            // Adding Length after the remainder brings negative values into range: with 5 files,
            // -1 gives (-1 % 5 + 5) % 5 = 4 and 5 gives 0.
            index = (value % files.Length + files.Length) % files.Length;
            var file = files[index];
            // The file name without extension forms the key; line breaks are first folded to \n
            // and then all turned into \r\n, which the multi-line TextBox needs to break lines.
            tipTextBox.Text = file.ReadAllText().Trim().Translate("Tips." + file.FileNameWithoutExtention()).Replace("\r\n", "\n").Replace("\n", "\r\n");
            // Removes any selection and puts the caret at the start of the new text.
            tipTextBox.Select(0, 0);
        }
    }
}
