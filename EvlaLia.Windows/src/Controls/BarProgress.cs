/*
 * Shows a Progress object's percentage on the main form's progress bar. The constructor stamps the
 * start time and subscribes to Progress.Updated. Each update hands a lambda to
 * MainForm.Current.SafeInvoke that copies Percents into the bar once more than a second has passed
 * since construction. Dispose hides the bar.
 */
namespace EvlaLia.Windows.Controls
{
    using System;
    using Forms;
    using Misc;

    /// <summary>
    /// Bar Progress
    /// </summary>
    public class BarProgress : IDisposable
    {
        /// <summary>
        /// Progress
        /// </summary>
        private readonly Progress Progress;

        /// <summary>
        /// Start date time
        /// </summary>
        private readonly DateTime StartDateTime = DateTime.Now;

        /// <summary>
        /// Create bar progress
        /// </summary>
        /// <param name="progress">Progress</param>
        public BarProgress(Progress progress)
        {
            Progress = progress;
            Progress.Updated += ProgressOnUpdated;
        }

        /// <summary>
        /// On progress updated
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="eventArgs">Event arguments</param>
        private void ProgressOnUpdated(object sender, EventArgs eventArgs)
        {
            MainForm.Current.SafeInvoke(form =>
            {
                // An unchanged percentage returns early, so repeated updates with the same value
                // cause no repaint.
                if (MainForm.Current.ProgressBar.Value == Progress.Percents)
                {
                    return;
                }

                // Updates in the first 1000 ms are dropped, so a task finishing within a second
                // never makes this instance show the bar.
                if ((DateTime.Now - StartDateTime).TotalMilliseconds > 1000)
                {
                    MainForm.Current.ProgressBar.Value = Progress.Percents;
                    MainForm.Current.ProgressBar.Visible = true;
                    MainForm.Current.ProgressBar.Invalidate(true);
                    MainForm.Current.ProgressBar.Update();
                    Console.WriteLine(Progress.Percents);
                }
            });
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            MainForm.Current.ProgressBar.Visible = false;
        }
    }
}
