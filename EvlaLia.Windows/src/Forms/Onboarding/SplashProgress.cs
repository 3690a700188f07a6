using System;
using System.Drawing;
using System.Windows.Forms;
using EvlaLia.Misc;

namespace EvlaLia.Windows.Forms.Onboarding
{
    /// <summary>
    /// Progress indicator used before the main form is shown: a small window with the progress
    /// Text and a bar of its Percents. It opens when created on the UI thread and closes when
    /// disposed.
    /// </summary>
    public class SplashProgress : Form
    {
        private readonly Progress Progress;
        private readonly Label textLabel;
        private readonly ProgressBar progressBar;

        public SplashProgress(Progress progress)
        {
            Progress = progress;

            textLabel = new Label { Location = new Point(20, 20), Size = new Size(380, 40), AutoEllipsis = true };
            progressBar = new ProgressBar { Location = new Point(20, 66), Size = new Size(380, 20), Minimum = 0, Maximum = 100 };

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.White;
            ClientSize = new Size(420, 106);
            ControlBox = false;
            Controls.AddRange(new Control[] { textLabel, progressBar });
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;

            UpdateProgress();
            Progress.Updated += OnUpdated;

            // A window needs the UI thread; progress started on a worker thread shows nothing.
            if (System.Threading.Thread.CurrentThread.GetApartmentState() != System.Threading.ApartmentState.STA)
                return;

            Show();
            Refresh();
        }

        private void OnUpdated(object sender, EventArgs e)
        {
            if (IsDisposed)
                return;

            // Work on a worker thread reports through the message loop; work on this thread
            // repaints at once, because it keeps the loop from running until it ends.
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                    BeginInvoke(new Action(UpdateProgress));
                return;
            }

            UpdateProgress();
            Refresh();
        }

        private void UpdateProgress()
        {
            if (IsDisposed)
                return;

            Text = Settings.Product.Name;
            textLabel.Text = Progress.Text;
            progressBar.Value = Math.Max(0, Math.Min(100, Progress.Percents));
        }

        protected override void Dispose(bool disposing)
        {
            // The progress may end on a worker thread; the window is closed on its own thread.
            if (disposing && InvokeRequired && IsHandleCreated)
            {
                BeginInvoke(new Action(Dispose));
                return;
            }

            if (disposing)
                Progress.Updated -= OnUpdated;

            base.Dispose(disposing);
        }
    }
}
