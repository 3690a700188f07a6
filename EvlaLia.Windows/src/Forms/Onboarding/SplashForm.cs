using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvlaLia.Windows.Forms.Onboarding
{
    /// <summary>
    /// The start-up screen: product name, version and copyright. It closes itself after
    /// DisplayTime, which lets the main form go on through its Closed event.
    /// </summary>
    public class SplashForm : Form
    {
        /// <summary>
        /// Long enough for the main form's background initialization to finish first.
        /// </summary>
        private static readonly TimeSpan DisplayTime = TimeSpan.FromSeconds(3);

        private readonly Label nameLabel;
        private readonly Label versionLabel;
        private readonly Label copyrightLabel;
        private readonly Timer timer;

        public SplashForm()
        {
            nameLabel = new Label { Location = new Point(30, 50), Size = new Size(420, 60), Font = new Font("Segoe UI", 28F, FontStyle.Bold), TextAlign = ContentAlignment.MiddleCenter };
            versionLabel = new Label { Location = new Point(30, 115), Size = new Size(420, 25), Font = new Font("Segoe UI", 11F), TextAlign = ContentAlignment.MiddleCenter };
            copyrightLabel = new Label { Location = new Point(30, 210), Size = new Size(420, 20), Font = new Font("Segoe UI", 8.25F), TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.Gray };
            // Interval is in milliseconds: three seconds gives 3000.
            timer = new Timer { Interval = (int)DisplayTime.TotalMilliseconds };

            timer.Tick += (sender, args) =>
            {
                // Stopping before Close keeps the timer from firing again.
                timer.Stop();
                Close();
            };

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.White;
            ClientSize = new Size(480, 250);
            Controls.AddRange(new Control[] { nameLabel, versionLabel, copyrightLabel });
            // With no border there is no title bar and no close box.
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Shown += (sender, args) => timer.Start();

            if (!Program.IsRunning)
                return;

            nameLabel.Text = Settings.Product.Name;
            versionLabel.Text = "Version {0}".Translate().R(Settings.Product.Version);
            copyrightLabel.Text = Settings.Product.Copyright;
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is in neither Controls nor a components container, so it is disposed here
            // by hand.
            if (disposing)
                timer.Dispose();

            base.Dispose(disposing);
        }
    }
}
