/*
 * A first-start greeting with a short description and two links that open the quick start and
 * lessons pages in the browser. The Start button is both AcceptButton and CancelButton, so Enter,
 * Escape and a click all close the form with DialogResult.OK. The English texts set in the
 * constructor serve as translation keys: once the program is running each is replaced by its
 * translation, and the title gets the product name. Outside a running program the form keeps the
 * English texts and has no owner.
 */
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Forms;
using EvlaLia.Windows.Common;

namespace EvlaLia.Windows.Forms.Onboarding
{
    /// <summary>
    /// Greets the user on the first start and points to the quick start lesson.
    /// </summary>
    public class WelcomeForm : MetroForm
    {
        private readonly Label textLabel;
        private readonly LinkLabel quickStartLabel;
        private readonly LinkLabel lessonsLabel;
        private readonly Button okButton;

        public WelcomeForm()
        {
            textLabel = new Label
            {
                Location = new Point(20, 70),
                Size = new Size(460, 110),
                Font = new Font("Segoe UI", 10.5F),
                Text = "Practise trading on real historical quotes. Start a simulation, place orders on the chart and speed the market up or slow it down with the mouse wheel.",
            };
            quickStartLabel = new LinkLabel { Location = new Point(20, 190), Size = new Size(460, 22), Font = new Font("Segoe UI", 10.5F), Text = "Quick Start lesson" };
            lessonsLabel = new LinkLabel { Location = new Point(20, 216), Size = new Size(460, 22), Font = new Font("Segoe UI", 10.5F), Text = "All lessons" };
            // The button's DialogResult closes the modal form without a click handler.
            okButton = new Button { Location = new Point(360, 262), Size = new Size(120, 28), Text = "Start", Tag = "Button.Start", DialogResult = DialogResult.OK, FlatStyle = FlatStyle.Flat };

            // Both URLs are read from the settings at click time.
            quickStartLabel.LinkClicked += (sender, args) => Win.OpenBrowser(Program.Settings.Help.HelpQuickStartUrl);
            lessonsLabel.LinkClicked += (sender, args) => Win.OpenBrowser(Program.Settings.Help.HelpLessonsUrl);

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(500, 310);
            Controls.AddRange(new Control[] { textLabel, quickStartLabel, lessonsLabel, okButton });
            AcceptButton = okButton;
            CancelButton = okButton;
            Padding = new Padding(20, 60, 20, 20);
            ShadowType = MetroFormShadowType.None;
            Resizable = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Welcome";

            if (!Program.IsRunning)
                return;

            Owner = MainForm.Current;
            Text = "Welcome to {0}".Translate().R(Settings.Product.Name);
            textLabel.Text = textLabel.Text.Translate();
            quickStartLabel.Text = quickStartLabel.Text.Translate();
            lessonsLabel.Text = lessonsLabel.Text.Translate();
            Extentions.Translate(this);
        }
    }
}
