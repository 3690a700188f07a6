/*
 * A dialog that fills two read-only text boxes and a details list from the trading progress in the
 * program settings, both when the form loads and after a reset. All controls are built in code at
 * fixed positions for 96 DPI. The list and the buttons are anchored, so resizing stretches the
 * list while the text boxes keep their size. When Program.IsRunning is false, the constructor
 * stops after the layout and skips the owner, translation and list styling. Reset asks for
 * confirmation, clears the record, then redraws through the same UpdateStats that Load uses.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Forms;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Controls;
using EvlaLia.Windows.Reports.Progress;

namespace EvlaLia.Windows.Forms
{
    /// <summary>
    /// Shows Settings.TradingProgress: today's and the all-time figures side by side, and one line
    /// per recorded day. Reset deletes the record after a confirmation.
    /// </summary>
    public class TradingStatsForm : MetroForm
    {
        private readonly Label todayLabel;
        private readonly TextBox todayTextBox;
        private readonly Label summaryLabel;
        private readonly TextBox summaryTextBox;
        private readonly FlickerFreeMetroListView historyListView;
        private readonly Button resetButton;
        private readonly Button closeButton;

        public TradingStatsForm()
        {
            todayLabel = new Label { Location = new Point(20, 60), Size = new Size(330, 20), Text = "Today", Tag = "TradingStats.Today", Font = new Font("Segoe UI", 9.75F, FontStyle.Bold) };
            todayTextBox = new TextBox { Location = new Point(20, 82), Size = new Size(330, 130), Multiline = true, ReadOnly = true, BackColor = Color.White };
            summaryLabel = new Label { Location = new Point(370, 60), Size = new Size(330, 20), Text = "All time", Tag = "TradingStats.Summary", Font = new Font("Segoe UI", 9.75F, FontStyle.Bold) };
            summaryTextBox = new TextBox { Location = new Point(370, 82), Size = new Size(330, 130), Multiline = true, ReadOnly = true, BackColor = Color.White };
            // The list spans both text-box columns (20 to 700) and starts 12 pixels below them (82
            // + 130 = 212). It is the only control anchored on all four sides, so it takes up any
            // extra size when the form is resized.
            historyListView = new FlickerFreeMetroListView
            {
                Location = new Point(20, 224),
                Size = new Size(680, 220),
                View = View.Details,
                FullRowSelect = true,
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom,
            };
            // The widths add up to 110 + 100 + 3 × 90 + 170 = 650, which leaves room for a
            // vertical scroll bar inside the 680-pixel list. The numeric columns are right-aligned
            // so their digits line up.
            historyListView.Columns.Add(new ColumnHeader { Text = "Date", Tag = "TradingStats.Column.Date", Width = 110 });
            historyListView.Columns.Add(new ColumnHeader { Text = "Screen time", Tag = "TradingStats.Column.ScreenTime", Width = 100 });
            historyListView.Columns.Add(new ColumnHeader { Text = "Trades", Tag = "TradingStats.Column.Trades", Width = 90, TextAlign = HorizontalAlignment.Right });
            historyListView.Columns.Add(new ColumnHeader { Text = "Winning", Tag = "TradingStats.Column.Winning", Width = 90, TextAlign = HorizontalAlignment.Right });
            historyListView.Columns.Add(new ColumnHeader { Text = "Losing", Tag = "TradingStats.Column.Losing", Width = 90, TextAlign = HorizontalAlignment.Right });
            historyListView.Columns.Add(new ColumnHeader { Text = "Profit/Loss", Tag = "TradingStats.Column.Profit", Width = 170, TextAlign = HorizontalAlignment.Right });
            resetButton = new Button { Location = new Point(20, 456), Size = new Size(100, 28), Text = "Reset", Tag = "Button.Reset", FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
            // Its DialogResult closes a modal showing with Cancel. Its right edge (600 + 100 =
            // 700) matches the 20-pixel margin of the 720-pixel client width.
            closeButton = new Button { Location = new Point(600, 456), Size = new Size(100, 28), Text = "Close", Tag = "Button.Close", DialogResult = DialogResult.Cancel, FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };

            resetButton.Click += OnReset;

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(720, 504);
            MinimumSize = new Size(736, 400);
            Controls.AddRange(new Control[] { todayLabel, todayTextBox, summaryLabel, summaryTextBox, historyListView, resetButton, closeButton });
            // Enter and Esc both map to Close, because the form has nothing to commit.
            AcceptButton = closeButton;
            CancelButton = closeButton;
            Padding = new Padding(20, 60, 20, 20);
            ShadowType = MetroFormShadowType.None;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "My Progress";
            // The data is read on Load rather than in the constructor, so each showing reflects
            // the progress at that moment.
            Load += (sender, args) => UpdateStats();

            if (!Program.IsRunning)
                return;

            // At exit the main form is already gone, and the form stands on its own.
            if (MainForm.Current != null && !MainForm.Current.IsDisposed)
                Owner = MainForm.Current;

            Text = Text.Translate();
            historyListView.SetLightStyle();
            Extentions.Translate(this);
        }

        /// <summary>
        /// This is read through on each use and no copy is kept, so after Reset the same settings
        /// record is shown again.
        /// </summary>
        private static TradingProgress Progress => Program.Settings.TradingProgress;

        private void UpdateStats()
        {
            todayTextBox.Text = Progress.Today.ToString();
            summaryTextBox.Text = Progress.Summary.ToString();

            // BeginUpdate and EndUpdate stop redrawing while every row is rebuilt. Clear runs
            // first, so a second call (after Reset) replaces the rows instead of adding
            // duplicates. Rows follow the order of History.
            historyListView.BeginUpdate();
            historyListView.Items.Clear();
            foreach (var day in Progress.History)
            {
                var item = historyListView.Items.Add(day.Date.ToDateString());
                // TotalHours is truncated to an int, so whole days roll into the hours. For
                // example, 1 day, 2 hours and 5 minutes (26.08 hours) shows as "26:05", with the
                // minutes always padded to two digits.
                item.SubItems.Add((int)day.ScreenTime.TotalHours + ":" + day.ScreenTime.Minutes.ToString("00"));
                item.SubItems.Add(Format.FormatCount(day.TotalTrades));
                item.SubItems.Add(Format.FormatCount(day.ProfitableTrades));
                item.SubItems.Add(Format.FormatCount(day.LosingTrades));
                // The amount uses the program-wide currency formatting from the settings, not the
                // formatting of any simulation's account.
                item.SubItems.Add(Format.FormatMoney(day.TotalProfit, Program.Settings.CurrencyFormatting));
            }
            historyListView.EndUpdate();
        }

        private void OnReset(object sender, EventArgs e)
        {
            if (!Win.ConfirmDialog("Delete all trading statistics?".Translate(), "Reset".Translate(), this))
                return;

            // The list is redrawn right after the reset, so the open form shows the emptied record
            // at once.
            Progress.Reset();
            UpdateStats();
        }
    }
}
