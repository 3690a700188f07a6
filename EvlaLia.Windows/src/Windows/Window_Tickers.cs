/*
 * Lists every ticker of the current simulation's quotes with bid and ask prices at the simulation
 * time, coloring each price by whether it rose or fell since the previous tick. The list view runs
 * in virtual mode, so rows are built on demand from a cached, name-sorted ticker array. Setting
 * Ticker or Simulation, or a data-set update, clears that cache and calls OnSimulationUpdated,
 * which resizes the list and repaints it. A right-click selects the row and opens a menu whose
 * spread item both shows and edits the ticker's spread, while a double-click or the chart item
 * opens a bar chart.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Simulations;
using EvlaLia.Windows.Controls;
using EvlaLia.Windows.Forms.Dialogs;
using MetroFramework;

namespace EvlaLia.Windows.Windows
{
    [Window("Tickers")]
    public class Window_Tickers : Window
    {
        private Ticker _ticker;
        private Simulation _simulation;
        private Ticker[] _tickers;
        private System.ComponentModel.IContainer components;
        private ColumnHeader header_Ticker;
        private ColumnHeader header_Bid;
        private ColumnHeader header_Ask;
        private ToolStripContainer toolStripContainer;
        private FlickerFreeMetroListView listView;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem viewChartToolStripMenuItem;
        private ToolStripMenuItem spreadToolStripMenuItem;
        /// <summary>
        /// These colors stay in place when the constructor returns early because Program.IsRunning
        /// is false; otherwise they are replaced according to the day or night style setting.
        /// </summary>
        private readonly Color BearColor = Color.Red;
        private readonly Color BullColor = Color.LawnGreen;
        private readonly Color DefaultColor = Color.Silver;

        public Window_Tickers()
        {
            InitializeComponent();

            // Everything after this line reads Program state (settings, icons, translations), so
            // it is skipped when the program is not running.
            if (!Program.IsRunning) return;

            contextMenu.SetDPI();
            listView.SetStyle();

            BearColor = Program.Settings.DayOrNightStyle ? Color.OrangeRed : Color.Red;
            BullColor = Program.Settings.DayOrNightStyle ? Color.Green : Color.LawnGreen;
            DefaultColor = Program.Settings.DayOrNightStyle ? Color.DarkSlateGray : Color.Silver;

            Text = "Tickers".Translate();

            viewChartToolStripMenuItem.Image = Program.Icons["Charts"];
        }

        public override Ticker Ticker
        {
            get { return _ticker; }
            set
            {
                _ticker = value;
                // The cache is cleared before the refresh so that OnSimulationUpdated rebuilds it
                // and sizes the list from the new array, not the old one.
                _tickers = null;
                OnSimulationUpdated();
            }
        }

        public override void OnDataSetsUpdated()
        {
            _tickers = null;
            OnSimulationUpdated();
        }

        public override void OnSimulationUpdated()
        {
            // Reading Tickers rebuilds the cache if it was cleared, and the list size must match
            // its length, because RetrieveVirtualItem uses row indices directly as indices into
            // that array.
            listView.VirtualListSize = Tickers.Length;
            listView.Invalidate();
        }

        public override Simulation Simulation
        {
            get { return _simulation; }
            set
            {
                _simulation = value;
                _tickers = null;
                OnSimulationUpdated();
            }
        }

        public Ticker[] Tickers
        {
            get
            {
                // Built once and cached until Ticker, Simulation or the data sets change. It is sorted by
                // name, and row indices from the list view point into this order.
                return _tickers
                       ?? (_tickers = Simulation == null || Simulation.Quotes == null
                           ? new Ticker[0]
                           : Simulation.Quotes.Tickers.OrderBy(x => x.Name).ToArray());
            }
        }

        private void Window_Tickers_Load(object sender, EventArgs e)
        {
            // Translate window title
            if (Program.DataManager.ActiveQuotesDataSet != null)
                Text = Program.DataManager.ActiveQuotesDataSet.Name.Translate();

            // Translate menu
            contextMenu.Translate();

            toolStripContainer.ContentPanel.Controls.Add(new OnboardingControl("Tickers",
                                                                               "Here are tickers from a demo data set. You can download more data to view more tickers.",
                                                                               Program.Settings.Help.HelpDataUrl) { Position = OnboardingControl.Positions.Bottom });
        }

        public override void UpdateUI()
        {
            listView.UpdateScrollbars(-1);
        }

        private void RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            var ticker = Tickers[e.ItemIndex];
            // Tickers is empty when Simulation is null, so rows are only requested while a
            // simulation is set.
            var quote = ticker.GetTick(Simulation.DateTime);

            // Turning off the item style lets each price cell keep its own ForeColor.
            e.Item = new ListViewItem(ticker.ToString())
            {
                UseItemStyleForSubItems = false
            };

            if (quote != null)
            {
                var previousTick = quote.PrevTick;
                if (previousTick != null)
                {
                    // Each price is compared with the same side of the previous tick: a bid of
                    // 10500 after 10520 is lower and gets BearColor, and an unchanged bid gets
                    // DefaultColor.
                    e.Item.SubItems.Add(Price.ToString(quote.Bid32, quote.Precision)).ForeColor = GetDiffColor(quote.Bid32, previousTick.Bid32);
                    e.Item.SubItems.Add(Price.ToString(quote.Ask32, quote.Precision)).ForeColor = GetDiffColor(quote.Ask32, previousTick.Ask32);
                }
                else
                {
                    e.Item.SubItems.Add(Price.ToString(quote.Bid32, quote.Precision));
                    e.Item.SubItems.Add(Price.ToString(quote.Ask32, quote.Precision));
                }
            }
            else
            {
                // Empty cells keep every row at three columns even when the ticker has no tick at
                // this time.
                e.Item.SubItems.Add("");
                e.Item.SubItems.Add("");
            }
        }

        private Color GetDiffColor(int v1, int v2)
        {
            if (v1 < v2) return BearColor;
            if (v1 > v2) return BullColor;
            return DefaultColor;
        }

        /// <summary>
        /// MultiSelect is off, so at most one index is selected, and it maps into the sorted
        /// Tickers order.
        /// </summary>
        private Ticker SelectedTicker => listView.SelectedIndices.Count == 0 ? null : Tickers[listView.SelectedIndices[0]];

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            var item = listView.GetItemAt(e.X, e.Y);
            if (item == null) return;

            // The row under the cursor is selected first so that SelectedTicker points at the
            // clicked row before the menu is built; clicks on empty space do nothing.
            item.Selected = true;

            if (e.Button == MouseButtons.Right && SelectedTicker != null)
            {
                // A spread of int.MinValue is shown as real dynamic, and any other value is shown
                // as a fixed spread.
                spreadToolStripMenuItem.Text = "Spread".Translate() + ": " + (SelectedTicker.Spread == int.MinValue
                                                   ? "real dynamic".Translate()
                                                   : "fixed {0} pps".R(SelectedTicker.Spread.ToString()));
                contextMenu.Show(this, e.X, e.Y);
            }
        }

        private void OnViewTickerChart(object sender, EventArgs e)
        {
            SelectedTicker.ShowBarChart(true, false, true);
        }

        private void OnEditSpread(object sender, EventArgs e)
        {
            if (SelectedTicker == null) return;

            using var dialog = new StringDialog();
            dialog.Title = SelectedTicker.Name + " " + "Spread".Translate();
            dialog.Hint = "Enter a fixed spread size".Translate();
            // int.MinValue is shown as an empty field, which is the same value the window displays
            // as real dynamic.
            dialog.Value = SelectedTicker.Spread == int.MinValue ? "" : SelectedTicker.Spread.ToString();

            // Cancelling the dialog leaves the spread unchanged.
            if (dialog.ShowDialog() != DialogResult.OK) return;
            // int.MinValue is passed as the second argument, the value this window treats as real
            // dynamic spread.
            SelectedTicker.Spread = Format.ToInt32(dialog.Value, int.MinValue);
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // Each column width is scaled by hand, so with a factor of 1.5 the 292-pixel ticker
            // column becomes 438.
            base.ScaleControl(factor, specified);
            // The list does not scale its column widths with the form.
            foreach (ColumnHeader column in listView.Columns)
                column.Width = (int)(column.Width * factor.Width);
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the context menu, which was created with it, so disposing it also
            // releases the menu.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The list runs in virtual mode and is filled only through RetrieveVirtualItem, and
        /// double-clicking a row and the New Chart item share one handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(Window_Tickers));
            this.toolStripContainer = new ToolStripContainer();
            this.listView = new FlickerFreeMetroListView();
            this.header_Ticker = new ColumnHeader();
            this.header_Bid = new ColumnHeader();
            this.header_Ask = new ColumnHeader();
            this.contextMenu = new ContextMenuStrip(this.components);
            this.viewChartToolStripMenuItem = new ToolStripMenuItem();
            this.spreadToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer
            // 
            this.toolStripContainer.ContentPanel.Controls.Add(this.listView);
            this.toolStripContainer.ContentPanel.Margin = new Padding(6, 6, 6, 6);
            this.toolStripContainer.ContentPanel.Size = new Size(868, 1125);
            this.toolStripContainer.Dock = DockStyle.Fill;
            this.toolStripContainer.Location = new Point(0, 0);
            this.toolStripContainer.Margin = new Padding(6, 6, 6, 6);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new Size(868, 1173);
            this.toolStripContainer.TabIndex = 1;
            this.toolStripContainer.Text = "toolStripContainer";
            // 
            // listView
            // 
            this.listView.BackColor = Color.Black;
            this.listView.BorderStyle = BorderStyle.None;
            this.listView.Columns.AddRange(new ColumnHeader[] { this.header_Ticker, this.header_Bid, this.header_Ask });
            this.listView.Dock = DockStyle.Fill;
            this.listView.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.listView.ForeColor = Color.White;
            this.listView.FullRowSelect = true;
            this.listView.HeaderStyle = ColumnHeaderStyle.None;
            this.listView.Location = new Point(0, 0);
            this.listView.Margin = new Padding(6, 6, 6, 6);
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.Size = new Size(868, 1125);
            this.listView.TabIndex = 0;
            this.listView.Theme = MetroThemeStyle.Dark;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.UseSelectable = true;
            this.listView.View = View.Details;
            this.listView.VirtualMode = true;
            this.listView.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(this.RetrieveVirtualItem);
            this.listView.DoubleClick += new EventHandler(this.OnViewTickerChart);
            this.listView.MouseDown += new MouseEventHandler(this.OnMouseDown);
            // 
            // header_Ticker
            // 
            this.header_Ticker.Tag = "Window.Tickers.Column.Ticker";
            this.header_Ticker.Text = "Ticker";
            this.header_Ticker.Width = 292;
            // 
            // header_Bid
            // 
            this.header_Bid.Tag = "Window.Tickers.Column.Bid";
            this.header_Bid.Text = "Bid";
            this.header_Bid.TextAlign = HorizontalAlignment.Right;
            this.header_Bid.Width = 288;
            // 
            // header_Ask
            // 
            this.header_Ask.Tag = "Window.Tickers.Column.Ask";
            this.header_Ask.Text = "Ask";
            this.header_Ask.TextAlign = HorizontalAlignment.Right;
            this.header_Ask.Width = 288;
            // 
            // contextMenu
            // 
            this.contextMenu.ImageScalingSize = new Size(32, 32);
            this.contextMenu.Items.AddRange(new ToolStripItem[] { this.viewChartToolStripMenuItem, this.spreadToolStripMenuItem });
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new Size(219, 80);
            // 
            // viewChartToolStripMenuItem
            // 
            this.viewChartToolStripMenuItem.Name = "viewChartToolStripMenuItem";
            this.viewChartToolStripMenuItem.Size = new Size(218, 38);
            this.viewChartToolStripMenuItem.Tag = "Menu.Tickers.NewChart";
            this.viewChartToolStripMenuItem.Text = "New Chart";
            this.viewChartToolStripMenuItem.Click += new EventHandler(this.OnViewTickerChart);
            // 
            // spreadToolStripMenuItem
            // 
            this.spreadToolStripMenuItem.Name = "spreadToolStripMenuItem";
            this.spreadToolStripMenuItem.Size = new Size(218, 38);
            this.spreadToolStripMenuItem.Text = "Spread";
            this.spreadToolStripMenuItem.Click += new EventHandler(this.OnEditSpread);
            // 
            // Window_Tickers
            // 
            this.AutoScaleDimensions = new SizeF(12F, 25F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.ClientSize = new Size(868, 1173);
            this.Controls.Add(this.toolStripContainer);
            this.DoubleBuffered = true;
            this.ForeColor = Color.White;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(6, 6, 6, 6);
            this.Name = "Window_Tickers";
            this.Tag = "Window.Tickers";
            this.Text = "Tickers";
            this.Load += new EventHandler(this.Window_Tickers_Load);
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
